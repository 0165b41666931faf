// Stand-in for Opsive Third Person Controller's plumbing: per-object event registry, shared fields, scheduler, camera lookup.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Opsive.ThirdPersonController
{
    /// <summary>Named events registered per object; ExecuteEvent calls the handlers of matching signature.</summary>
    public static class EventHandler
    {
        sealed class ByReference : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        static readonly Dictionary<object, Dictionary<string, List<Delegate>>> s_Events =
            new Dictionary<object, Dictionary<string, List<Delegate>>>(new ByReference());

        static void Add(object obj, string name, Delegate handler)
        {
            Dictionary<string, List<Delegate>> byName;
            if (!s_Events.TryGetValue(obj, out byName)) s_Events[obj] = byName = new Dictionary<string, List<Delegate>>();
            List<Delegate> list;
            if (!byName.TryGetValue(name, out list)) byName[name] = list = new List<Delegate>();
            list.Add(handler);
        }

        static void Remove(object obj, string name, Delegate handler)
        {
            Dictionary<string, List<Delegate>> byName;
            List<Delegate> list;
            if (!s_Events.TryGetValue(obj, out byName) || !byName.TryGetValue(name, out list)) return;
            list.Remove(handler);
            if (list.Count == 0) byName.Remove(name);
            if (byName.Count == 0) s_Events.Remove(obj);
        }

        static Delegate[] Handlers(object obj, string name)
        {
            Dictionary<string, List<Delegate>> byName;
            List<Delegate> list;
            if (!s_Events.TryGetValue(obj, out byName) || !byName.TryGetValue(name, out list)) return new Delegate[0];
            return list.ToArray();
        }

        public static void RegisterEvent(object obj, string name, Action handler) { Add(obj, name, handler); }
        public static void RegisterEvent<T>(object obj, string name, Action<T> handler) { Add(obj, name, handler); }
        public static void UnregisterEvent(object obj, string name, Action handler) { Remove(obj, name, handler); }
        public static void UnregisterEvent<T>(object obj, string name, Action<T> handler) { Remove(obj, name, handler); }

        public static void ExecuteEvent(object obj, string name)
        {
            foreach (var d in Handlers(obj, name)) { var a = d as Action; if (a != null) a(); }
        }

        /// <summary>
        /// Only events with no argument or one argument exist here; Opsive's EventHandler also has
        /// two- and three-argument overloads.
        /// </summary>
        public static void ExecuteEvent<T>(object obj, string name, T arg)
        {
            foreach (var d in Handlers(obj, name)) { var a = d as Action<T>; if (a != null) a(arg); }
        }
    }

    /// <summary>A value read from a property of a component on the character.</summary>
    public class SharedProperty<T>
    {
        readonly Func<T> m_Getter;
        internal SharedProperty(Func<T> getter) { m_Getter = getter; }
        public T Get() { return m_Getter(); }
    }

    /// <summary>A method of a component on the character, called through the shared field.</summary>
    public class SharedMethod<TResult>
    {
        readonly Func<TResult> m_Method;
        internal SharedMethod(Func<TResult> method) { m_Method = method; }
        public TResult Invoke() { return m_Method(); }
    }

    public class SharedMethod<T1, TResult>
    {
        internal readonly Func<T1, TResult> method;
        internal SharedMethod(Func<T1, TResult> m) { method = m; }
    }

    public class SharedMethod<T1, T2, TResult>
    {
        internal readonly Func<T1, T2, TResult> method;
        internal SharedMethod(Func<T1, T2, TResult> m) { method = m; }
    }

    /// <summary>Binds each SharedProperty/SharedMethod field named m_X of the target to a property or method X
    /// (matching types) of a component on the source object. Fields with no match are left as they are.</summary>
    public static class SharedManager
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void InitializeSharedFields(GameObject source, object target)
        {
            if (source == null || target == null) return;
            var components = source.GetComponents<MonoBehaviour>();
            for (var type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Flags | BindingFlags.DeclaredOnly))
                {
                    var ft = field.FieldType;
                    if (!ft.IsGenericType) continue;
                    var def = ft.GetGenericTypeDefinition();
                    var args = ft.GetGenericArguments();
                    string name = field.Name.StartsWith("m_") ? field.Name.Substring(2) : field.Name;
                    foreach (var comp in components)
                    {
                        if (comp == null) continue;
                        var bound = Bind(def, args, comp, name);
                        if (bound == null) continue;
                        field.SetValue(target, Activator.CreateInstance(ft, Flags, null, new object[] { bound }, null));
                        break;
                    }
                }
            }
        }

        static Delegate Bind(Type def, Type[] args, object comp, string name)
        {
            if (def == typeof(SharedProperty<>))
            {
                var prop = comp.GetType().GetProperty(name, Flags);
                if (prop == null || prop.PropertyType != args[0] || prop.GetGetMethod(true) == null) return null;
                return Delegate.CreateDelegate(typeof(Func<>).MakeGenericType(args), comp, prop.GetGetMethod(true));
            }
            Type func;
            if (def == typeof(SharedMethod<>)) func = typeof(Func<>);
            else if (def == typeof(SharedMethod<,>)) func = typeof(Func<,>);
            else if (def == typeof(SharedMethod<,,>)) func = typeof(Func<,,>);
            else return null;
            var parameters = new Type[args.Length - 1];
            Array.Copy(args, parameters, parameters.Length);
            var method = comp.GetType().GetMethod(name, Flags, null, parameters, null);
            if (method == null || method.ReturnType != args[args.Length - 1]) return null;
            return Delegate.CreateDelegate(func.MakeGenericType(args), comp, method);
        }
    }

    /// <summary>Runs actions after a delay in game time, from a hidden object's Update.</summary>
    public static class Scheduler
    {
        internal class Runner : MonoBehaviour
        {
            internal readonly List<KeyValuePair<float, Action>> due = new List<KeyValuePair<float, Action>>();

            void Update()
            {
                var ready = due.FindAll(e => e.Key <= Time.time);
                due.RemoveAll(e => e.Key <= Time.time);
                foreach (var e in ready) e.Value();
            }
        }

        static Runner s_Runner;

        /// <summary>
        /// Nothing is returned, so a scheduled action cannot be cancelled here; Opsive's Scheduler
        /// returns a ScheduledEvent that can be passed to Cancel.
        /// </summary>
        public static void Schedule(float delay, Action action)
        {
            if (s_Runner == null)
            {
                var go = new GameObject("Opsive Scheduler");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<Runner>();
            }
            s_Runner.due.Add(new KeyValuePair<float, Action>(Time.time + delay, action));
        }
    }

    public static class Utility
    {
        /// <summary>The camera whose CameraController follows this character, else the main camera.</summary>
        public static Camera FindCamera(GameObject character)
        {
            foreach (var controller in CameraController.s_Enabled)
                if (controller != null && controller.Character == character)
                {
                    var cam = controller.GetComponent<Camera>();
                    if (cam != null) return cam;
                }
            return Camera.main;
        }
    }

    public static class Constants
    {
        public const string ZoomInputName = "Zoom";
    }
}
