/*
 * Keeps the object this component sits on placed and scaled so that a canvas lines up with the
 * left or right edge of a camera's view. Update calls SetPosition every frame, but SetPosition
 * only recomputes when the screen resolution differs from the one it last stored; the
 * ForcePosition context menu entry skips that check. SetPosition casts rays through the bottom and
 * top viewport corners of the chosen edge, scales the object so the canvas height spans the gap
 * between the two hit points, and moves it beside their midpoint. In the editor,
 * OnDrawGizmosSelected draws the same two rays and a sphere at their midpoint, then runs
 * SetPosition as well.
 */
using UnityEngine;

public class ZS_3DCanvasPlacementHelper : ZS_MonoBehaviour
{
    private enum EPosition
    {
        Left,
        Right
    }

    [SerializeField]
    private EPosition position;

    [SerializeField]
    private Camera c;

    [SerializeField]
    private Canvas canvas;

    /// <summary>
    /// Last resolution SetPosition used. Both start at 0, so the first call recomputes unless the
    /// screen reports 0 by 0.
    /// </summary>
    private int resolutionWidth;
    private int resolutionHeight;

    protected void Update()
    {
        SetPosition(false);
    }

    protected void OnDrawGizmosSelected()
    {
        if (c == null || canvas == null)
            return;

        ZS_Vector3 topPoint = ZS_Vector3.zero;
        ZS_Vector3 bottomPoint = ZS_Vector3.zero;

        switch (position)
        {
            case EPosition.Left:
                topPoint = new ZS_Vector3(0f, 1f, 0f);
                bottomPoint = new ZS_Vector3(0f, 0f, 0f);
                break;
            case EPosition.Right:
                topPoint = new ZS_Vector3(1f, 1f, 0f);
                bottomPoint = new ZS_Vector3(1f, 0f, 0f);
                break;
            default:
                throw new System.NotImplementedException();
        }

        Ray ray = c.ViewportPointToRay(bottomPoint);
        // The point is taken half the near-to-far clip span along the ray, measured from the ray's
        // origin. SetPosition uses the same distance, so the gizmo shows where the canvas edge
        // will go.
        ZS_Vector3 worldBottom = ray.GetPoint((c.farClipPlane - c.nearClipPlane) * 0.5f);

        Gizmos.DrawLine(ray.GetPoint(0), worldBottom);

        Ray ray2 = c.ViewportPointToRay(topPoint);
        ZS_Vector3 worldTop = ray2.GetPoint((c.farClipPlane - c.nearClipPlane) * 0.5f);

        Gizmos.DrawLine(ray2.GetPoint(0), worldTop);

        ZS_Vector3 mid = (worldBottom + worldTop) * 0.5f;
        Gizmos.DrawWireSphere(mid, 1f);

        // The placement also runs while the object is selected in the editor, not only from
        // Update.
        SetPosition(false);
    }

    private void SetPosition(bool force)
    {
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        // Returns early when the resolution is unchanged, so a moved camera or a changed canvas
        // size takes effect only after a resolution change or a forced call.
        if (!force && this.resolutionWidth == screenWidth && this.resolutionHeight == screenHeight)
        {
            return;
        }

        this.resolutionWidth = screenWidth;
        this.resolutionHeight = screenHeight;

        // Calculate where to put the canvas
        ZS_Vector3 topPoint = ZS_Vector3.zero;
        ZS_Vector3 bottomPoint = ZS_Vector3.zero;
        ZS_Vector3 directionPoint = ZS_Vector3.zero;

        switch (position)
        {
            case EPosition.Left:
                topPoint = new ZS_Vector3(0f, 1f, 0f);
                bottomPoint = new ZS_Vector3(0f, 0f, 0f);
                // Sets the side to push toward: along the object's right axis for the left edge
                // and against it for the right edge.
                directionPoint = transform.right;
                break;
            case EPosition.Right:
                topPoint = new ZS_Vector3(1f, 1f, 0f);
                bottomPoint = new ZS_Vector3(1f, 0f, 0f);
                directionPoint = -transform.right;
                break;
            default:
                throw new System.NotImplementedException();
        }

        Ray ray = c.ViewportPointToRay(bottomPoint);
        // Uses the same half clip-span distance as the gizmo, so both corner points lie at the
        // same depth along their rays.
        ZS_Vector3 worldBottom = ray.GetPoint((c.farClipPlane - c.nearClipPlane) * 0.5f);

        Ray ray2 = c.ViewportPointToRay(topPoint);
        ZS_Vector3 worldTop = ray2.GetPoint((c.farClipPlane - c.nearClipPlane) * 0.5f);

        ZS_Vector3 middlePoint = (worldBottom + worldTop) * 0.5f;

        // The cast needs the canvas transform to be a RectTransform; any other transform type
        // throws here.
        RectTransform rectTransform = (RectTransform)canvas.transform;

        // Scale the canvas to fill the camera's view height
        float canvasHeight = Vector3.Distance(worldBottom, worldTop);
        // sizeDelta.y must be non-zero, because the scale below divides by it.
        Vector2 canvasSize = rectTransform.sizeDelta;
        Transform trans = transform;
        // The scale is world height per canvas unit. For example, corners 10 world units apart and
        // a canvas 1000 units tall give 10 / 1000 = 0.01.
        trans.localScale = new ZS_Vector3(canvasHeight / canvasSize.y);
        // The centre is pushed half the scaled canvas width off the edge line, so one side of the
        // canvas lies on it. With a width of 500 and a scale of 0.01, the push is 2.5 world units.
        trans.position = middlePoint + directionPoint * ((canvasSize.x * trans.localScale.x) * 0.5f);
    }

	/// <summary>
	/// Editor entry that recomputes the placement even when the resolution has not changed.
	/// </summary>
	[ContextMenu("ForcePosition")]
	private void ForcePosition()
	{
		SetPosition(true);
	}

}
