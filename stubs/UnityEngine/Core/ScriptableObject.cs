// Stand-in for the engine's UnityEngine.ScriptableObject: created in code, with Awake and OnEnable called.
using System;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return CreateInstance(type, null); }

        /// <summary>Creates it, lets the loader fill its serialized fields, then calls Awake and OnEnable.</summary>
        internal static ScriptableObject CreateInstance(Type type, Action<ScriptableObject> deserialize)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            ObjectCloner.InitialiseSerializedFields(so);
            deserialize?.Invoke(so);
            so.CallMessage("Awake");
            so.CallMessage("OnEnable");
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(className);
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            }
            return null;
        }

        void CallMessage(string message)
        {
            for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                var m = t.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try { m.Invoke(this, null); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, this); }
                return;
            }
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            CallMessage("OnDisable");
            CallMessage("OnDestroy");
            base.DestroyNow();
        }
    }
}
