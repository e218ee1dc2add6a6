// Stand-in for the engine's UnityEngine.RectTransform: anchors, pivot, size and the rectangle worked out from the parent's.
namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { Vector2 p = anchoredPosition; m_AnchorMin = value; anchoredPosition = p; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { Vector2 p = anchoredPosition; m_AnchorMax = value; anchoredPosition = p; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { Vector2 p = anchoredPosition; m_SizeDelta = value; anchoredPosition = p; } }
        public Vector2 pivot { get { return m_Pivot; } set { Vector2 p = anchoredPosition; m_Pivot = value; anchoredPosition = p; } }

        Rect ParentRect { get { return parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); } }

        /// <summary>The point of the parent's rectangle, in the parent's space, that anchoredPosition is measured from.</summary>
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 a = new Vector2(Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
                return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get { Vector3 lp = localPosition; return new Vector2(lp.x, lp.y) - AnchorReference; }
            set { Vector2 r = AnchorReference; localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 p = anchoredPosition; return new Vector3(p.x, p.y, localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); Vector3 lp = localPosition; localPosition = new Vector3(lp.x, lp.y, value.z); }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 size = new Vector2(pr.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, pr.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, new Vector2(1f - m_Pivot.x, 1f - m_Pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, new Vector2(1f - m_Pivot.x, 1f - m_Pivot.y)); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect pr = ParentRect;
            Vector2 sd = m_SizeDelta;
            if (axis == Axis.Horizontal) sd.x = size - pr.width * (m_AnchorMax.x - m_AnchorMin.x);
            else sd.y = size - pr.height * (m_AnchorMax.y - m_AnchorMin.y);
            sizeDelta = sd;
        }

        /// <summary>Corners in this transform's space: bottom left, top left, top right, bottom right.</summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        /// <summary>
        /// Empty here: rect and anchoredPosition are worked out on every read, so nothing waits to
        /// be recalculated as in Unity.
        /// </summary>
        public void ForceUpdateRectTransforms() { }
    }
}
