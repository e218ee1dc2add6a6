// Stand-in for the engine's UnityEngine.JsonUtility: hands on to Newtonsoft.Json, limited to the fields the engine serializes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class EngineFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => IsSerialized(f)));
                }
                return fields;
            }

            static bool IsSerialized(FieldInfo f)
            {
                if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
                return IsSerializableType(f.FieldType);
            }

            static bool IsSerializableType(Type t)
            {
                if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
                if (t.IsGenericType && !t.IsValueType) return false;
                // Any value type in a namespace starting with UnityEngine counts as serializable
                // here, while Unity serializes only its fixed list of built-in engine types.
                return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine"));
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract)
                    c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                return c;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new EngineFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            FloatFormatHandling = FloatFormatHandling.DefaultValue,
            MaxDepth = 10,
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            // Unity's JsonUtility takes only a class or struct object as the top-level value,
            // while Newtonsoft here also writes a bare array, list or primitive.
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonConvert.DeserializeObject(json, type, s_Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
        }
    }
}
