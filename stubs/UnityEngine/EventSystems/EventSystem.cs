// Stand-in for the engine's UnityEngine.EventSystems.EventSystem and UIBehaviour: the current event system and its selected object; no pointer is simulated.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnValidate() { }
        protected virtual void Reset() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        GameObject m_CurrentSelected;
        bool m_SelectionGuard;

        public static EventSystem current
        {
            get { return s_Systems.Count > 0 ? s_Systems[0] : null; }
            // Unity only moves an event system that is already registered to the front and logs an
            // error for an unknown one; this stub inserts any value, null included, so current
            // then returns it.
            set
            {
                s_Systems.Remove(value);
                s_Systems.Insert(0, value);
            }
        }

        [SerializeField] GameObject m_FirstSelected;
        public GameObject firstSelectedGameObject { get { return m_FirstSelected; } set { m_FirstSelected = value; } }
        public bool sendNavigationEvents { get; set; } = true;
        public int pixelDragThreshold { get; set; } = 10;
        public bool alreadySelecting { get { return m_SelectionGuard; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        protected override void OnEnable() { s_Systems.Add(this); }
        protected override void OnDisable() { s_Systems.Remove(this); }

        protected override void Start()
        {
            if (m_FirstSelected != null && m_CurrentSelected == null) SetSelectedGameObject(m_FirstSelected);
        }

        /// <summary>Deselects the old object and selects the new one, sending them their deselect and select events.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard) { Debug.LogError("Attempting to select " + selected + "while already selecting an object."); return; }
            m_SelectionGuard = true;
            if (selected != m_CurrentSelected)
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            m_SelectionGuard = false;
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        /// <summary>Nothing is drawn, so no UI element lies under the pointer.</summary>
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}
