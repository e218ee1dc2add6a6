// Stand-in for the engine's UnityEngine.UI.InputField: text with onValueChanged, focus, and onEndEdit when editing ends; no keyboard is read.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] Text m_TextComponent;
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] protected string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        bool m_Focused;

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); text = m_Text; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public bool isFocused { get { return m_Focused; } }

        public string text { get { return m_Text; } set { SetText(value, true); } }

        public void SetTextWithoutNotify(string input) { SetText(input, false); }

        void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            // Only the character limit is applied; contentType filters nothing here, whereas Unity
            // checks each character against it.
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (m_TextComponent != null) m_TextComponent.text = value;
            if (m_Placeholder != null) m_Placeholder.enabled = value.Length == 0;
            if (sendCallback) m_OnValueChanged.Invoke(value);
        }

        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !IsInteractable()) return;
            // Focus is set at once; Unity only requests activation, and isFocused turns true on
            // the field's next update.
            m_Focused = true;
        }

        /// <summary>Ends editing: the field loses focus and onEndEdit receives the text.</summary>
        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
