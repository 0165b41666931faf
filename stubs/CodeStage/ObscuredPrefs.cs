// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs: the same Get/Set calls, stored in UnityEngine.PlayerPrefs under the plain key.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }

        public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }

        public static string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }

        public static bool GetBool(string key, bool defaultValue) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }
        public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

        // PlayerPrefs has no long, so a long is kept as its decimal string.
        public static long GetLong(string key, long defaultValue)
        {
            long v;
            return long.TryParse(PlayerPrefs.GetString(key, string.Empty), out v) ? v : defaultValue;
        }
        public static void SetLong(string key, long value) { PlayerPrefs.SetString(key, value.ToString()); }
    }
}
