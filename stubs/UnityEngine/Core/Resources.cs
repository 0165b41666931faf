// Stand-in for UnityEngine.Resources: loads from the folder `Resources` next to the running binaries
// (UnityHost.ResourcesRoot); paths are case-insensitive and without extension. Loaded assets are cached.
//
//   <path>.json         a ScriptableObject: the requested type (or the type named by a top-level "$type"),
//                       created, then filled as JsonUtility.FromJsonOverwrite does.
//   <path>.prefab.json  a prefab: an inactive template GameObject tree, outside every scene, that Instantiate copies:
//     { "name": "Wheel",                      (optional; default: the file name)
//       "active": true, "tag": "Untagged", "layer": 0,
//       "position": [x, y, z], "rotation": [x, y, z] (Euler degrees), "scale": [x, y, z],     (local values)
//       "rectTransform": { "anchorMin": [x, y], "anchorMax": [x, y], "pivot": [x, y],
//                          "sizeDelta": [x, y], "anchoredPosition": [x, y] },                 (optional: a UI object)
//       "components": [ { "type": "Namespace.Type", "enabled": true, "fields": { "name": value, ... } } ],
//       "children": [ { ...the same shape... } ] }
//     A field (or settable property) value is the JSON of its type, e.g. {"x": 1, "y": 2, "z": 0} for a Vector3.
//     A UnityEngine.Object value is {"ref": "Child/Grandchild"} (an object of this prefab by path from its root,
//     "" = the root; the field's type picks the component, or name one with "component": "Type"),
//     {"resource": "path"} or just "path" (Resources.Load of another resource), or null.
//   <path>.json         a Mesh: its size, {"center": [x, y, z], "size": [x, y, z]} (nothing is drawn; renderer bounds use it).
//   <path>.json         a Texture2D with its pixels as data: {"width": w, "height": h, "pixels": [[r, g, b, a], ...]}.
//   any other <path>.<ext>  a TextAsset (text and bytes).
//   Sprite, Texture, Material, Font, AudioClip and other art with no file: a blank placeholder named after the path.
// Load<T> of a component type loads the prefab and returns that component of its root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            var type = systemTypeInstance ?? typeof(Object);
            path = path.Replace('\\', '/').Trim('/');
            bool wantsObject = typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type);
            var prefab = Get(path + "|prefab", () => LoadPrefab(path)) as GameObject;
            if (prefab != null && (wantsObject || type == typeof(Object)))
                return type == typeof(GameObject) || type == typeof(Object) ? (Object)prefab : prefab.GetComponent(type);
            if (wantsObject) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                var so = Get(path + "|asset", () => LoadAsset(path, type));
                if (so != null && type.IsInstanceOfType(so)) return so;
            }
            if (type == typeof(Mesh))
            {
                var mesh = Get(path + "|mesh", () => LoadMesh(path));
                if (mesh != null) return mesh;
            }
            if (type == typeof(Texture2D))
            {
                var texture = Get(path + "|texture", () => LoadTexture(path));
                if (texture != null) return texture;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var text = Get(path + "|text", () => LoadText(path));
                if (text != null) return text;
            }
            if (!type.IsAbstract && !typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(TextAsset) && Placeholders.Predicate(type))
                return Get(path + "|" + type.FullName, () =>
                {
                    var art = (Object)Cloner.Create(type);
                    art.name = path.Substring(path.LastIndexOf('/') + 1);
                    return art;
                });
            return null;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var k in s_Cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList()) s_Cache.Remove(k);
        }
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { m_IsDone = true };
        }
        // Every object of the type, also inactive ones, prefab templates and assets.
        public static Object[] FindObjectsOfTypeAll(Type type) { return World.FindObjects(type, true); }

        internal static void ClearCache() { s_Cache.Clear(); }

        static Object Get(string key, Func<Object> load)
        {
            Object o;
            if (s_Cache.TryGetValue(key, out o) && !Object.IsNull(o)) return o;
            o = load();
            if (o != null) s_Cache[key] = o;
            return o;
        }

        // The file <path><suffix> (suffix null: any extension) under the resources root, matched case-insensitively.
        static string FindFile(string path, string suffix)
        {
            var dir = UnityHost.ResourcesRoot;
            var parts = path.Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir)) return null;
                dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (dir == null) return null;
            }
            if (!Directory.Exists(dir)) return null;
            var last = parts[parts.Length - 1];
            var files = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal);
            if (suffix != null) return files.FirstOrDefault(f => string.Equals(Path.GetFileName(f), last + suffix, StringComparison.OrdinalIgnoreCase));
            return files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)
                && !f.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase));
        }

        static Object LoadText(string path)
        {
            var file = FindFile(path, null);
            return file == null ? null : new TextAsset(File.ReadAllBytes(file), true) { name = Path.GetFileNameWithoutExtension(file) };
        }

        static Object LoadMesh(string path)
        {
            var file = FindFile(path, ".json");
            if (file == null) return null;
            var json = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file), UnityJson.ParseSettings);
            return new Mesh { name = Path.GetFileNameWithoutExtension(file), bounds = new Bounds(V3(json["center"], Vector3.zero), V3(json["size"], Vector3.zero)) };
        }

        // A texture whose pixels are data (a splat map): {"width": w, "height": h, "pixels": [[r, g, b, a], ...]}, rows from the bottom.
        static Object LoadTexture(string path)
        {
            var file = FindFile(path, ".json");
            if (file == null) return null;
            var json = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file), UnityJson.ParseSettings);
            var pixels = json["pixels"].Select(p => new Color((float)p[0], (float)p[1], (float)p[2], (float)p[3])).ToArray();
            return new Texture2D((int)json["width"], (int)json["height"], pixels) { name = Path.GetFileNameWithoutExtension(file) };
        }

        static Object LoadAsset(string path, Type type)
        {
            var file = FindFile(path, ".json");
            if (file == null) return null;
            try
            {
                var json = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file), UnityJson.ParseSettings);
                var named = (string)json["$type"];
                json.Remove("$type");
                var t = named != null ? UnityJson.FindType(named) : type;
                if (named == null && (type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))) return null;
                if (t == null || !typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract)
                    throw new Exception("'" + named + "' is not a concrete ScriptableObject type");
                var so = ScriptableObject.CreateInstance(t);
                so.name = Path.GetFileNameWithoutExtension(file);
                JsonUtility.FromJsonOverwrite(json.ToString(Formatting.None), so);
                return so;
            }
            catch (Exception e) { throw new Exception("Resources.Load('" + path + "'): " + e.Message, e); }
        }

        static Object LoadPrefab(string path)
        {
            var file = FindFile(path, ".prefab.json");
            if (file == null) return null;
            var fields = new List<KeyValuePair<Component, JObject>>();
            try
            {
                var node = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file), UnityJson.ParseSettings);
                var root = Build(node, null, Path.GetFileName(file).Substring(0, Path.GetFileName(file).Length - ".prefab.json".Length), fields);
                var saved = ObjectRefConverter.s_PrefabRoot;
                ObjectRefConverter.s_PrefabRoot = root;
                try
                {
                    foreach (var p in fields) SetMembers(p.Key, p.Value);
                }
                finally { ObjectRefConverter.s_PrefabRoot = saved; }
                return root;
            }
            catch (Exception e) { throw new Exception("Resources.Load('" + path + "'): " + e.Message, e); }
        }

        static Vector3 V3(JToken t, Vector3 d) { return t == null ? d : new Vector3((float)t[0], (float)t[1], (float)t[2]); }
        static Vector2 V2(JToken t, Vector2 d) { return t == null ? d : new Vector2((float)t[0], (float)t[1]); }

        static GameObject Build(JObject node, Transform parent, string defaultName, List<KeyValuePair<Component, JObject>> fields)
        {
            var go = new GameObject((string)node["name"] ?? defaultName, (SceneData)null);
            go.m_ActiveSelf = (bool?)node["active"] ?? true;
            go.tag = (string)node["tag"] ?? "Untagged";
            go.layer = (int?)node["layer"] ?? 0;
            var rect = node["rectTransform"] as JObject;
            var t = rect != null ? go.AddComponent<RectTransform>() : go.transform;
            if (parent != null) t.SetParent(parent, false);
            t.m_LocalRotation = TMath.Euler(V3(node["rotation"], new Vector3(0, 0, 0)));
            t.m_LocalScale = V3(node["scale"], new Vector3(1, 1, 1));
            t.LocalPos = V3(node["position"], new Vector3(0, 0, 0));
            var rt = t as RectTransform;
            if (rt != null)
            {
                rt.anchorMin = V2(rect["anchorMin"], rt.anchorMin);
                rt.anchorMax = V2(rect["anchorMax"], rt.anchorMax);
                rt.pivot = V2(rect["pivot"], rt.pivot);
                rt.sizeDelta = V2(rect["sizeDelta"], rt.sizeDelta);
                rt.anchoredPosition = V2(rect["anchoredPosition"], rt.anchoredPosition);
            }
            foreach (JObject c in (node["components"] as JArray ?? new JArray()))
            {
                var typeName = (string)c["type"];
                var type = UnityJson.FindType(typeName ?? "");
                if (type == null || !typeof(Component).IsAssignableFrom(type)) throw new Exception("unknown component type '" + typeName + "'");
                var comp = go.GetComponent(type) != null && typeof(Transform).IsAssignableFrom(type) ? go.GetComponent(type) : go.AddComponent(type);
                var b = comp as Behaviour;
                if (b != null) b.m_Enabled = (bool?)c["enabled"] ?? true;
                if (c["fields"] is JObject) fields.Add(new KeyValuePair<Component, JObject>(comp, (JObject)c["fields"]));
            }
            foreach (JObject ch in (node["children"] as JArray ?? new JArray())) Build(ch, t, "GameObject", fields);
            return go;
        }

        static void SetMembers(Component c, JObject values)
        {
            foreach (var p in values.Properties())
            {
                var f = Member(c.GetType(), p.Name);
                if (f == null) throw new Exception(c.GetType().FullName + " has no field '" + p.Name + "'");
                var fi = f as System.Reflection.FieldInfo;
                var pi = f as System.Reflection.PropertyInfo;
                var value = p.Value.ToObject(fi != null ? fi.FieldType : pi.PropertyType, UnityJson.FieldSerializer);
                if (fi != null) fi.SetValue(c, value); else pi.SetValue(c, value, null);
            }
        }
        static System.Reflection.MemberInfo Member(Type type, string name)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, flags);
                if (f != null) return f;
                var p = t.GetProperty(name, flags);
                if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }
    }
}
