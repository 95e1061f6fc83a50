// Stand-in for the game engine's API (not the engine): Time, Input, KeyCode and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static double now, unscaledNow, fixedTime;
        internal static int frames;
        internal static bool inFixed;
        static float delta, unscaledDelta, scale = 1;

        /// <summary>Seconds of one frame before scaling: 1/targetFrameRate, or 1/30 when unset.</summary>
        internal static float FrameSeconds => Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30;
        internal static void BeginFrame()
        {
            frames++;
            unscaledDelta = FrameSeconds;
            delta = unscaledDelta * scale;
            now += delta;
            unscaledNow += unscaledDelta;
        }
        internal static void Reset() { now = unscaledNow = fixedTime = 0; frames = 0; delta = unscaledDelta = 0; scale = 1; inFixed = false; }

        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float time => (float)now;
        public static float unscaledTime => (float)unscaledNow;
        public static float fixedDeltaTime => 0.02f;
        public static int frameCount => frames;
        public static float timeScale { get => scale; set => scale = Math.Max(0, value); }
        /// <summary>Real seconds from a clock, unscaled.</summary>
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static List<(KeyCode key, bool press)> pending = new List<(KeyCode, bool)>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        internal static void Queue(KeyCode key, bool press) => pending.Add((key, press));
        /// <summary>Applies the queued key changes, one change per key and frame.</summary>
        internal static void BeginFrame()
        {
            down.Clear(); up.Clear();
            var rest = new List<(KeyCode, bool)>();
            var touched = new HashSet<KeyCode>();
            foreach (var (k, press) in pending)
            {
                if (!touched.Add(k)) { rest.Add((k, press)); continue; }
                if (press) { if (held.Add(k)) down.Add(k); }
                else { held.Remove(k); up.Add(k); }
            }
            pending = rest;
        }
        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); pending.Clear(); }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public class YieldInstruction { }

    /// <summary>Resume after this many seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Resume after LateUpdate of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal const int Frame = 0, Seconds = 1, EndOfFrame = 2;
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal string methodName;
        internal bool done;
        internal int kind, readyFrame;
        internal double resumeAt;
        internal Func<bool> until;
        internal Coroutine() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float prog;
        internal bool done;
        public bool isDone => done;
        public float progress => prog;
        public bool allowSceneActivation { get; set; } = true;
    }
}
