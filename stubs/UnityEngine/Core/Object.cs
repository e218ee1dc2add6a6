// Stand-in for the engine's UnityEngine.Object: identity, lifetime (equal to null once destroyed), copies and searches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public partial class Object
    {
        static int s_NextInstanceID = 1;
        internal static readonly List<Object> s_Live = new List<Object>();

        readonly int m_InstanceID;
        internal bool m_Destroyed;
        internal bool m_DestroyPending;
        string m_Name = "";

        public Object()
        {
            m_InstanceID = s_NextInstanceID++;
            s_Live.Add(this);
        }

        public string name
        {
            get { return this is Component c && !ReferenceEquals(c.m_GameObject, null) ? c.m_GameObject.m_Name : m_Name; }
            set
            {
                if (this is Component c && !ReferenceEquals(c.m_GameObject, null)) c.m_GameObject.m_Name = value ?? "";
                else m_Name = value ?? "";
            }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_InstanceID; }

        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, other as Object);
        }

        public override string ToString() { return this == null ? "null" : name + " (" + GetType().FullName + ")"; }

        static bool IsNativeNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        static bool CompareBaseObjects(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null), yNull = ReferenceEquals(y, null);
            if (xNull && yNull) return true;
            if (yNull) return IsNativeNull(x);
            if (xNull) return IsNativeNull(y);
            return ReferenceEquals(x, y);
        }

        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
        public static implicit operator bool(Object exists) { return !CompareBaseObjects(exists, null); }

        // ---- destruction ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t > 0f) { EngineLoop.DestroyLater(obj, Time.time + t); return; }
            obj.m_DestroyPending = true;
            EngineLoop.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj == null) return;
            // The allowDestroyingAssets argument is ignored here, so an asset is destroyed like
            // any other object, while Unity refuses to destroy an asset unless that argument is
            // true.
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
            s_Live.Remove(this);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The hierarchy's root is moved here even when the target is a child, while Unity
            // applies DontDestroyOnLoad only to root objects and logs a warning for any other.
            if (go != null) go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyOnLoadScene);
        }

        // ---- searches ----

        static bool IsFindable(Object o, bool includeInactive)
        {
            if (o.m_Destroyed || o.m_DestroyPending) return false;
            if (o is Component c) return includeInactive || c.gameObject.activeInHierarchy;
            if (o is GameObject g) return includeInactive || g.activeInHierarchy;
            return true;
        }

        public static Object[] FindObjectsOfType(Type type) { return FindObjectsOfType(type, false); }

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            return s_Live.Where(o => type.IsInstanceOfType(o) && IsFindable(o, includeInactive)).ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return s_Live.OfType<T>().Where(o => IsFindable(o, includeInactive)).ToArray();
        }

        public static Object FindObjectOfType(Type type) { return FindObjectOfType(type, false); }

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            return s_Live.FirstOrDefault(o => type.IsInstanceOfType(o) && IsFindable(o, includeInactive));
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType<T>(false); }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            return s_Live.OfType<T>().FirstOrDefault(o => IsFindable(o, includeInactive));
        }

        internal static IEnumerable<Object> AllLive() { return s_Live.Where(o => !o.m_Destroyed); }

        // ---- copies ----

        public static Object Instantiate(Object original) { return ObjectCloner.Clone(original, null, false, null); }

        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return ObjectCloner.Clone(original, parent, instantiateInWorldSpace, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return ObjectCloner.Clone(original, null, true, Tuple.Create(position, rotation));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return ObjectCloner.Clone(original, parent, true, Tuple.Create(position, rotation));
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
    }
}
