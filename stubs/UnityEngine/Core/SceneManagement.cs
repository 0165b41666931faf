// Stand-in for UnityEngine.SceneManagement: scenes are built by builders the host registers by name (UnityHost.RegisterScene).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Hosting;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public string name { get { return m_Data == null ? null : m_Data.Name; } }
        public int buildIndex { get { return m_Data == null ? -1 : m_Data.BuildIndex; } }
        public bool isLoaded { get { return m_Data != null && m_Data.Loaded; } }
        public GameObject[] GetRootGameObjects()
        {
            var d = m_Data;
            // No check is made here; Unity throws an ArgumentException for a scene that is not
            // valid or not loaded.
            return World.LiveGameObjects().Where(g => g.m_Scene == d && g.m_Transform.m_Parent == null).ToArray();
        }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Data == m_Data; }
        public override int GetHashCode() { return m_Data == null ? 0 : m_Data.Handle; }
        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
    }

    // LoadScene happens at the end of the current frame: the loaded scenes' objects are destroyed (not those kept with
    // DontDestroyOnLoad), the registered builder makes the new scene's objects, then sceneLoaded fires.
    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return new Scene(World.ActiveScene); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// The name is matched only against registered builders; Unity also accepts a scene path
        /// here.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { SceneLoader.Request(SceneLoader.IndexOf(sceneName), sceneName, mode); }

        internal static void RaiseLoaded(SceneData s, LoadSceneMode mode) { var h = sceneLoaded; if (h != null) h(new Scene(s), mode); }
        internal static void RaiseUnloaded(SceneData s) { var h = sceneUnloaded; if (h != null) h(new Scene(s)); }
        internal static void RaiseActiveChanged(SceneData a, SceneData b) { var h = activeSceneChanged; if (h != null) h(new Scene(a), new Scene(b)); }
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
    }
}

namespace UnityEngine.Hosting
{
    using UnityEngine.SceneManagement;

    internal static class SceneLoader
    {
        sealed class Pending { internal int Index; internal LoadSceneMode Mode; }

        internal static readonly List<KeyValuePair<string, Action>> Builders = new List<KeyValuePair<string, Action>>();
        static readonly List<Pending> s_Pending = new List<Pending>();

        internal static int IndexOf(string name) { return Builders.FindIndex(b => b.Key == name); }

        internal static void Request(int index, string label, LoadSceneMode mode)
        {
            if (index < 0 || index >= Builders.Count)
            {
                Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings (no builder registered with UnityHost.RegisterScene).");
                return;
            }
            s_Pending.Add(new Pending { Index = index, Mode = mode });
        }

        // End of frame: the requested loads.
        internal static void ProcessPending()
        {
            foreach (var p in s_Pending.ToArray())
            {
                s_Pending.Remove(p);
                LoadNow(p.Index, p.Mode);
            }
        }

        internal static void LoadNow(int index, LoadSceneMode mode)
        {
            var entry = Builders[index];
            if (mode == LoadSceneMode.Single)
            {
                var old = World.Scenes.ToList();
                foreach (var go in World.LiveGameObjects().Where(g => old.Contains(g.m_Scene) && g.m_Transform.m_Parent == null).ToArray())
                    World.DestroyNow(go);
                foreach (var s in old) { s.Loaded = false; World.Scenes.Remove(s); SceneManager.RaiseUnloaded(s); }
            }
            var scene = World.NewScene(entry.Key, index);
            var prev = World.ActiveScene;
            if (mode == LoadSceneMode.Single) { World.ActiveScene = scene; Time.s_LevelLoadTime = Time.s_Time; }
            World.Building = scene;
            try { entry.Value(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { World.Building = null; }
            World.Compact();
            SceneManager.RaiseLoaded(scene, mode);
            if (mode == LoadSceneMode.Single) SceneManager.RaiseActiveChanged(prev, scene);
        }

        internal static void Clear() { s_Pending.Clear(); }
    }
}
