// Stand-in for the engine's UnityEngine.Shader: names, property ids and global values kept; nothing is compiled.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<int, float> s_GlobalFloats = new Dictionary<int, float>();

        // Each name gets the same id every time it is asked for.
        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id))
            {
                id = s_Ids.Count + 1;
                s_Ids.Add(name, id);
            }
            return id;
        }

        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                s_Shaders.Add(name, shader);
            }
            return shader;
        }

        public static void SetGlobalFloat(int nameID, float value) { s_GlobalFloats[nameID] = value; }
        public static void SetGlobalFloat(string name, float value) { SetGlobalFloat(PropertyToID(name), value); }
        public static float GetGlobalFloat(int nameID) { return s_GlobalFloats.TryGetValue(nameID, out float v) ? v : 0f; }
    }
}
