// Stand-in for UnityEngine.RemoteSettings: values come from a local settings file, RemoteSettings.json in the
// resources folder (UnityHost.ResourcesRoot), a flat JSON object; a missing key reads as "" / 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;

        public static string GetString(string key)
        {
            var v = Find(key);
            return v == null ? "" : v.Type == JTokenType.String ? (string)v : v.ToString(Newtonsoft.Json.Formatting.None);
        }

        public static int GetInt(string key)
        {
            var v = Find(key);
            int n;
            if (v == null) return 0;
            if (v.Type == JTokenType.Integer || v.Type == JTokenType.Float) return (int)v;
            return int.TryParse((string)v, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
        }

        // Overrides a test set first, then the file (read at each call, so edits show at once).
        static JToken Find(string key)
        {
            var v = Lookup(key);
            return v == null || v.Type == JTokenType.Null ? null : v;
        }

        static JToken Lookup(string key)
        {
            JToken v;
            if (key == null) return null;
            if (RemoteSettingsHost.Overrides.TryGetValue(key, out v)) return v;
            var path = Path.Combine(UnityHost.ResourcesRoot, "RemoteSettings.json");
            if (!File.Exists(path)) return null;
            try { return JObject.Parse(File.ReadAllText(path)).TryGetValue(key, out v) ? v : null; }
            catch (Exception e) { Debug.LogWarning("RemoteSettings.json: " + e.Message); return null; }
        }

        internal static void RaiseUpdated() { var h = Updated; if (h != null) h(); }
    }
}

namespace UnityEngine.Hosting
{
    public static class RemoteSettingsHost
    {
        internal static readonly Dictionary<string, JToken> Overrides = new Dictionary<string, JToken>();

        // Sets a value over the file's; Update() tells the game, as a fetch from the server would.
        public static void Set(string key, object value) { Overrides[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value); }
        public static void Update() { RemoteSettings.RaiseUpdated(); }
        public static void Reset() { Overrides.Clear(); }
    }
}
