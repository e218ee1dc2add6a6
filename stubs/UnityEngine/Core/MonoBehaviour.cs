// Stand-in for the engine's UnityEngine.MonoBehaviour: its messages called by name, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_OnEnableCalled;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; } = true;
        public bool runInEditMode { get; set; }

        public static void print(object message) { Debug.Log(message); }

        internal void OnHierarchyActivated()
        {
            if (m_Destroyed) return;
            if (!m_Awoken)
            {
                m_Awoken = true;
                EngineLoop.Register(this);
                MessageDispatch.Call(this, "Awake", null);
                if (m_Destroyed || !gameObject.activeInHierarchy) return;
            }
            if (enabled && !m_OnEnableCalled)
            {
                m_OnEnableCalled = true;
                MessageDispatch.Call(this, "OnEnable", null);
            }
        }

        internal void OnHierarchyDeactivated()
        {
            if (m_OnEnableCalled)
            {
                m_OnEnableCalled = false;
                MessageDispatch.Call(this, "OnDisable", null);
            }
            StopAllCoroutines();
        }

        internal void OnEnabledChanged(bool value)
        {
            if (m_Destroyed || !gameObject.activeInHierarchy) return;
            if (value) OnHierarchyActivated();
            else if (m_OnEnableCalled)
            {
                m_OnEnableCalled = false;
                MessageDispatch.Call(this, "OnDisable", null);
            }
        }

        internal void OnBeingDestroyed()
        {
            if (m_OnEnableCalled)
            {
                m_OnEnableCalled = false;
                MessageDispatch.Call(this, "OnDisable", null);
            }
            StopAllCoroutines();
            CancelInvoke();
            if (m_Awoken) MessageDispatch.Call(this, "OnDestroy", null);
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            m_Coroutines.Add(co);
            EngineLoop.AddCoroutine(co);
            co.Advance();
            return co;
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = MessageDispatch.Find(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            Coroutine co = StartCoroutine(routine);
            if (co != null) co.m_MethodName = methodName;
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.Stop();
            m_Coroutines.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in m_Coroutines.Where(c => c.m_Root == routine).ToList()) StopCoroutine(co);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in m_Coroutines.Where(c => c.m_MethodName == methodName).ToList()) StopCoroutine(co);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in m_Coroutines.ToList()) co.Stop();
            m_Coroutines.Clear();
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { EngineLoop.CancelInvokes(this, null); }

        public void CancelInvoke(string methodName) { EngineLoop.CancelInvokes(this, methodName); }

        public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }

        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
    }

    /// <summary>Finds and calls the engine's messages (Awake, Update, ...) by name through reflection.</summary>
    internal static class MessageDispatch
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        const BindingFlags kFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static MethodInfo Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(kFlags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
                if (found != null) break;
            }
            s_Cache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the message if the behaviour has it; logs what it throws, as the engine does. True when found.</summary>
        public static bool Call(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return false;
            object result = Invoke(target, m, value);
            // Any message that returns an IEnumerator is started as a coroutine here, while Unity
            // does this only for some messages, such as Start, and not for Awake or Update.
            if (result is IEnumerator routine && target.gameObject.activeInHierarchy) target.StartCoroutine(routine);
            return true;
        }

        public static object Invoke(MonoBehaviour target, MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            try
            {
                return m.Invoke(target, ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }
    }
}
