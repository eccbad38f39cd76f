// Stand-in for Unity's UnityEngine.PlayerPrefs (engine core): preferences kept in memory.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static bool HasKey(string key) => prefs.ContainsKey(key);

        public static void DeleteAll() => prefs.Clear();

        /// <summary>
        /// Writes nothing, unlike Unity, which persists prefs to disk.
        /// </summary>
        public static void Save()
        {
        }

        public static int GetInt(string key, int defaultValue) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static string GetString(string key, string defaultValue) => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static string GetString(string key) => GetString(key, "");

        public static void SetInt(string key, int value) => prefs[key] = value;

        public static void SetString(string key, string value) => prefs[key] = value;
    }
}
