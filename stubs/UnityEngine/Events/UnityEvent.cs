// Stand-in for the engine's UnityEngine.Events.UnityEvent family: the serialized (persistent) calls a scene or prefab
// joins to it, then the listeners added at run time, invoked in order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        // Run-time listeners are not serialized: a copied object starts without them, as in the engine.
        [NonSerialized] List<Delegate> m_Listeners;

        List<Delegate> Listeners { get { return m_Listeners ?? (m_Listeners = new List<Delegate>()); } }

        protected void Add(Delegate listener) { Listeners.Add(listener); }
        protected void Remove(Delegate listener) { m_Listeners?.RemoveAll(d => d.Equals(listener)); }

        /// <summary>A copy of the listeners, so that a listener may add or remove listeners while the event runs.</summary>
        protected Delegate[] Snapshot() { return m_Listeners == null ? Array.Empty<Delegate>() : m_Listeners.ToArray(); }

        public void RemoveAllListeners() { m_Listeners?.Clear(); }

        /// <summary>The calls joined in the scene or prefab: a target object's public method, with no arguments, the event's,
        /// or the one given with the call (m_Mode 2: m_Arguments.m_ObjectArgument, 5: m_Arguments.m_StringArgument).</summary>
        [Serializable]
        public class PersistentCall
        {
            public Object m_Target;
            public string m_MethodName;
            public int m_Mode;
            public ArgumentCache m_Arguments;
        }

        [Serializable]
        public class ArgumentCache
        {
            public Object m_ObjectArgument;
            public string m_StringArgument;
        }

        const int kObjectMode = 2, kStringMode = 5;

        // Serialized: a copy calls the copy's own targets; RemoveAllListeners leaves them, as in the engine.
        List<PersistentCall> m_PersistentCalls;

        protected void InvokePersistent(params object[] args)
        {
            if (m_PersistentCalls == null) return;
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target == null) continue;
                if (call.m_Mode == kObjectMode || call.m_Mode == kStringMode)
                {
                    object argument = call.m_Mode == kObjectMode ? call.m_Arguments.m_ObjectArgument : call.m_Arguments.m_StringArgument;
                    call.m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                        .First(m => m.Name == call.m_MethodName && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(argument))
                        .Invoke(call.m_Target, new[] { argument });
                    continue;
                }
                MethodInfo method = call.m_Target.GetType().GetMethod(call.m_MethodName, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                if (method != null) method.Invoke(call.m_Target, null);
                else call.m_Target.GetType().GetMethod(call.m_MethodName, BindingFlags.Instance | BindingFlags.Public).Invoke(call.m_Target, args);
            }
        }

    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { InvokePersistent(); foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokePersistent(arg0, arg1, arg2); foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { InvokePersistent(arg0, arg1, arg2, arg3); foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3); }
    }
}
