// Stand-in for the engine's asset loading: builds a prefab or a ScriptableObject from its plain JSON file.
// Prefab: {"name", "active", "tag", "layer", "position", "rotation" (euler), "scale", "components": [{"type",
// "enabled", "fields": {...}}], "children": [...]}. ScriptableObject: {"$type", field: value, ...}.
// A field's value may be {"$ref": "child/path:TypeName"} (an object inside the prefab; "" is the root,
// "GameObject" the object itself) or {"$asset": "resources/path"} (another asset; "resources/path:TypeName" is
// a component of that prefab). Another asset type (e.g. a Material) is a JSON of its fields with "$type".
// A child {"$prefab": "resources/path", ...} is a copy of that prefab (a nested prefab), with the child's own values
// (name, active, position, ...) over its own; the "$ref"s inside it name objects inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class AssetReader
    {
        const BindingFlags kMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        public static GameObject ReadPrefab(JObject json, Action<GameObject> created)
        {
            var pending = new List<(object target, JObject fields)>();
            GameObject root = Build(json, null, pending);
            created(root);
            foreach (var (target, fields) in pending) Fill(target, fields, root);
            return root;
        }

        /// <summary>created sees the object before its fields are read, so assets that refer back to it find it.
        /// "$type" may name another asset type than a ScriptableObject (e.g. a Material).</summary>
        public static Object ReadScriptableObject(JObject json, Type requested, Action<Object> created)
        {
            Type type = json["$type"] != null ? FindType((string)json["$type"]) : requested;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type, so => { created(so); Fill(so, json, null); });
            var asset = (Object)Activator.CreateInstance(type, true);
            created(asset);
            Fill(asset, json, null);
            return asset;
        }

        static GameObject Build(JObject json, Transform parent, List<(object, JObject)> pending)
        {
            if (json["$prefab"] != null)
            {
                JObject nested = Resources.ReadPrefabJson((string)json["$prefab"]);
                foreach (JProperty value in json.Properties().Where(p => p.Name != "$prefab")) nested[value.Name] = value.Value;
                var nestedPending = new List<(object, JObject)>();
                GameObject copy = Build(nested, parent, nestedPending);
                foreach (var (target, fields) in nestedPending) Fill(target, fields, copy);
                return copy;
            }
            var go = new GameObject((string)json["name"] ?? "GameObject");
            if (parent == null)
            {
                go.m_Scene.m_Roots.Remove(go);
                go.m_Scene = null;
                go.m_IsAsset = true;
            }
            else go.transform.SetParent(parent, false);
            go.m_ActiveSelf = (bool?)json["active"] ?? true;
            go.tag = (string)json["tag"] ?? "Untagged";
            go.layer = (int?)json["layer"] ?? 0;
            if (json["position"] is JObject p) go.transform.localPosition = (Vector3)Convert(p, typeof(Vector3), null);
            if (json["rotation"] is JObject r) go.transform.localEulerAngles = (Vector3)Convert(r, typeof(Vector3), null);
            if (json["scale"] is JObject s) go.transform.localScale = (Vector3)Convert(s, typeof(Vector3), null);
            foreach (JObject c in json["components"] ?? new JArray())
            {
                Type type = FindType((string)c["type"]);
                Component component = go.GetComponent(type) ?? go.AddComponent(type);
                if (component is Behaviour b && c["enabled"] != null) b.SetEnabledSilently((bool)c["enabled"]);
                if (c["fields"] is JObject fields) pending.Add((component, fields));
            }
            foreach (JObject child in json["children"] ?? new JArray()) Build(child, go.transform, pending);
            return go;
        }

        static Type FindType(string name)
        {
            if (name == null) throw new ArgumentException("An asset names no type.");
            if (s_Types.TryGetValue(name, out Type found)) return found;
            Type[] all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            }).ToArray();
            // A short name means an engine object type (a component, an asset) before any other type of that name.
            found = all.FirstOrDefault(t => t.FullName == name) ?? all.FirstOrDefault(t => t.Name == name && typeof(Object).IsAssignableFrom(t))
                ?? all.FirstOrDefault(t => t.Name == name)
                ?? throw new ArgumentException("An asset names the unknown type " + name);
            return s_Types[name] = found;
        }

        static void Fill(object target, JObject fields, GameObject root)
        {
            foreach (JProperty property in fields.Properties())
            {
                if (property.Name.StartsWith("$")) continue;
                MemberInfo member = FindMember(target.GetType(), property.Name)
                    ?? throw new ArgumentException(target.GetType().Name + " has no field " + property.Name);
                if (member is FieldInfo f) f.SetValue(target, Convert(property.Value, f.FieldType, root));
                else ((PropertyInfo)member).SetValue(target, Convert(property.Value, ((PropertyInfo)member).PropertyType, root));
            }
        }

        static MemberInfo FindMember(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, kMembers);
                if (f != null && !f.IsStatic) return f;
                PropertyInfo p = t.GetProperty(name, kMembers);
                if (p != null && p.CanWrite) return p;
            }
            return null;
        }

        static object Convert(JToken token, Type type, GameObject root)
        {
            if (token == null || token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (token is JObject obj && obj["$ref"] != null) return Resolve((string)obj["$ref"], root);
            if (token is JObject asset && asset["$asset"] != null) return LoadAsset((string)asset["$asset"], type);
            if (token is JArray array)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList items = array.Select(t => Convert(t, element, root)).ToList();
                if (type.IsArray)
                {
                    Array result = Array.CreateInstance(element, items.Count);
                    items.CopyTo(result, 0);
                    return result;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (token is JObject fields && !typeof(Object).IsAssignableFrom(type))
            {
                object value = type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                Fill(value, fields, root);
                return value;
            }
            return token.ToObject(type);
        }

        /// <summary>"path:TypeName" names a component of the prefab at path, whatever the field's type.</summary>
        static object LoadAsset(string reference, Type type)
        {
            string[] parts = reference.Split(':');
            if (parts.Length == 1) return Resources.Load(reference, type);
            return Resources.Load<GameObject>(parts[0])?.GetComponent(FindType(parts[1]));
        }

        static object Resolve(string reference, GameObject root)
        {
            if (root == null) return null;
            string[] parts = reference.Split(':');
            Transform t = parts[0].Length == 0 ? root.transform : root.transform.Find(parts[0]);
            if (t == null) throw new ArgumentException("A prefab refers to the missing child " + parts[0]);
            if (parts.Length == 1 || parts[1] == "GameObject") return t.gameObject;
            Type type = FindType(parts[1]);
            return t.gameObject.GetComponent(type);
        }
    }
}
