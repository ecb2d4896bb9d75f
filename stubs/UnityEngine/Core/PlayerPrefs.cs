// Stand-in for UnityEngine.PlayerPrefs: int/float/string values kept in a JSON file. The file's path comes from
// the PLAYERPREFS_PATH environment variable (default playerprefs.json in the working folder) or PlayerPrefs.Path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.json";
        static Store store;

        /// <summary>The JSON file; setting it loads that file's values.</summary>
        public static string Path
        {
            get => path;
            set
            {
                path = value;
                Load();
            }
        }

        internal static void Load() =>
            store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();

        static Store S
        {
            get
            {
                if (store == null) Load();
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => S.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);

        public static void SetInt(string key, int value) => Set(key, () => S.ints[key] = value);
        public static void SetFloat(string key, float value) => Set(key, () => S.floats[key] = value);
        public static void SetString(string key, string value) => Set(key, () => S.strings[key] = value ?? "");

        /// <summary>
        /// Each setter writes the whole file at once in this stub, while Unity keeps changes in
        /// memory until Save is called or the application quits.
        /// </summary>
        static void Set(string key, Action put)
        {
            Remove(key);
            put();
            Save();
        }

        static void Remove(string key)
        {
            S.ints.Remove(key);
            S.floats.Remove(key);
            S.strings.Remove(key);
        }

        public static void DeleteKey(string key)
        {
            Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }

        public static void Save()
        {
            string dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(S, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, path, true);
        }

        /// <summary>Every key with its value, sorted by key (for the host's "prefs" command).</summary>
        public static SortedDictionary<string, object> All()
        {
            var all = new SortedDictionary<string, object>();
            foreach (var kv in S.ints) all[kv.Key] = kv.Value;
            foreach (var kv in S.floats) all[kv.Key] = kv.Value;
            foreach (var kv in S.strings) all[kv.Key] = kv.Value;
            return all;
        }
    }
}
