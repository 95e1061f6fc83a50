// Stand-in for the game engine's API (not the engine): Application, Debug, SystemInfo, Screen,
// QualitySettings and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        internal static bool quitRequested;
        static string persistent;

        /// <summary>
        /// Always LinuxPlayer, whatever machine runs this, unlike Unity, which reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>$PERSISTENT_DATA_PATH, or a folder of the player's own under the user's data folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                {
                    var env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                    persistent = !string.IsNullOrEmpty(env) ? env
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "StreetFootball");
                    Directory.CreateDirectory(persistent);
                }
                return persistent;
            }
        }
        /// <summary>Asks the host to stop after this frame.</summary>
        public static void Quit() { quitRequested = true; }
        internal static void Reset() { persistent = null; quitRequested = false; targetFrameRate = -1; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) { Engine.errors++; Console.WriteLine("Error: " + message); }
    }

    public static class SystemInfo
    {
        /// <summary>Made once and kept in the persistent data folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "device-id");
                if (File.Exists(file)) { var s = File.ReadAllText(file).Trim(); if (s.Length > 0) return s; }
                // Unity derives this identifier from the device; here it is a random GUID of 32
                // hex digits, so a new data folder or a deleted device-id file gives a new one.
                var id = Guid.NewGuid().ToString("N");
                File.WriteAllText(file, id);
                return id;
            }
        }
        public static string deviceModel => "PC";
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280x720, unlike Unity, which reports the current screen or window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    /// <summary>Nothing is drawn, so the level changes nothing.</summary>
    public static class QualitySettings
    {
        public static void SetQualityLevel(int index) { }
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath; written on Save and on quit.</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }
        static Store store;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Store S
        {
            get
            {
                if (store == null)
                {
                    try { store = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Store>(System.IO.File.ReadAllText(File)) : null; }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs unreadable: " + e.Message); }
                    store ??= new Store();
                }
                return store;
            }
        }

        /// <summary>
        /// Ints and Strings are separate maps, so one key can hold an int and a string at once; in
        /// Unity a key has a single value of one type.
        /// </summary>
        public static bool HasKey(string key) => S.Ints.ContainsKey(key) || S.Strings.ContainsKey(key);
        public static int GetInt(string key) => S.Ints.TryGetValue(key, out var v) ? v : 0;
        public static string GetString(string key) => S.Strings.TryGetValue(key, out var v) ? v : "";
        public static void SetInt(string key, int value) { S.Ints[key] = value; }
        public static void SetString(string key, string value) { S.Strings[key] = value ?? ""; }
        public static void Save()
        {
            if (store == null) return;
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
        }
        internal static void Reset() { store = null; }
    }
}
