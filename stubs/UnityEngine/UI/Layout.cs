// Stand-in for the engine's UnityEngine.UI layout: layout groups, LayoutElement, ContentSizeFitter, AspectRatioFitter and LayoutRebuilder; groups stack their children's rectangles.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    public static class LayoutRebuilder
    {
        /// <summary>Lays out the subtree at once, children first, as the engine's rebuild does.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            foreach (Transform child in layoutRoot) if (child is RectTransform rt) ForceRebuildLayoutImmediate(rt);
            // Each controller gets its horizontal and vertical call together; Unity runs the
            // horizontal pass over the whole tree before the vertical pass and sets parents before
            // their children.
            foreach (ILayoutController c in layoutRoot.GetComponents<ILayoutController>().Where(c => c is Behaviour b && b.isActiveAndEnabled))
            {
                c.SetLayoutHorizontal();
                c.SetLayoutVertical();
            }
        }

        /// <summary>
        /// Rebuilds at once; Unity only queues the rect for a rebuild later in the frame.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { ForceRebuildLayoutImmediate(rect); }
    }

    public class LayoutElement : UIBehaviour, ILayoutIgnorer
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1f;
        [SerializeField] float m_MinHeight = -1f;
        [SerializeField] float m_PreferredWidth = -1f;
        [SerializeField] float m_PreferredHeight = -1f;
        [SerializeField] float m_FlexibleWidth = -1f;
        [SerializeField] float m_FlexibleHeight = -1f;

        public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutController
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
        protected RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>The active children that take part in the layout.</summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                foreach (Transform t in transform)
                {
                    if (!(t is RectTransform rt) || !t.gameObject.activeInHierarchy) continue;
                    if (t.GetComponent<ILayoutIgnorer>() is ILayoutIgnorer ig && ig.ignoreLayout) continue;
                    list.Add(rt);
                }
                return list;
            }
        }

        /// <summary>Places a child with its top left corner at (x, y) measured from the group's top left, y downwards.</summary>
        protected void PlaceChild(RectTransform child, float x, float y, float width, float height)
        {
            child.anchorMin = new Vector2(0f, 1f);
            child.anchorMax = new Vector2(0f, 1f);
            child.sizeDelta = new Vector2(width, height);
            child.anchoredPosition = new Vector2(x + width * child.pivot.x, -y - height * (1f - child.pivot.y));
        }

        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }

        /// <summary>Stacks the children one after the other along the axis, each keeping its own size.</summary>
        protected void Stack(bool vertical)
        {
            // childControl, childForceExpand and childAlignment are never read: each child keeps
            // its size and is stacked from the top-left padding, where Unity can resize and align
            // them. With top padding 10, spacing 5 and heights 20 then 30, the tops land at 10 and
            // 35.
            float pos = vertical ? m_Padding.top : m_Padding.left;
            foreach (RectTransform child in rectChildren)
            {
                Rect r = child.rect;
                if (vertical) PlaceChild(child, m_Padding.left, pos, r.width, r.height);
                else PlaceChild(child, pos, m_Padding.top, r.width, r.height);
                pos += (vertical ? r.height : r.width) + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutHorizontal() { Stack(false); }
        public override void SetLayoutVertical() { }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutHorizontal() { }
        public override void SetLayoutVertical() { Stack(true); }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;
        [SerializeField] Constraint m_Constraint;
        [SerializeField] int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }

        public override void SetLayoutHorizontal() { }

        /// <summary>Fills the cells row by row from the top left.</summary>
        public override void SetLayoutVertical()
        {
            List<RectTransform> children = rectChildren;
            float width = rectTransform.rect.width - m_Padding.left - m_Padding.right;
            int columns;
            if (m_Constraint == Constraint.FixedColumnCount) columns = m_ConstraintCount;
            else if (m_Constraint == Constraint.FixedRowCount) columns = Mathf.CeilToInt(children.Count / (float)m_ConstraintCount);
            else columns = Mathf.Max(1, Mathf.FloorToInt((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
            columns = Mathf.Max(1, columns);
            for (int i = 0; i < children.Count; i++)
            {
                int col = i % columns, row = i / columns;
                PlaceChild(children[i], m_Padding.left + col * (m_CellSize.x + m_Spacing.x), m_Padding.top + row * (m_CellSize.y + m_Spacing.y), m_CellSize.x, m_CellSize.y);
            }
        }
    }

    [System.Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }

        public int left { get { return m_Left; } set { m_Left = value; } }
        public int right { get { return m_Right; } set { m_Right = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
        public int horizontal { get { return m_Left + m_Right; } }
        public int vertical { get { return m_Top + m_Bottom; } }
    }

    public class ContentSizeFitter : UIBehaviour, ILayoutController
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        [SerializeField] FitMode m_HorizontalFit;
        [SerializeField] FitMode m_VerticalFit;

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        /// <summary>The size the content asks for: a text's preferred size, or what the children cover.</summary>
        float Preferred(bool vertical)
        {
            // Unity asks the object's layout elements through LayoutUtility; here only a Text on
            // this object or the farthest active child edge counts.
            if (GetComponent<Text>() is Text t) return vertical ? t.preferredHeight : t.preferredWidth;
            float max = 0f;
            foreach (Transform c in transform)
            {
                if (!(c is RectTransform rt) || !c.gameObject.activeInHierarchy) continue;
                Vector2 p = rt.anchoredPosition;
                Rect r = rt.rect;
                max = Mathf.Max(max, vertical ? Mathf.Abs(p.y) + r.height * (1f - rt.pivot.y) : p.x + r.width * (1f - rt.pivot.x));
            }
            return max;
        }

        void Fit(bool vertical)
        {
            FitMode mode = vertical ? m_VerticalFit : m_HorizontalFit;
            if (mode == FitMode.Unconstrained || !(transform is RectTransform rt)) return;
            // MinSize always sets the size to 0 here, where Unity uses the content's minimum size.
            rt.SetSizeWithCurrentAnchors(vertical ? RectTransform.Axis.Vertical : RectTransform.Axis.Horizontal, mode == FitMode.PreferredSize ? Preferred(vertical) : 0f);
        }

        public void SetLayoutHorizontal() { Fit(false); }
        public void SetLayoutVertical() { Fit(true); }
    }

    public class AspectRatioFitter : UIBehaviour, ILayoutController
    {
        public enum AspectMode { None = 0, WidthControlsHeight = 1, HeightControlsWidth = 2, FitInParent = 3, EnvelopeParent = 4 }

        [SerializeField] AspectMode m_AspectMode;
        [SerializeField] float m_AspectRatio = 1f;

        public AspectMode aspectMode { get { return m_AspectMode; } set { m_AspectMode = value; } }
        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; SetLayoutHorizontal(); } }

        public void SetLayoutHorizontal()
        {
            if (!(transform is RectTransform rt) || m_AspectRatio <= 0f) return;
            Rect r = rt.rect;
            // FitInParent and EnvelopeParent change nothing here; Unity sizes the rect to fit
            // inside or cover its parent.
            if (m_AspectMode == AspectMode.WidthControlsHeight) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, r.width / m_AspectRatio);
            else if (m_AspectMode == AspectMode.HeightControlsWidth) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, r.height * m_AspectRatio);
        }

        public void SetLayoutVertical() { }
    }
}
