// Stand-in for the engine's UnityEngine.UI.CanvasScaler: works out the canvas scale from the screen size and sizes the canvas rectangle to match.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] ScaleMode m_UiScaleMode;
        [SerializeField] float m_ScaleFactor = 1f;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] ScreenMatchMode m_ScreenMatchMode;
        [SerializeField] float m_MatchWidthOrHeight;
        [SerializeField] float m_ReferencePixelsPerUnit = 100f;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; Handle(); } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); Handle(); } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; Handle(); } }
        public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; Handle(); } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; Handle(); } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }

        protected override void OnEnable() { Handle(); }
        protected virtual void Update() { Handle(); }

        float ScreenScale()
        {
            // ConstantPhysicalSize also falls through to the fixed factor in this stub, whereas
            // Unity works that mode out from the screen's DPI.
            if (m_UiScaleMode != ScaleMode.ScaleWithScreenSize) return m_ScaleFactor;
            float w = Screen.width / m_ReferenceResolution.x, h = Screen.height / m_ReferenceResolution.y;
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.Expand: return Mathf.Min(w, h);
                case ScreenMatchMode.Shrink: return Mathf.Max(w, h);
                default:
                    float log = Mathf.Lerp((float)System.Math.Log(w, 2), (float)System.Math.Log(h, 2), m_MatchWidthOrHeight);
                    return Mathf.Pow(2f, log);
            }
        }

        /// <summary>A root screen-space canvas covers the screen: its rectangle is the screen size divided by the scale.</summary>
        protected virtual void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace) return;
            float scale = ScreenScale();
            canvas.scaleFactor = scale;
            if (transform is RectTransform rt)
            {
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.zero;
                rt.pivot = new Vector2(0.5f, 0.5f);
                rt.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
                rt.anchoredPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            }
        }
    }
}
