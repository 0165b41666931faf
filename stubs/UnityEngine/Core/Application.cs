// Stand-in for UnityEngine.Application, Screen, SystemInfo and QualitySettings: a mid-range Android phone.
using System;
using System.IO;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum SystemLanguage { Arabic = 1, English = 10, Unknown = 42 }

    public static class Application
    {
        /// <summary>
        /// Fixed at Android whatever machine runs this.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        // From the environment variable CSD_DATA, else ./data; created when missing.
        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("CSD_DATA");
                var dir = Path.GetFullPath(string.IsNullOrEmpty(env) ? "data" : env);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>
        /// This is the folder of the running program, not a player data folder.
        /// </summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string identifier { get { return "com.example.climbingsanddune3d1"; } }
        public static string version { get { var v = Environment.GetEnvironmentVariable("CSD_VERSION"); return string.IsNullOrEmpty(v) ? "1.0" : v; } }
        /// <summary>
        /// Always English, regardless of the machine's settings.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; }
        // Nothing is opened: the URL is recorded in UnityHost.OpenedUrls and logged.
        public static void OpenURL(string url)
        {
            UnityHost.OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }
        // Sends OnApplicationQuit, saves PlayerPrefs and sets UnityHost.QuitRequested (the host stops its loop).
        public static void Quit() { UnityHost.Quit(); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        internal static int s_Width = 1920, s_Height = 1080;
        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static int systemMemorySize { get { return 4096; } }
        public static int graphicsMemorySize { get { return 2048; } }
    }

    public static class QualitySettings
    {
        static int s_Level = 2;
        public static int masterTextureLimit { get; set; }
        public static void SetQualityLevel(int index) { s_Level = index; }
    }
}
