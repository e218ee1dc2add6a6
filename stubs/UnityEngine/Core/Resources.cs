// Stand-in for the engine's UnityEngine.Resources: no asset ships, so loads find nothing
// but the plain data files under Resources/ beside the game (a TextAsset, or a ScriptableObject filled from JSON).
using System;
using System.IO;
using System.Linq;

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
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        static string FindFile(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = FindFile(path);
            if (file == null) return null;
            string text = File.ReadAllText(file);
            Object result;
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(systemTypeInstance);
                JsonUtility.FromJsonOverwrite(text, so);
                result = so;
            }
            else if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) result = new TextAsset(text);
            else return null;
            result.name = Path.GetFileNameWithoutExtension(file);
            return result;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir)
                .Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), systemTypeInstance))
                .Where(o => o != null).ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Complete();
            return request;
        }

        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.AllLive().Where(type.IsInstanceOfType).ToArray(); }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.AllLive().OfType<T>().ToArray(); }

        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
