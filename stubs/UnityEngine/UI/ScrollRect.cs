// Stand-in for the engine's UnityEngine.UI.ScrollRect: normalized positions kept and passed to its scrollbars; no content is moved by dragging.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [SerializeField] float m_HorizontalNormalizedPosition;
        [SerializeField] float m_VerticalNormalizedPosition = 1f;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar; } set { m_HorizontalScrollbar = value; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get; set; }

        public float horizontalNormalizedPosition
        {
            get { return m_HorizontalNormalizedPosition; }
            set { SetNormalizedPosition(value, m_VerticalNormalizedPosition); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { SetNormalizedPosition(m_HorizontalNormalizedPosition, value); }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(m_HorizontalNormalizedPosition, m_VerticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, value.y); }
        }

        /// <summary>
        /// Only the stored values change and content is not moved; Unity's setter repositions
        /// content to match and derives the getters from where content sits.
        /// </summary>
        void SetNormalizedPosition(float x, float y)
        {
            if (m_MovementType == MovementType.Clamped) { x = Mathf.Clamp01(x); y = Mathf.Clamp01(y); }
            if (x == m_HorizontalNormalizedPosition && y == m_VerticalNormalizedPosition) return;
            m_HorizontalNormalizedPosition = x;
            m_VerticalNormalizedPosition = y;
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.SetValueWithoutNotify(x);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(y);
            // Fires at once on each change; Unity raises onValueChanged from its LateUpdate once
            // content has moved.
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public void StopMovement() { velocity = Vector2.zero; }
    }
}
