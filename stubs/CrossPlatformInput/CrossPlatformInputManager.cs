// Stand-in for the engine's standard-assets input (not the engine): virtual axes and buttons.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>Axes hold the last value set. A button is held from SetButtonDown to SetButtonUp;
    /// GetButtonDown/GetButtonUp are true during the one frame after the call.</summary>
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> held = new HashSet<string>();
        static HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
        static HashSet<string> nextDown = new HashSet<string>(), nextUp = new HashSet<string>();

        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0;
        public static bool GetButton(string name) => held.Contains(name);
        public static bool GetButtonDown(string name) => down.Contains(name);
        public static bool GetButtonUp(string name) => up.Contains(name);

        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetButtonDown(string name) { held.Add(name); nextDown.Add(name); }
        public static void SetButtonUp(string name) { held.Remove(name); nextUp.Add(name); }

        internal static void BeginFrame()
        {
            (down, nextDown) = (nextDown, down);
            (up, nextUp) = (nextUp, up);
            nextDown.Clear();
            nextUp.Clear();
        }
        internal static void Reset() { axes.Clear(); held.Clear(); down.Clear(); up.Clear(); nextDown.Clear(); nextUp.Clear(); }
    }
}
