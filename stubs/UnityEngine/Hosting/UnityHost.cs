// The host's side of the Unity stand-in: runs the player loop, registers scene builders, resets the world.
//
//   UnityHost.RegisterScene("Garage", BuildGarage);   // a builder makes the scene's objects (build index = order)
//   UnityHost.LoadFirstScene();                        // loads build index 0 now (UnityHost.LoadScene(name) for another)
//   UnityHost.RunFrame(); RunFrames(n); RunSeconds(s, paced: true)  // paced sleeps to keep up with the wall clock
//   HostInput.TapKey(KeyCode.M); HostInput.TapButton("Action")  // down for the next frame
//   UnityHost.AllGameObjects                           // live objects in loaded scenes (DontDestroyOnLoad ones too)
//   UnityHost.Reset()                                  // destroys everything, clears time, input, caches (tests)
//   Placeholders.TypeNames / Namespaces                // which unassigned engine references get a placeholder
//
// A frame: time advances by FrameStep * Time.timeScale; pending Start; FixedUpdate steps (Time.fixedDeltaTime each,
// as many as simulated time needs, then FixedStepped and WaitForFixedUpdate coroutines); Update; Invoke calls;
// coroutines; FrameUpdated; LateUpdate; WaitForEndOfFrame coroutines; Destroy calls that are due; scene loads.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine.Hosting
{
    public static class UnityHost
    {
        static float s_FrameStep = 1f / 60f;

        public static float FrameStep { get { return s_FrameStep; } set { s_FrameStep = Math.Max(0.0001f, value); } }
        public static event Action FrameUpdated;       // once per frame, after Update and coroutines
        public static event Action FixedStepped;       // after each round of FixedUpdate (the physics step)
        public static event Action<string, string> LogWritten;   // (kind: Log/Warning/Error/Exception, message)
        public static bool QuitRequested { get; private set; }
        public static readonly List<string> OpenedUrls = new List<string>();
        public static string ResourcesRoot = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        public static void RegisterScene(string name, Action builder)
        {
            int i = SceneLoader.IndexOf(name);
            var entry = new KeyValuePair<string, Action>(name, builder);
            if (i >= 0) SceneLoader.Builders[i] = entry; else SceneLoader.Builders.Add(entry);
        }
        public static void LoadFirstScene() { LoadScene(SceneLoader.Builders.Count > 0 ? SceneLoader.Builders[0].Key : null); }
        public static void LoadScene(string name)
        {
            int i = SceneLoader.IndexOf(name);
            if (i < 0) throw new ArgumentException("No scene builder registered for '" + name + "'");
            SceneLoader.LoadNow(i, SceneManagement.LoadSceneMode.Single);
        }

        // Applies the serialized-field defaults to every script under root, inactive ones too, as Unity's loader does when
        // a scene loads; a scene builder calls it after setting its references and before activating its objects.
        public static void LoadSerializedDefaults(GameObject root)
        {
            foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>(true)) if (!mb.m_Awoken) Defaults.Apply(mb);
        }

        public static IEnumerable<GameObject> AllGameObjects { get { return World.LiveGameObjects(); } }

        public static void RunFrames(int count) { for (int i = 0; i < count && !QuitRequested; i++) RunFrame(); }
        public static void RunSeconds(float seconds, bool paced = false)
        {
            int frames = (int)Math.Ceiling(seconds / s_FrameStep - 1e-4);
            var clock = Stopwatch.StartNew();
            for (int i = 1; i <= frames && !QuitRequested; i++)
            {
                RunFrame();
                if (!paced) continue;
                int wait = (int)(i * s_FrameStep * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0) Thread.Sleep(wait);
            }
        }

        public static void RunFrame()
        {
            Time.s_FrameCount++;
            Time.s_UnscaledDelta = s_FrameStep;
            Time.s_Delta = s_FrameStep * Time.timeScale;
            Time.s_Unscaled += s_FrameStep;
            Time.s_Time += Time.s_Delta;
            HostInput.BeginFrame();
            World.RunPendingStarts();
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-7)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    World.Broadcast("FixedUpdate");
                    Raise(FixedStepped);
                    Scheduler.Resume(1);
                }
                finally { Time.s_InFixedStep = false; }
            }
            World.RunPendingStarts();
            World.Broadcast("Update");
            Scheduler.RunInvokes();
            Scheduler.Resume(0);
            Raise(FrameUpdated);
            World.Broadcast("LateUpdate");
            Scheduler.Resume(2);
            World.ProcessDestroys();
            SceneLoader.ProcessPending();
            World.Compact();
            Scheduler.Compact();
            HostInput.EndFrame();
        }
        static void Raise(Action a)
        {
            if (a == null) return;
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // Sends OnApplicationPause(paused) to every script, as a device does when the app goes to the background.
        public static void SetApplicationPause(bool paused) { World.BroadcastAll("OnApplicationPause", paused); }

        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            World.BroadcastAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }
        internal static void WriteLog(string kind, string message)
        {
            var h = LogWritten;
            if (h != null) h(kind, message);
        }

        // Destroys every object (also DontDestroyOnLoad ones) and clears time, input, pending work, scene events,
        // loaded resources and the PlayerPrefs cache (the file stays). Registered scene builders are kept.
        public static void Reset()
        {
            World.Reset();
            Scheduler.Clear();
            SceneLoader.Clear();
            SceneManagement.SceneManager.ClearEvents();
            Time.Reset();
            HostInput.Clear();
            Resources.ClearCache();
            PlayerPrefs.Unload();
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            QuitRequested = false;
            OpenedUrls.Clear();
        }

        public static void SetScreenSize(int width, int height) { Screen.s_Width = width; Screen.s_Height = height; }
    }
}
