// Stand-in for the game engine's API (not the engine): scenes, opened from the scene views
// Resources/Scenes/NAME.view (a missing view is an empty scene).
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string sceneName;
        public string name => sceneName;
    }

    public static class SceneManager
    {
        static string active = "";
        static readonly List<(AsyncOperation op, string name)> loads = new List<(AsyncOperation, string)>();

        public static Scene GetActiveScene() => new Scene { sceneName = active };

        /// <summary>Progress rises by 0.3 a frame to 0.9; the frame after, the scene switches and isDone.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            loads.Add((op, sceneName));
            return op;
        }

        internal static void Step()
        {
            if (loads.Count == 0) return;
            var (op, name) = loads[0];
            if (op.prog < 0.9f - 1e-4f) { op.prog = System.Math.Min(0.9f, op.prog + 0.3f); return; }
            loads.RemoveAt(0);
            Open(name);
            op.prog = 1;
            op.done = true;
        }

        /// <summary>Destroys the roots not kept by DontDestroyOnLoad, then brings the scene's roots to life.</summary>
        internal static void Open(string name)
        {
            foreach (var g in Engine.roots.ToArray())
                if (!g.dontDestroy) Engine.DestroyNow(g);
            var file = Resources.Locate("Scenes/" + name);
            active = name;
            if (file != null) Engine.MakeLive(ViewFile.Build(file));
        }

        internal static void Reset() { active = ""; loads.Clear(); }
    }
}
