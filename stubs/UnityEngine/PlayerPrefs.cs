// Stand-in for the Unity engine: UnityEngine.PlayerPrefs, kept as JSON in <data folder>/playerprefs.json
// (written on every set and on Save).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Each Set removes the key from the other two type dictionaries and writes the whole file at
    /// once. Unity only writes to disk on Save or when the application quits. The store is reloaded
    /// whenever Application.DataDir points to a different file.
    /// </summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly object gate = new object();
        static Store store;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.DataDir, "playerprefs.json"); } }

        static Store Data
        {
            get
            {
                var path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                }
                return store;
            }
        }

        static void Set<T>(Func<Store, Dictionary<string, T>> pick, string key, T value)
        {
            lock (gate)
            {
                var d = Data;
                d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key);
                pick(d)[key] = value;
                Write();
            }
        }

        static T Get<T>(Func<Store, Dictionary<string, T>> pick, string key, T defaultValue)
        {
            lock (gate)
            {
                T v;
                return pick(Data).TryGetValue(key, out v) ? v : defaultValue;
            }
        }

        static void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }

        public static void SetInt(string key, int value) { Set(s => s.ints, key, value); }
        public static int GetInt(string key) { return Get(s => s.ints, key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(s => s.ints, key, defaultValue); }
        public static void SetFloat(string key, float value) { Set(s => s.floats, key, value); }
        public static float GetFloat(string key) { return Get(s => s.floats, key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(s => s.floats, key, defaultValue); }
        public static string GetString(string key) { return Get(s => s.strings, key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(s => s.strings, key, defaultValue); }

        public static void DeleteAll()
        {
            lock (gate) { store = new Store(); loadedFrom = FilePath; Write(); }
        }

        public static void Save() { lock (gate) Write(); }

        internal static void Forget() { lock (gate) store = null; }
    }
}
