// Part of the Unity stand-in's engine: serialized-field defaults applied before Awake, as Unity's loader leaves them,
// and placeholders for unassigned presentation references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Hosting
{
    // Which engine types get a placeholder when a script's serialized field of that type is still null before Awake:
    // stand-in types (from the stub assembly) that derive from a type named in TypeNames or live in one of Namespaces.
    // Later stand-ins add their own names here; Predicate can replace the test entirely.
    public static class Placeholders
    {
        public static readonly HashSet<string> TypeNames = new HashSet<string>
        {
            "UnityEngine.GameObject", "UnityEngine.Transform", "UnityEngine.Camera", "UnityEngine.Canvas", "UnityEngine.CanvasGroup",
            "UnityEngine.Sprite", "UnityEngine.Texture", "UnityEngine.Material", "UnityEngine.Shader", "UnityEngine.Font",
            "UnityEngine.AudioSource", "UnityEngine.AudioClip", "UnityEngine.ParticleSystem", "UnityEngine.Animator",
            "UnityEngine.Animation", "UnityEngine.Renderer", "UnityEngine.MeshFilter", "UnityEngine.Light",
            "UnityEngine.Playables.PlayableDirector", "DG.Tweening.DOTweenAnimation",
        };
        public static readonly HashSet<string> Namespaces = new HashSet<string> { "UnityEngine.UI", "TMPro" };
        public static Func<Type, bool> Predicate = IsPresentation;

        public static bool IsPresentation(Type t)
        {
            if (t.Assembly != SerialFields.Stubs || !typeof(Object).IsAssignableFrom(t)) return false;
            var ns = t.Namespace ?? "";
            if (Namespaces.Any(n => ns == n || ns.StartsWith(n + "."))) return true;
            for (var b = t; b != null; b = b.BaseType) if (TypeNames.Contains(b.FullName)) return true;
            return false;
        }
    }

    internal static class Defaults
    {
        const int MaxDepth = 7;

        // Fills a script's (or ScriptableObject's) null serialized fields: strings "", arrays/lists/dictionaries empty,
        // [Serializable] classes created; presentation references of project scripts get a placeholder.
        internal static void Apply(Object target)
        {
            try { Fill(target, target as Component, 0, new HashSet<object>(RefComparer.Instance)); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Fill(object target, Component owner, int depth, HashSet<object> seen)
        {
            if (!seen.Add(target)) return;
            foreach (var f in SerialFields.Serialized(target.GetType()))
            {
                var ft = f.FieldType;
                var v = f.GetValue(target);
                if (v == null)
                {
                    v = Make(ft, f, owner, depth);
                    if (v != null) f.SetValue(target, v);
                }
                if (v != null && depth < MaxDepth && IsPlainClass(v.GetType()) && !(v is IEnumerable))
                    Fill(v, f.DeclaringType.Assembly == SerialFields.Stubs ? null : owner, depth + 1, seen);
            }
        }

        static bool IsPlainClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && !SerialFields.IsDelegate(t) && !t.IsAbstract
                && t != typeof(string) && (t.IsSerializable || t.Assembly == SerialFields.Stubs) && !(t.Namespace ?? "").StartsWith("System");
        }

        static object Make(Type ft, FieldInfo f, Component owner, int depth)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            // Generic lists and dictionaries are both created empty here, unlike Unity, which does
            // not serialize dictionaries and so leaves a null dictionary field null.
            if (ft.IsGenericType && !ft.IsAbstract && !ft.IsInterface && (typeof(IList).IsAssignableFrom(ft) || typeof(IDictionary).IsAssignableFrom(ft)))
                return Activator.CreateInstance(ft);
            if (typeof(Object).IsAssignableFrom(ft))
            {
                if (f.DeclaringType.Assembly == SerialFields.Stubs || !Placeholders.Predicate(ft)) return null;
                // A null engine reference in a project script gets a new child object or a blank
                // asset here, unlike Unity, whose loader leaves an unassigned object reference
                // null.
                return Placeholder(ft, f.Name, owner);
            }
            if (depth < MaxDepth && IsPlainClass(ft))
            {
                try { return Cloner.Create(ft); } catch (Exception) { return null; }
            }
            return null;
        }

        // A component placeholder is a new child named after the field; an asset placeholder is a blank instance.
        static Object Placeholder(Type ft, string fieldName, Component owner)
        {
            var concrete = Concrete(ft);
            if (concrete == null) return null;
            bool isComponent = typeof(Component).IsAssignableFrom(concrete) || concrete == typeof(GameObject);
            if (!isComponent)
            {
                var asset = typeof(ScriptableObject).IsAssignableFrom(concrete) ? ScriptableObject.CreateInstance(concrete) : (Object)Cloner.Create(concrete);
                asset.name = fieldName;
                return asset;
            }
            if (owner == null || owner.m_GameObject == null) return null;
            var child = owner.m_GameObject.m_Transform is RectTransform
                ? new GameObject(fieldName, typeof(RectTransform)) : new GameObject(fieldName);
            child.m_Transform.SetParent(owner.m_GameObject.m_Transform, false);
            if (concrete == typeof(GameObject)) return child;
            if (typeof(Transform).IsAssignableFrom(concrete)) return child.AddComponent(concrete);
            return child.GetComponent(concrete) ?? child.AddComponent(concrete);
        }

        static readonly Dictionary<Type, Type> s_Concrete = new Dictionary<Type, Type>();
        static Type Concrete(Type t)
        {
            if (!t.IsAbstract) return t;
            Type c;
            if (s_Concrete.TryGetValue(t, out c)) return c;
            Type[] types;
            try { types = t.Assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
            c = types.Where(x => !x.IsAbstract && !x.IsGenericTypeDefinition && t.IsAssignableFrom(x))
                .OrderBy(x => Depth(x) - Depth(t)).ThenBy(x => x.FullName).FirstOrDefault();
            return s_Concrete[t] = c;
        }
        static int Depth(Type t) { int d = 0; for (; t != null; t = t.BaseType) d++; return d; }
    }
}
