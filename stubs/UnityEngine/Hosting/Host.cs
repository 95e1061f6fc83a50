// The engine's host side, used by the player program and the tests: NOT engine API. It drives
// frames, feeds input, delivers messages by name and opens scenes.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityEngine.Hosting
{
    public static class Host
    {
        /// <summary>One frame: input edges, scene loading, Start, FixedUpdate steps (0.02 s), Update,
        /// coroutines, animators, LateUpdate, end-of-frame coroutines, deferred destroys.</summary>
        public static void Frame() => Engine.Frame();
        /// <summary>Real seconds one frame stands for: 1/Application.targetFrameRate, or 1/30.</summary>
        public static float FrameSeconds => Time.FrameSeconds;

        /// <summary>Key changes take effect at the next frame, one change per key and frame.</summary>
        public static void KeyDown(KeyCode key) => Input.Queue(key, true);
        public static void KeyUp(KeyCode key) => Input.Queue(key, false);
        /// <summary>Down in the next frame, up in the one after.</summary>
        public static void KeyPress(KeyCode key) { KeyDown(key); KeyUp(key); }

        /// <summary>Calls the method of that name (any access; with arg, or without a parameter) on the
        /// object's scripts, as the UI plug-in does; false when none has it.</summary>
        public static bool Send(GameObject target, string message, object arg = null) => Engine.Send(target, message, arg);

        /// <summary>An active scene object by name, or by its '/' path or the end of it.</summary>
        public static GameObject FindActive(string nameOrPath) => Engine.FindActive(nameOrPath);
        /// <summary>Every active scene object, depth-first, with its '/' path.</summary>
        public static IList<(string path, GameObject go)> AllActive() => Engine.Walk().ToList();
        public static string PathOf(GameObject go)
        {
            var t = go.transform;
            var p = t.gameObject.name;
            for (t = t.parentT; t != null; t = t.parentT) p = t.gameObject.name + "/" + p;
            return p;
        }

        /// <summary>OnApplicationPause(paused) to every live script.</summary>
        public static void Pause(bool paused) => Engine.Broadcast("OnApplicationPause", paused);
        /// <summary>OnApplicationQuit to every live script, then PlayerPrefs saved.</summary>
        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }
        /// <summary>Application.Quit was called.</summary>
        public static bool QuitRequested => Application.quitRequested;

        /// <summary>Opens Resources/Scenes/NAME.view at once: the roots not kept by DontDestroyOnLoad
        /// go and it becomes the active scene; the view's roots come to life (Awake/OnEnable now,
        /// Start at the next frame). A missing view is an empty scene.</summary>
        public static void OpenScene(string name) => SceneManager.Open(name);

        /// <summary>Errors logged and exceptions caught in scripts since the start or Reset.</summary>
        public static int ErrorCount => Engine.errors;

        /// <summary>Destroys every scene object and clears the engine's state (time, input, scene,
        /// caches, PlayerPrefs in memory, persistent path) for in-process tests.</summary>
        public static void Reset()
        {
            Engine.Reset();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            CrossPlatformInputManager.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
            Resources.Reset();
            Random.Reset();
        }
    }
}
