// Stand-in for the engine's UnityEngine.UI.Slider and Scrollbar: values clamped and stepped as the engine does, onValueChanged raised on change.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's Slider, this stub takes no drag, move or pointer-position input and never
    /// moves fillRect or handleRect. The value changes only through its setters.
    /// </summary>
    public class Slider : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_FillRect;
        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] Direction m_Direction;
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; } }
        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value); } }

        public float normalizedValue
        {
            // Equal bounds are tested with ==, where Unity uses Mathf.Approximately, so nearly
            // equal bounds divide by a tiny range here instead of giving 0.
            get { return m_MinValue == m_MaxValue ? 0f : Mathf.Clamp01((value - m_MinValue) / (m_MaxValue - m_MinValue)); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            return m_WholeNumbers ? Mathf.Round(v) : v;
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = ClampValue(input);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }

    /// <summary>
    /// Unity's Scrollbar sets its value from dragging and moves its handle; this stub does neither.
    /// </summary>
    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] Direction m_Direction;
        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] int m_NumberOfSteps;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public int numberOfSteps { get { return m_NumberOfSteps; } set { m_NumberOfSteps = value; Set(m_Value); } }
        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float value
        {
            get
            {
                float v = m_Value;
                if (m_NumberOfSteps > 1) v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                return v;
            }
            set { Set(value); }
        }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool sendCallback = true)
        {
            float old = m_Value;
            m_Value = Mathf.Clamp01(input);
            if (old == m_Value) return;
            if (sendCallback) m_OnValueChanged.Invoke(value);
        }
    }
}
