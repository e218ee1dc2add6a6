// Stand-in for the engine's UnityEngine.UI.Graphic, MaskableGraphic, Image, RawImage and Text: colours, sprites and text kept as values; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [SerializeField] Material m_Material;

        public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material material { get { return m_Material; } set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        /// <summary>
        /// Empty here, so SetAllDirty and every setter that marks the graphic dirty schedule
        /// nothing; in Unity these register the graphic with the canvas update registry for a
        /// rebuild.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        /// <summary>Builds the mesh the engine would draw; here only callers that fill a VertexHelper need it.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color, Vector2.zero);
            vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>The engine fades the renderer's colour over time; here the fade completes at once.</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            Color c = canvasRenderer.GetColor();
            canvasRenderer.SetColor(useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, c.a));
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] bool m_Maskable = true;
        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_PreserveAspect;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
        /// <summary>
        /// Gives only an assigned override and null otherwise; Unity's getter falls back to sprite
        /// when no override is set.
        /// </summary>
        public Sprite overrideSprite { get; set; }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }

        public void SetNativeSize()
        {
            Sprite s = overrideSprite ?? m_Sprite;
            if (s != null && rectTransform != null)
            {
                rectTransform.anchorMax = rectTransform.anchorMin;
                // The sprite's pixel size is used as is; Unity divides it by the image's pixels
                // per unit.
                rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
        public Texture texture { get { return m_Texture; } set { if (m_Texture == value) return; m_Texture = value; SetVerticesDirty(); SetMaterialDirty(); } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
    }

    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle;
        [SerializeField] TextAnchor m_Alignment;
        [SerializeField] bool m_RichText = true;
        [SerializeField] bool m_BestFit;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow;
        [SerializeField] VerticalWrapMode m_VerticalOverflow;

        public virtual string text
        {
            get { return m_Text; }
            set { value = value ?? ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); SetLayoutDirty(); }
        }

        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; } }
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { m_VerticalOverflow = value; } }

        /// <summary>No glyphs are measured: a rough width of half the font size for each character.</summary>
        public virtual float preferredWidth { get { return m_Text.Length * m_FontSize * 0.5f; } }
        /// <summary>
        /// Counts newline-separated lines with no wrapping to the rect's width, where Unity
        /// measures with the font; for example "a\nb" at size 14 and spacing 1 gives 28.
        /// </summary>
        public virtual float preferredHeight { get { return (m_Text.Split('\n').Length) * m_FontSize * m_LineSpacing; } }
    }
}
