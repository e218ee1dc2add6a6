// Stand-in for the engine's UnityEngine.PlayerPrefs: kept in PlayerPrefs.json in the data folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class PlayerPrefsException : System.Exception { public PlayerPrefsException(string error) : base(error) { } }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) Reload();
                return s_Values;
            }
        }

        internal static void Reload()
        {
            string path = FilePath;
            s_Values = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>()
                : new Dictionary<string, object>();
        }

        /// <summary>
        /// Nothing in this class writes the file except Save, so values set since the last Save are
        /// lost if it is never called; Unity also writes preferences to disk when the application
        /// quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = (long)value; }
        public static void SetFloat(string key, float value) { Values[key] = (double)value; }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is double d ? (float)d : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            if (s_Values == null) return;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Values, Formatting.Indented));
        }
    }
}
