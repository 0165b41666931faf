// Part of the Unity stand-in's engine: which fields count as serialized, and Instantiate (copying a hierarchy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine.Hosting
{
    internal static class SerialFields
    {
        internal static readonly Assembly Stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>(), s_Clone = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }
        static bool HasAttr(MemberInfo m, string name) { return m.GetCustomAttributes(true).Any(a => a.GetType().Name == name); }
        internal static bool IsDelegate(Type t) { return typeof(Delegate).IsAssignableFrom(t); }
        static bool HoldsDelegates(Type t)
        {
            if (IsDelegate(t)) return true;
            if (t.IsArray) return IsDelegate(t.GetElementType());
            return t.IsGenericType && t.GetGenericArguments().Any(IsDelegate);
        }
        // Unity's rule: public or [SerializeField] (or Odin's [OdinSerialize]) instance fields, not [NonSerialized] or readonly.
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && !HoldsDelegates(f.FieldType)
                && (f.IsPublic || HasAttr(f, "SerializeField") || HasAttr(f, "OdinSerializeAttribute"));
        }
        static IEnumerable<FieldInfo> Chain(Type type, Func<FieldInfo, bool> keep)
        {
            var seen = new HashSet<string>();
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (keep(f) && seen.Add(f.Name)) yield return f;
        }
        internal static FieldInfo[] Serialized(Type type)
        {
            FieldInfo[] r;
            if (!s_Serialized.TryGetValue(type, out r)) s_Serialized[type] = r = Chain(type, IsSerialized).ToArray();
            return r;
        }
        // Fields an Instantiate copies: the serialized ones, and for the engine's own stand-in types all their state
        // (but no event handlers).
        internal static FieldInfo[] ForClone(Type type)
        {
            FieldInfo[] r;
            if (!s_Clone.TryGetValue(type, out r))
                s_Clone[type] = r = Chain(type, f => f.DeclaringType.Assembly == Stubs
                    ? !f.IsStatic && !f.IsLiteral && !HoldsDelegates(f.FieldType) && f.DeclaringType != typeof(Transform)
                    : IsSerialized(f)).ToArray();
            return r;
        }
        internal static bool IsPlain(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal); }
    }

    internal sealed class RefComparer : IEqualityComparer<object>
    {
        internal static readonly RefComparer Instance = new RefComparer();
        bool IEqualityComparer<object>.Equals(object a, object b) { return ReferenceEquals(a, b); }
        public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
    }

    internal static class Cloner
    {
        // A new instance running field initializers (and the parameterless constructor when there is one).
        internal static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return FormatterServices.GetUninitializedObject(t); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, bool placed, Vector3 pos, Quaternion rot)
        {
            if ((object)original == null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var comp = original as Component;
            var go = original as GameObject ?? (comp != null ? comp.m_GameObject : null);
            if (go == null)
            {
                var so = original as ScriptableObject;
                if (so == null) { var a = original.CloneAsset(); a.name = original.name + "(Clone)"; return a; }
                var copy = (ScriptableObject)Create(so.GetType());
                CopyFields(so, copy, new Dictionary<object, object>(RefComparer.Instance));
                copy.name = so.name + "(Clone)";
                World.AwakeAsset(copy);
                return copy;
            }
            var map = new Dictionary<object, object>(RefComparer.Instance);
            var root = CloneTree(go, null, map);
            root.name = go.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            var rt = root.m_Transform;
            var src = go.m_Transform;
            if (parent != null)
            {
                rt.SetParent(parent, false);
                if (worldSpace && !placed) { rt.rotation = src.rotation; rt.position = src.position; }
            }
            else if (!placed) { rt.m_LocalRotation = src.rotation; rt.LocalPos = src.position; }
            if (placed) { rt.rotation = rot; rt.position = pos; }
            World.SetScene(root, parent != null ? parent.m_GameObject.m_Scene : World.SceneForNewObjects);
            World.RefreshTree(root);
            return comp != null ? (Object)map[comp] : root;
        }

        // Builds the copy of the tree outside any scene (so no message runs yet), recording original -> copy.
        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name, (SceneData)null);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            var st = src.m_Transform;
            var dt = st.GetType() == typeof(Transform) ? dst.m_Transform : World.SetTransform(dst, st.GetType());
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            if (parent != null) { dt.m_Parent = parent; parent.m_Children.Add(dt); }
            if (dt is RectTransform) CopyFields(st, dt, map); else dt.LocalPos = st.LocalPos;
            map[st] = dt;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var cc = World.CreateComponent(dst, c.GetType());
                var b = c as Behaviour;
                if (b != null) ((Behaviour)cc).m_Enabled = b.m_Enabled;
                map[c] = cc;
            }
            foreach (var ch in st.m_Children) CloneTree(ch.m_GameObject, dt, map);
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in SerialFields.ForClone(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, 0));
        }

        // Objects in the copied tree are re-pointed to their copies; other objects are shared; serializable plain
        // classes, arrays, lists and dictionaries are copied deeply.
        internal static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            // Null stays null; Unity's serializer gives the clone a new instance for a null field
            // of a serializable plain class, and an empty array or list for a null one.
            if (v == null) return null;
            var t = v.GetType();
            if (SerialFields.IsPlain(t) || v is Delegate || v is Type) return v;
            object done;
            // The map keeps shared references shared in the copy; Unity's serializer gives each
            // reference to a plain class its own copy.
            if (map.TryGetValue(v, out done)) return done;
            if (v is Object || depth > 10) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = n;
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            // Any generic dictionary is copied deeply; Unity does not serialize dictionaries, so
            // there the clone's field keeps its initializer's value.
            if (t.IsGenericType && v is IDictionary)
            {
                var n = (IDictionary)Activator.CreateInstance(t);
                map[v] = n;
                foreach (DictionaryEntry e in (IDictionary)v) n[Copy(e.Key, map, depth + 1)] = Copy(e.Value, map, depth + 1);
                return n;
            }
            // Any generic IList is copied; Unity serializes only arrays and List<T>.
            if (t.IsGenericType && v is IList)
            {
                var n = (IList)Activator.CreateInstance(t);
                map[v] = n;
                foreach (var e in (IList)v) n.Add(Copy(e, map, depth + 1));
                return n;
            }
            // A struct from outside the engine is copied field by field, private and
            // non-serialized fields included; Unity copies only the serialized fields of a
            // [Serializable] struct.
            if (t.IsValueType)
            {
                if (t.Assembly == SerialFields.Stubs && !t.IsGenericType) return v;
                var n = FormatterServices.GetUninitializedObject(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
                return n;
            }
            if ((!t.IsSerializable && t.Assembly != SerialFields.Stubs) || (t.Namespace ?? "").StartsWith("System")) return v;
            var copy = Create(t);
            map[v] = copy;
            foreach (var f in SerialFields.ForClone(t)) f.SetValue(copy, Copy(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }
}
