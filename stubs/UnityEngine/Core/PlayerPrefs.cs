// Stand-in for UnityEngine.PlayerPrefs: a JSON file (playerprefs.json) under Application.persistentDataPath,
// written through on every change, read back by the next process.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_File, s_Env;
        static readonly object s_Lock = new object();

        static Dictionary<string, object> Values
        {
            get
            {
                // The cached values are read from disk again whenever the CSD_DATA environment
                // variable changes between calls, which Unity's PlayerPrefs has no counterpart
                // for.
                var env = System.Environment.GetEnvironmentVariable("CSD_DATA") ?? "";
                if (s_Values != null && env == s_Env) return s_Values;
                s_Env = env;
                var file = s_File = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                s_Values = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (var p in JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }).Properties())
                        s_Values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)p.Value.Value<int>()
                            : p.Value.Type == JTokenType.Float ? (object)p.Value.Value<float>() : p.Value.Value<string>();
                return s_Values;
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (s_Lock) { object v; return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }
        }
        static void Set(string key, object value) { lock (s_Lock) { Values[key] = value; Save(); } }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        /// <summary>
        /// Unity's PlayerPrefs also has HasKey and DeleteAll, which this stub does not provide.
        /// </summary>
        public static void DeleteKey(string key) { lock (s_Lock) { if (Values.Remove(key)) Save(); } }
        public static void Save()
        {
            lock (s_Lock)
            {
                if (s_Values == null) return;
                var tmp = s_File + ".tmp";
                File.WriteAllText(tmp, JsonConvert.SerializeObject(s_Values, Formatting.Indented));
                if (File.Exists(s_File)) File.Delete(s_File);
                File.Move(tmp, s_File);
            }
        }
        // Forgets the cached values; the next access reads the file again.
        internal static void Unload() { lock (s_Lock) { s_Values = null; s_File = null; } }
    }
}
