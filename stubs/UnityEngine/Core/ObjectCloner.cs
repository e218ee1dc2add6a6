// Stand-in for the engine's Instantiate: copies a game object with its children and its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        static readonly object Skip = new object();
        static readonly Assembly s_StubAssembly = typeof(Object).Assembly;
        static readonly HashSet<Type> s_CoreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject)
        };
        const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int kMaxDepth = 10;

        public static Object Clone(Object original, Transform parent, bool worldSpace, Tuple<Vector3, Quaternion> posRot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var asset = (Object)CreateInstance(original.GetType());
                var assetMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = asset };
                CopyFields(original, asset, assetMap);
                asset.name = original.name + "(Clone)";
                return asset;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).SetEnabledSilently(b.enabled);

            root.name = source.name + "(Clone)";
            Transform t = root.transform;
            if (posRot != null)
            {
                t.SetParent(parent, false);
                t.position = posRot.Item1;
                t.rotation = posRot.Item2;
            }
            else if (parent != null)
            {
                t.SetParent(parent, worldSpace);
                if (worldSpace)
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
            }
            else
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            foreach (var pair in map)
                if (pair.Key is GameObject g && g != (object)source) ((GameObject)pair.Value).m_ActiveSelf = g.activeSelf;
            root.SetActive(source.activeSelf);
            return map[original] as Object;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            copy.m_ActiveSelf = false;
            if (source.transform.GetType() != typeof(Transform))
            {
                copy.m_Components.Remove(copy.m_Transform);
                copy.m_Transform = (Transform)Component.Create(source.transform.GetType(), copy);
                copy.m_Components.Insert(0, copy.m_Transform);
                CopyFields(source.transform, copy.m_Transform, map);
            }
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.isStatic = source.isStatic;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.LiveComponents())
            {
                if (c is Transform) continue;
                Component cc = Component.Create(c.GetType(), copy);
                copy.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// The engine's serializer leaves no serialized field null on a new component or ScriptableObject:
        /// arrays and lists are empty, strings "", serializable classes a new instance, also inside serializable structs.
        /// </summary>
        internal static void InitialiseSerializedFields(object target, int depth = 0)
        {
            if (target.GetType().Assembly == s_StubAssembly || depth >= kMaxDepth) return;
            for (Type t = target.GetType(); t != null && !s_CoreTypes.Contains(t) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(kFields))
                {
                    if (!IsSerialized(f)) continue;
                    Type type = f.FieldType;
                    object current = f.GetValue(target);
                    if (current != null)
                    {
                        // A serializable struct's own fields are filled in place too.
                        if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.IsDefined(typeof(SerializableAttribute), false))
                        {
                            InitialiseSerializedFields(current, depth + 1);
                            f.SetValue(target, current);
                        }
                        continue;
                    }
                    object value = null;
                    if (type == typeof(string)) value = "";
                    else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(type);
                    else if (type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                        && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericTypeDefinition)
                    {
                        value = CreateInstance(type);
                        InitialiseSerializedFields(value, depth + 1);
                    }
                    if (value != null) f.SetValue(target, value);
                }
            }
        }

        static object CreateInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsNotSerialized || f.IsLiteral) return false;
            if (f.DeclaringType.Assembly == s_StubAssembly) return !f.IsInitOnly;
            if (f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true)) return true;
            return f.IsPublic && !f.IsInitOnly;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, int depth = 0)
        {
            for (Type t = source.GetType(); t != null && !s_CoreTypes.Contains(t) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(kFields))
                {
                    if (!IsSerialized(f)) continue;
                    object current = f.GetValue(source);
                    object existing = f.GetValue(target);
                    if (existing != null && f.FieldType.IsValueType && !f.FieldType.IsPrimitive && !f.FieldType.IsEnum
                        && f.FieldType.Assembly != s_StubAssembly && f.FieldType.Assembly != typeof(object).Assembly && depth < kMaxDepth)
                    {
                        // The engine reads a serialized struct into the field in place: what the constructor set stays.
                        CopyFields(current, existing, map, depth + 1);
                        f.SetValue(target, existing);
                        continue;
                    }
                    // As the engine does, a serializable class instance that the target's constructor already made
                    // is filled in place, so what the constructor set up beside its serialized fields stays.
                    if (target.GetType().IsValueType) existing = null;
                    if (existing != null && current != null && existing != current && existing.GetType() == current.GetType()
                        && !(current is Object) && !(current is IList) && !(current is string) && !existing.GetType().IsValueType && existing.GetType().IsDefined(typeof(SerializableAttribute), false))
                    {
                        if (depth < kMaxDepth) CopyFields(current, existing, map, depth + 1);
                        continue;
                    }
                    // A null serialized field in the source stays null on the clone here, while
                    // Unity's serializer, outside SerializeReference fields, gives the clone an
                    // empty string, array or list, or a new serializable class instance.
                    object value = CloneValue(current, map, depth);
                    if (value != Skip) f.SetValue(target, value);
                }
            }
        }

        static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object uo) return map.TryGetValue(uo, out object mapped) ? mapped : uo;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal) return value;
            if (depth >= kMaxDepth) return Skip;
            if (value is Array array)
            {
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object v = CloneValue(array.GetValue(i), map, depth + 1);
                    if (v != Skip) copy.SetValue(v, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object v = CloneValue(item, map, depth + 1);
                    copy.Add(v == Skip ? null : v);
                }
                return copy;
            }
            if (type.IsValueType)
            {
                if (type.Assembly == s_StubAssembly || type.Assembly == typeof(object).Assembly) return value;
                object boxed = CreateInstance(type);
                CopyFields(value, boxed, map, depth + 1);
                return boxed;
            }
            // Each reference gets its own copy here, so two SerializeReference fields that share
            // one object point at two separate objects on the clone, while Unity keeps them
            // shared.
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
            {
                object copy = CreateInstance(type);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return Skip;
        }
    }
}
