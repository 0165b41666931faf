// Part of the Unity stand-in: Newtonsoft.Json settings that serialize like Unity (fields only), and references to
// UnityEngine.Object values: {"instanceID": n}, {"resource": "path"} or "path" (Resources.Load), {"ref": "a/b"} (prefab).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine.Hosting
{
    internal static class UnityJson
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new NameBinder(),
            DateParseHandling = DateParseHandling.None,
        };
        internal static readonly JsonSerializerSettings ParseSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
        // For field values in prefab files: the value itself may be an object reference.
        internal static readonly JsonSerializer FieldSerializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = Settings.ContractResolver,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = Settings.SerializationBinder,
            DateParseHandling = DateParseHandling.None,
            Converters = { ObjectRefConverter.Instance },
        });

        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        // A type by full name (or, failing that, by simple name) in every loaded assembly.
        internal static Type FindType(string name)
        {
            Type t;
            if (s_Types.TryGetValue(name, out t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); }
            }).ToArray();
            t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name);
            if (t != null) s_Types[name] = t;
            return t;
        }
    }

    internal sealed class NameBinder : ISerializationBinder
    {
        public Type BindToType(string assemblyName, string typeName)
        {
            var t = UnityJson.FindType(typeName);
            if (t == null) throw new JsonSerializationException("Unknown type '" + typeName + "'");
            return t;
        }
        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            typeName = serializedType.FullName;
        }
    }

    internal sealed class UnityContractResolver : DefaultContractResolver
    {
        static bool IsObj(Type t) { return typeof(Object).IsAssignableFrom(t); }

        protected override List<MemberInfo> GetSerializableMembers(Type t)
        {
            var list = SerialFields.Serialized(t).Cast<MemberInfo>().ToList();
            if (list.Count == 0 && t.IsValueType && t.Assembly == SerialFields.Stubs)
                list = t.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0).Cast<MemberInfo>().ToList();
            return list;
        }
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            p.Readable = true;
            p.Writable = true;
            p.Ignored = false;
            var mt = p.PropertyType;
            if (IsObj(mt)) p.Converter = ObjectRefConverter.Instance;
            else
            {
                Type et = mt.IsArray ? mt.GetElementType() : mt.IsGenericType ? mt.GetGenericArguments().Last() : null;
                if (et != null && IsObj(et)) p.ItemConverter = ObjectRefConverter.Instance;
            }
            return p;
        }
        protected override JsonObjectContract CreateObjectContract(Type t)
        {
            var c = base.CreateObjectContract(t);
            if (!t.IsAbstract && !t.IsInterface && (c.DefaultCreator == null || c.DefaultCreatorNonPublic))
                c.DefaultCreator = () => Cloner.Create(t);
            return c;
        }
    }

    internal sealed class ObjectRefConverter : JsonConverter
    {
        internal static readonly ObjectRefConverter Instance = new ObjectRefConverter();
        [ThreadStatic] internal static GameObject s_PrefabRoot;

        public override bool CanConvert(Type t) { return typeof(Object).IsAssignableFrom(t); }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var o = value as Object;
            writer.WriteStartObject();
            writer.WritePropertyName("instanceID");
            writer.WriteValue(Object.IsNull(o) ? 0 : o.m_InstanceID);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
        {
            var tok = JToken.Load(reader);
            if (tok.Type == JTokenType.Null) return null;
            if (tok.Type == JTokenType.String) return Resources.Load((string)tok, type);
            var o = tok as JObject;
            if (o == null) throw new JsonSerializationException("Expected an object reference for " + type.Name + ", got " + tok);
            if (o["resource"] != null) return Resources.Load((string)o["resource"], type);
            if (o["ref"] != null) return ResolveRef((string)o["ref"], (string)o["component"], type);
            if (o["instanceID"] != null)
            {
                var found = World.FindById((int)o["instanceID"]);
                return found != null && type.IsInstanceOfType(found) ? found : null;
            }
            throw new JsonSerializationException("Unknown object reference " + o.ToString(Formatting.None));
        }

        static object ResolveRef(string path, string component, Type type)
        {
            var root = s_PrefabRoot;
            if (root == null) throw new JsonSerializationException("{\"ref\": ...} is only valid inside a prefab file");
            var t = string.IsNullOrEmpty(path) ? root.m_Transform : root.m_Transform.Find(path);
            if (t == null) throw new JsonSerializationException("Prefab '" + root.name + "' has no child '" + path + "'");
            if (!string.IsNullOrEmpty(component))
            {
                var ct = UnityJson.FindType(component);
                return ct == null ? null : t.m_GameObject.GetComponent(ct);
            }
            if (type == typeof(GameObject) || type == typeof(Object)) return t.m_GameObject;
            return t.m_GameObject.GetComponent(type);
        }
    }
}
