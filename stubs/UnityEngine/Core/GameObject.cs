// Stand-in for the engine's UnityEngine.GameObject: components, hierarchy activation, tags, layers and scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;
        internal bool m_BeingDestroyed;
        /// <summary>A prefab loaded from Resources: outside every scene, never active; Instantiate makes live copies.</summary>
        internal bool m_IsAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            m_Transform = (Transform)Component.Create(transformType, this);
            m_Components.Add(m_Transform);
            m_Scene = SceneManager.ActiveSceneData;
            m_Scene.m_Roots.Add(this);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is accepted as a tag, and CompareTag is a plain string comparison. Unity
        /// rejects a tag that is not defined in the Tag Manager and throws when one is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, while Unity only accepts layers 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public Scene scene { get { return m_Scene?.Handle ?? default; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                Transform p = m_Transform.parent;
                return m_ActiveSelf && (p == null ? !m_IsAsset : p.gameObject.activeInHierarchy);
            }
        }

        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive) PropagateActivation(isActive);
        }

        internal void PropagateActivation(bool nowActive)
        {
            foreach (GameObject go in SelfAndDescendants().ToList())
            {
                if (nowActive && !go.activeInHierarchy) continue;
                if (!nowActive && !go.m_ActiveSelf && go != this) continue;
                foreach (Component c in go.m_Components.ToList())
                {
                    if (c is MonoBehaviour mb)
                    {
                        if (nowActive) mb.OnHierarchyActivated();
                        else mb.OnHierarchyDeactivated();
                    }
                    else if (c is Animator animator && !nowActive) animator.OnHierarchyDeactivated();
                    else if (c is Collider collider && !nowActive) PhysicsTriggers.Forget(collider);
                }
            }
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in m_Transform.m_Children.ToList())
                foreach (GameObject g in child.gameObject.SelfAndDescendants())
                    yield return g;
        }

        internal void MoveToScene(SceneData scene)
        {
            if (m_Scene == scene) return;
            m_Scene?.m_Roots.Remove(this);
            m_Scene = scene;
            if (m_Transform.parent == null) scene.m_Roots.Add(this);
            foreach (Transform child in m_Transform.m_Children) child.gameObject.SetSceneRecursive(scene);
        }

        internal void SetSceneRecursive(SceneData scene)
        {
            m_Scene = scene;
            foreach (Transform child in m_Transform.m_Children) child.gameObject.SetSceneRecursive(scene);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (!componentType.IsInstanceOfType(m_Transform)) ReplaceTransform(componentType);
                return m_Transform;
            }
            // DisallowMultipleComponent is not checked in this stub, so a second copy is always
            // added. Unity refuses such a component, logs an error and returns null.
            Component c = Component.Create(componentType, this);
            m_Components.Add(c);
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.OnHierarchyActivated();
            return c;
        }

        /// <summary>Swaps the plain Transform for a kind of it (a RectTransform), keeping hierarchy and local values.</summary>
        void ReplaceTransform(Type transformType)
        {
            Transform old = m_Transform;
            var t = (Transform)Component.Create(transformType, this);
            t.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
            t.m_Children.AddRange(old.m_Children);
            foreach (Transform child in old.m_Children) child.m_Parent = t;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            m_Components[m_Components.IndexOf(old)] = t;
            m_Transform = t;
            old.m_Destroyed = true;
            s_Live.Remove(old);
        }

        internal IEnumerable<Component> LiveComponents() { return m_Components.Where(c => !c.m_Destroyed); }

        public Component GetComponent(Type type) { return LiveComponents().FirstOrDefault(type.IsInstanceOfType); }

        public T GetComponent<T>() { return LiveComponents().OfType<T>().FirstOrDefault(); }

        public Component GetComponent(string type) { return LiveComponents().FirstOrDefault(c => c.GetType().Name == type); }

        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }

        public Component[] GetComponents(Type type) { return LiveComponents().Where(type.IsInstanceOfType).ToArray(); }

        public T[] GetComponents<T>() { return LiveComponents().OfType<T>().ToArray(); }

        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(LiveComponents().OfType<T>()); }

        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in m_Transform.m_Children.ToList())
                foreach (GameObject g in child.gameObject.Descendants(includeInactive))
                    yield return g;
        }

        internal IEnumerable<GameObject> Ancestors()
        {
            for (Transform t = m_Transform; t != null; t = t.parent) yield return t.gameObject;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return Descendants(includeInactive).SelectMany(g => g.LiveComponents()).OfType<T>().FirstOrDefault();
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return Descendants(includeInactive).SelectMany(g => g.LiveComponents()).FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Descendants(includeInactive).SelectMany(g => g.LiveComponents()).OfType<T>().ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Descendants(includeInactive).SelectMany(g => g.LiveComponents()).Where(type.IsInstanceOfType).ToArray();
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return Ancestors().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.LiveComponents()).OfType<T>().FirstOrDefault();
        }

        public Component GetComponentInParent(Type type)
        {
            return Ancestors().Where(g => g.activeInHierarchy).SelectMany(g => g.LiveComponents()).FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return Ancestors().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.LiveComponents()).OfType<T>().ToArray();
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInParent<T>(includeInactive));
        }

        // ---- messages ----

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in LiveComponents().ToList())
                if (c is MonoBehaviour mb) received |= MessageDispatch.Call(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// The options argument is ignored and no receiver error is ever logged, unlike Unity,
        /// which reports a message that nobody receives under RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (GameObject g in Ancestors().ToList()) g.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// As in SendMessageUpwards, the options argument goes unused and no missing-receiver error
        /// appears here, unlike Unity.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (GameObject g in Descendants(false).ToList()) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        // ---- searches ----

        static IEnumerable<GameObject> AllActive()
        {
            return AllLive().OfType<GameObject>().Where(g => !g.m_DestroyPending && g.activeInHierarchy);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split('/');
                foreach (GameObject root in AllActive().Where(g => g.transform.parent == null && g.name == parts[0]))
                {
                    Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return AllActive().FirstOrDefault(g => g.name == name);
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// For a tag that is not defined, Unity throws. This stub and FindGameObjectsWithTag just
        /// find no match and return null or an empty array.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return AllActive().FirstOrDefault(g => g.tag == tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag) { return AllActive().Where(g => g.tag == tag).ToArray(); }

        /// <summary>
        /// Only an empty object with a Transform and the primitive's name is made here. Unity's
        /// primitive also gets a MeshFilter, a MeshRenderer and a collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }

        internal override void DestroyNow()
        {
            if (m_Destroyed || m_BeingDestroyed) return;
            m_BeingDestroyed = true;
            if (activeInHierarchy) PropagateActivation(false);
            foreach (Transform child in m_Transform.m_Children.ToList()) child.gameObject.DestroyNow();
            foreach (Component c in m_Components.ToList()) c.DestroyNow();
            if (m_Transform.parent != null) m_Transform.parent.m_Children.Remove(m_Transform);
            m_Scene?.m_Roots.Remove(this);
            base.DestroyNow();
        }
    }
}
