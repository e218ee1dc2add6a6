// Stand-in for the engine's UnityEngine.Canvas, CanvasGroup and CanvasRenderer: they keep the values the game sets; nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed partial class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public bool pixelPerfect { get; set; }
        public float planeDistance { get; set; } = 100f;
        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c) root = c;
                return root;
            }
        }

        /// <summary>
        /// The body is empty, so no canvas or layout is brought up to date; Unity rebuilds all
        /// canvases at once.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed partial class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed partial class CanvasRenderer : Component
    {
        Color m_Color = Color.white;

        public bool cull { get; set; }
        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }
        public void SetAlpha(float alpha) { m_Color.a = alpha; }
        public float GetAlpha() { return m_Color.a; }
        public void Clear() { }
    }
}
