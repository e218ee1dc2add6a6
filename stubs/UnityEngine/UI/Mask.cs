// Stand-in for the engine's UnityEngine.UI.Mask, RectMask2D and GraphicRaycaster: settings kept; nothing is clipped or ray-cast.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Hides nothing in this stub, unlike Unity, which limits child graphics to this mask's
    /// graphic.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;
        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
        public virtual bool MaskEnabled() { return IsActive() && graphic != null; }
    }

    public class RectMask2D : UIBehaviour
    {
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
        public bool ignoreReversedGraphics { get; set; } = true;
    }
}
