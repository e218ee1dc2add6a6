// Stand-in for the engine's UnityEngine.UI.Selectable, Navigation, ColorBlock and SpriteState: interactable state, selection and pointer events; no transition is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        [Flags]
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color(1f, 1f, 1f, 1f),
                    highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
                    pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f),
                    selectedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
                    disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5019608f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite selectedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

        [SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] Transition m_Transition = Transition.ColorTint;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] SpriteState m_SpriteState;
        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] bool m_Interactable = true;

        protected bool isPointerInside { get; private set; }
        protected bool isPointerDown { get; private set; }
        protected bool hasSelection { get; private set; }

        public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }
        public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
            }
        }

        /// <summary>Interactable, and not blocked by a CanvasGroup above it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                    if (g.enabled && g.ignoreParentGroups) return true;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // Unlike Unity, which selects on pointer down only when navigation.mode is not None,
            // this stub selects any interactable Selectable. So a Selectable whose mode is
            // Navigation.Mode.None still becomes currentSelectedGameObject here.
            if (IsInteractable()) Select();
            isPointerDown = true;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = false;
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }

        protected override void OnDisable()
        {
            isPointerInside = false;
            isPointerDown = false;
            hasSelection = false;
        }
    }
}
