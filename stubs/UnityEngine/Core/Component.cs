// Stand-in for the engine's UnityEngine.Component and UnityEngine.Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        [ThreadStatic] static GameObject s_Owner;
        internal GameObject m_GameObject;

        public Component()
        {
            m_GameObject = s_Owner;
            s_Owner = null;
        }

        internal static Component Create(Type type, GameObject owner)
        {
            s_Owner = owner;
            try
            {
                var component = (Component)Activator.CreateInstance(type, true);
                ObjectCloner.InitialiseSerializedFields(component);
                return component;
            }
            finally { s_Owner = null; }
        }

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }

        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return m_GameObject.TryGetComponent(out component); }
        public bool TryGetComponent(Type type, out Component component) { return m_GameObject.TryGetComponent(type, out component); }
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
        public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public T GetComponentInParent<T>(bool includeInactive) { return m_GameObject.GetComponentInParent<T>(includeInactive); }
        public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInParent(includeInactive, results); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.BroadcastMessage(methodName, parameter, options); }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            // Destroying a Transform here takes its whole GameObject with it. Unity instead
            // refuses to destroy a Transform component and logs an error.
            if (this is Transform && !m_GameObject.m_BeingDestroyed) { m_GameObject.DestroyNow(); return; }
            if (this is MonoBehaviour mb) mb.OnBeingDestroyed();
            m_GameObject.m_Components.Remove(this);
            base.DestroyNow();
        }
    }

    public partial class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) mb.OnEnabledChanged(value);
            }
        }

        internal void SetEnabledSilently(bool value) { m_Enabled = value; }

        public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy; } }
    }
}
