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
        internal static double now, fixedTime;
        internal static int frames;
        internal static bool inFixed;
        static float delta;

        /// <summary>Seconds of one frame: 1/targetFrameRate, or 1/30 when unset.</summary>
        internal static float FrameSeconds => Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30;
        internal static void BeginFrame()
        {
            frames++;
            delta = FrameSeconds;
            now += delta;
        }
        internal static void Reset() { now = fixedTime = 0; frames = 0; delta = 0; inFixed = false; }

        // Nothing changes timeScale, so scaled and unscaled time are the same.
        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float unscaledDeltaTime => delta;
        public static float time => (float)now;
        public static float unscaledTime => (float)now;
        public static float fixedDeltaTime => 0.02f;
        public static int frameCount => frames;
        public static float timeScale => 1;
        /// <summary>Real seconds from a clock, unscaled.</summary>
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static List<(KeyCode key, bool press)> pending = new List<(KeyCode, bool)>();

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

    /// <summary>The keys that the client reads.</summary>
    public enum KeyCode { None = 0, Escape = 27, Space = 32, J = 106, K = 107 }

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
    }
}
