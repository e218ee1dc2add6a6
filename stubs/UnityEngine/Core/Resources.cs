// Stand-in for the engine's UnityEngine.Resources: no asset ships; loads find the plain data files under
// Resources/ beside the game: a prefab (a JSON game object with components and children), a ScriptableObject
// (a JSON of its fields) or a TextAsset (any other file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text { get { return m_Text; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(m_Text); } }
        public override string ToString() { return m_Text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        static string FindFile(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }

        /// <summary>The JSON of the prefab at the path, for a prefab that another one nests.</summary>
        internal static JObject ReadPrefabJson(string path)
        {
            string file = FindFile(path) ?? throw new ArgumentException("A prefab nests the missing prefab " + path);
            return JObject.Parse(File.ReadAllText(file));
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = LoadAsset(path, systemTypeInstance);
            if (asset is GameObject go && !systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
                return typeof(Component).IsAssignableFrom(systemTypeInstance) ? go.GetComponent(systemTypeInstance) : null;
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>Loads the asset at the path once; later loads answer the same object, as the engine does.
        /// A JSON file without "$type" is read as the ScriptableObject type asked for.</summary>
        static Object LoadAsset(string path, Type requested)
        {
            path = path.Replace('\\', '/').TrimEnd('/');
            bool asScriptable = typeof(ScriptableObject).IsAssignableFrom(requested) && !requested.IsAbstract;
            string key = path + (asScriptable ? "|" + requested.FullName : "");
            if (s_Loaded.TryGetValue(key, out Object cached) && cached != null) return cached;
            // An asset that names its type is one object, whatever type it is asked for as.
            if (s_Loaded.TryGetValue(path, out cached) && cached != null && (cached is GameObject || requested.IsInstanceOfType(cached))) return cached;
            string file = FindFile(path);
            if (file == null) return null;
            string text = File.ReadAllText(file);
            Object asset;
            JObject json = null;
            if (Path.GetExtension(file) == ".json")
            {
                try { json = JObject.Parse(text); }
                catch (Newtonsoft.Json.JsonReaderException) { }
            }
            if (json != null && json["$type"] != null) key = path;
            if (json != null && (json["components"] != null || json["children"] != null))
                asset = AssetReader.ReadPrefab(json, go => s_Loaded[key] = go);
            else if (json != null && (json["$type"] != null || asScriptable))
                asset = AssetReader.ReadScriptableObject(json, requested, so => { so.name = Path.GetFileNameWithoutExtension(file); s_Loaded[key] = so; });
            else asset = new TextAsset(text);
            asset.name = Path.GetFileNameWithoutExtension(file);
            s_Loaded[key] = asset;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir))
            {
                Object single = Load(path, systemTypeInstance);
                return single == null ? new Object[0] : new[] { single };
            }
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Path.GetRelativePath(Root, Path.Combine(Path.GetDirectoryName(f), Path.GetFileNameWithoutExtension(f))))
                .Select(p => Load(p, systemTypeInstance))
                .Where(o => o != null).ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        /// <summary>
        /// The asset is loaded synchronously and the request is already complete when returned,
        /// while Unity loads in the background and completes in a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Complete();
            return request;
        }

        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.AllLive().Where(type.IsInstanceOfType).ToArray(); }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.AllLive().OfType<T>().ToArray(); }

        /// <summary>
        /// This does nothing here, so the object stays in s_Loaded and a later Load of the same
        /// path returns the same instance; Unity frees the asset, and a later load reads it again.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>
        /// Nothing is freed, and the operation is complete before it is returned; Unity looks for
        /// unused assets, frees them and completes the operation asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
