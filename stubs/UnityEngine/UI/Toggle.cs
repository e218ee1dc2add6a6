// Stand-in for the engine's UnityEngine.UI.Toggle and ToggleGroup: isOn, its onValueChanged event and the group's one-on rule.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

        public Graphic graphic;
        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group?.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && IsActive()) m_Group.RegisterToggle(this);
                if (m_Group != null && m_IsOn && IsActive()) m_Group.NotifyToggleOn(this);
            }
        }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            // Unity cross-fades this alpha over 0.1 s unless toggleTransition is None; this stub
            // always sets it at once.
            if (graphic != null) graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
            if (sendCallback) m_OnValueChanged.Invoke(m_IsOn);
        }

        protected override void OnEnable()
        {
            if (m_Group != null)
            {
                m_Group.RegisterToggle(this);
                if (m_IsOn) m_Group.NotifyToggleOn(this);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            m_Group?.UnregisterToggle(this);
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        [NonSerialized] readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

        /// <summary>Turns the other toggles of the group off.</summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // Unity first throws an ArgumentException when the toggle is not registered in the
            // group. This stub skips that check and just turns every other registered toggle off.
            foreach (Toggle t in m_Toggles.ToList())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }
        public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.Where(t => t.isOn); }

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool old = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (Toggle t in m_Toggles.ToList())
            {
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
            m_AllowSwitchOff = old;
        }
    }
}
