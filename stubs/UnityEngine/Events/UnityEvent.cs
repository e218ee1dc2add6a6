// Stand-in for the engine's UnityEngine.Events.UnityEvent family: listeners added at run time, removed and invoked in order.
using System;
using System.Collections.Generic;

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

    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3); }
    }
}
