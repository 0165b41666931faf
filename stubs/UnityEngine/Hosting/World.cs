// Part of the Unity stand-in's engine: the live objects, scenes, lifecycle messages by reflection, and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Hosting
{
    internal sealed class SceneData
    {
        internal int Handle;
        internal string Name;
        internal int BuildIndex;
        internal bool Loaded = true;
    }

    internal static class World
    {
        static readonly Dictionary<int, WeakReference<Object>> s_Objects = new Dictionary<int, WeakReference<Object>>();
        static int s_PruneAt = 4096, s_SceneHandle;
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<Component> PendingStart = new List<Component>();
        internal static readonly List<SceneData> Scenes = new List<SceneData>();
        internal static SceneData ActiveScene, DdolScene, Building;

        static World() { ResetScenes(); }

        internal static void ResetScenes()
        {
            Scenes.Clear();
            ActiveScene = NewScene("", -1);
            DdolScene = new SceneData { Handle = ++s_SceneHandle, Name = "DontDestroyOnLoad", BuildIndex = -1 };
        }
        internal static SceneData NewScene(string name, int buildIndex)
        {
            var s = new SceneData { Handle = ++s_SceneHandle, Name = name, BuildIndex = buildIndex };
            Scenes.Add(s);
            return s;
        }
        internal static SceneData SceneForNewObjects { get { return Building ?? ActiveScene; } }

        // ---- registry of every Object by instance id (weak) ----
        internal static void Register(Object o)
        {
            s_Objects[o.m_InstanceID] = new WeakReference<Object>(o);
            if (s_Objects.Count < s_PruneAt) return;
            Object x;
            foreach (var k in s_Objects.Where(p => !p.Value.TryGetTarget(out x) || x.m_Destroyed).Select(p => p.Key).ToList()) s_Objects.Remove(k);
            s_PruneAt = Math.Max(4096, s_Objects.Count * 2);
        }
        internal static Object FindById(int id)
        {
            WeakReference<Object> w; Object o;
            return s_Objects.TryGetValue(id, out w) && w.TryGetTarget(out o) && !o.m_Destroyed ? o : null;
        }
        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            return GameObjects.ToArray().Where(g => !g.m_Destroyed && g.m_Scene != null);
        }
        // Objects of a type: only those in a scene and active, unless includeAll (then also inactive ones and assets).
        internal static Object[] FindObjects(Type type, bool includeAll)
        {
            var found = new List<Object>();
            foreach (var w in s_Objects.Values.ToArray())
            {
                Object o;
                if (!w.TryGetTarget(out o) || o.m_Destroyed || !type.IsInstanceOfType(o)) continue;
                var go = o as GameObject ?? (o is Component ? ((Component)o).m_GameObject : null);
                if (!includeAll && (o is GameObject || o is Component) && (go == null || !go.activeInHierarchy)) continue;
                found.Add(o);
            }
            // Sorted by instance id every time; Unity's FindObjectsByType sorts that way only when
            // asked to with FindObjectsSortMode.InstanceID.
            found.Sort((a, b) => a.m_InstanceID.CompareTo(b.m_InstanceID));
            var arr = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            for (int i = 0; i < arr.Length; i++) arr[i] = found[i];
            return arr;
        }

        // ---- components ----
        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component.s_Attaching = go;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { Component.s_Attaching = null; }
            c.m_GameObject = go;
            go.m_Components.Add(c);
            Components.Add(c);
            return c;
        }
        // Gives a GameObject its Transform, or replaces a plain Transform by a RectTransform keeping place and children.
        internal static Transform SetTransform(GameObject go, Type type)
        {
            var old = go.m_Transform;
            Component.s_Attaching = go;
            Transform t;
            try { t = (Transform)Activator.CreateInstance(type, true); }
            finally { Component.s_Attaching = null; }
            t.m_GameObject = go;
            Components.Add(t);
            go.m_Transform = t;
            if (old == null) { go.m_Components.Insert(0, t); return t; }
            go.m_Components[go.m_Components.IndexOf(old)] = t;
            t.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.LocalPos = old.LocalPos;
            foreach (var ch in old.m_Children) { ch.m_Parent = t; t.m_Children.Add(ch); }
            old.m_Children.Clear();
            old.m_Destroyed = true;
            t.m_Awoken = old.m_Awoken; t.m_Started = old.m_Started; t.m_EnabledState = old.m_EnabledState;
            return t;
        }

        internal static void SetScene(GameObject go, SceneData scene)
        {
            go.m_Scene = scene;
            foreach (var ch in go.m_Transform.m_Children) SetScene(ch.gameObject, scene);
        }

        static bool ActiveChain(GameObject go)
        {
            for (var t = go.m_Transform; t != null; t = t.m_Parent)
                if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_BeingDestroyed) return false;
            return true;
        }
        internal static IEnumerable<T> InChildren<T>(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !ActiveChain(go)) yield break;
            foreach (var c in go.m_Components.ToArray()) if (c is T && !c.m_Destroyed) yield return (T)(object)c;
            foreach (var ch in go.m_Transform.m_Children.ToArray())
            {
                if (!includeInactive && !ch.m_GameObject.m_ActiveSelf) continue;
                foreach (var x in InChildren<T>(ch.m_GameObject, includeInactive)) yield return x;
            }
        }
        internal static IEnumerable<T> InParents<T>(GameObject go, bool includeInactive)
        {
            for (var t = go.m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !ActiveChain(t.m_GameObject)) continue;
                foreach (var c in t.m_GameObject.m_Components.ToArray()) if (c is T && !c.m_Destroyed) yield return (T)(object)c;
            }
        }

        // ---- lifecycle ----
        // Brings every component under go in line with its active state: Awake (once), OnEnable, OnDisable. As in Unity,
        // every script of the tree that is about to wake has its serialized defaults before the first Awake runs.
        internal static void RefreshTree(GameObject go)
        {
            if (go.activeInHierarchy)
                foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>()) if (!mb.m_Awoken) Defaults.Apply(mb);
            Refresh(go);
        }
        static void Refresh(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) RefreshComponent(c);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) Refresh(ch.m_GameObject);
        }
        internal static void RefreshComponent(Component c)
        {
            if (c.m_Destroyed) return;
            var go = c.m_GameObject;
            bool active = go.activeInHierarchy && !c.m_BeingDestroyed;
            var mb = c as MonoBehaviour;
            if (!active && mb != null && mb.m_Coroutines.Count > 0) mb.StopAllCoroutines();
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                if (mb != null) Defaults.Apply(mb);
                Send(c, "Awake");
                if (c.m_Destroyed || c.m_BeingDestroyed) return;
                active = go.activeInHierarchy;
            }
            var b = c as Behaviour;
            bool want = active && (b == null || b.m_Enabled);
            if (want && !c.m_EnabledState)
            {
                c.m_EnabledState = true;
                if (!c.m_Started) PendingStart.Add(c);
                Send(c, "OnEnable");
            }
            else if (!want && c.m_EnabledState)
            {
                c.m_EnabledState = false;
                Send(c, "OnDisable");
            }
        }
        internal static void AwakeAsset(ScriptableObject so)
        {
            Defaults.Apply(so);
            so.m_Awoken = true;
            Send(so, "Awake");
            Send(so, "OnEnable");
        }
        internal static void RunPendingStarts()
        {
            while (PendingStart.Count > 0)
            {
                var batch = PendingStart.ToArray();
                PendingStart.Clear();
                foreach (var c in batch)
                {
                    if (c.m_Destroyed || !c.m_EnabledState || c.m_Started) continue;
                    c.m_Started = true;
                    Send(c, "Start");
                }
            }
        }
        // Calls a message on every enabled, started component that has it (Update, LateUpdate, FixedUpdate...); in the
        // script execution order, those marked RunsFirst before the others.
        internal static void Broadcast(string message)
        {
            var all = Components.ToArray();
            foreach (bool first in new[] { true, false })
                foreach (var c in all)
                    if (Messages.RunsFirst(c.GetType()) == first && c.m_EnabledState && c.m_Started && !c.m_Destroyed && Messages.Has(c.GetType(), message)) Send(c, message);
        }
        internal static void BroadcastAll(string message, object arg)
        {
            foreach (var c in Components.ToArray())
                if (!c.m_Destroyed && c.m_Awoken && Messages.Has(c.GetType(), message)) Send(c, message, arg);
        }

        // Calls a method by name on target (with arg if it takes one); a returned IEnumerator runs as a coroutine.
        // Exceptions are logged and swallowed, as Unity does. Returns whether target had such a method.
        internal static bool Send(object target, string message, object arg = null)
        {
            var m = Messages.Find(target.GetType(), message, arg != null);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                    args = new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
                var r = m.Invoke(target, args) as IEnumerator;
                var mb = target as MonoBehaviour;
                if (r != null && mb != null) mb.StartCoroutine(r);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object o, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(o, Time.s_Time + Math.Max(0f, delay)));
        }
        internal static void ProcessDestroys()
        {
            if (s_PendingDestroy.Count == 0) return;
            var due = s_PendingDestroy.Where(p => p.Value <= Time.s_Time + 1e-9).ToList();
            s_PendingDestroy.RemoveAll(p => p.Value <= Time.s_Time + 1e-9);
            foreach (var p in due) DestroyNow(p.Key);
        }
        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            var go = o as GameObject;
            var c = o as Component;
            var so = o as ScriptableObject;
            if (go != null) DestroyGameObject(go);
            else if (c is Transform)
            {
                if (!c.m_GameObject.m_BeingDestroyed) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (c != null) DestroyComponent(c);
            else
            {
                if (so != null && so.m_Awoken) { Send(so, "OnDisable"); Send(so, "OnDestroy"); }
                o.m_Destroyed = true;
            }
        }
        static void DestroyComponent(Component c)
        {
            if (c.m_BeingDestroyed) return;
            c.m_BeingDestroyed = true;
            RefreshComponent(c);
            Scheduler.Forget(c);
            if (c.m_Awoken) Send(c, "OnDestroy");
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
        }
        static void DestroyGameObject(GameObject go)
        {
            if (go.m_BeingDestroyed) return;
            bool wasActive = go.activeInHierarchy;
            go.m_BeingDestroyed = true;
            if (wasActive) RefreshTree(go);
            DestroyTree(go);
            var t = go.m_Transform;
            if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
        }
        static void DestroyTree(GameObject go)
        {
            go.m_BeingDestroyed = true;
            foreach (var ch in go.m_Transform.m_Children.ToArray()) DestroyTree(ch.m_GameObject);
            foreach (var c in go.m_Components.ToArray())
            {
                c.m_BeingDestroyed = true;
                Scheduler.Forget(c);
                if (c.m_Awoken) Send(c, "OnDestroy");
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
        }
        // Drops destroyed objects from the live lists (done once per frame).
        internal static void Compact()
        {
            GameObjects.RemoveAll(g => g.m_Destroyed);
            Components.RemoveAll(c => c.m_Destroyed);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target is Component ? ((Component)target).m_GameObject : null);
            if (go == null || go.m_Scene == null) return;
            SetScene(go.m_Transform.root.m_GameObject, DdolScene);
        }

        // Destroys every object (DontDestroyOnLoad ones too) and forgets all pending work.
        internal static void Reset()
        {
            foreach (var go in GameObjects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyGameObject(go);
            GameObjects.Clear();
            Components.Clear();
            PendingStart.Clear();
            s_PendingDestroy.Clear();
            s_Objects.Clear();
            Building = null;
            ResetScenes();
        }
    }

    // Finds message methods (Awake, Update, OnTriggerEnter...) by name: any visibility, declared anywhere in the
    // class chain (the most derived declaration wins), taking no parameter or one.
    internal static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        static MethodInfo[] Candidates(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Cache.TryGetValue(type, out byName)) s_Cache[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            found = new MethodInfo[0];
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
                if (ms.Length > 0) { found = ms; break; }
            }
            return byName[name] = found;
        }
        internal static bool Has(Type type, string name) { return Candidates(type, name).Length > 0; }
        static readonly Dictionary<Type, bool> s_First = new Dictionary<Type, bool>();
        internal static bool RunsFirst(Type type)
        {
            bool first;
            if (!s_First.TryGetValue(type, out first)) s_First[type] = first = type.IsDefined(typeof(RunsFirstAttribute), true);
            return first;
        }
        internal static MethodInfo Find(Type type, string name, bool withArg)
        {
            var ms = Candidates(type, name);
            if (ms.Length == 0) return null;
            int want = withArg ? 1 : 0;
            foreach (var m in ms) if (m.GetParameters().Length == want) return m;
            return ms[0];
        }
    }

    // Script execution order: a script marked so gets each frame and step message before the others.
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class RunsFirstAttribute : Attribute { }
}
