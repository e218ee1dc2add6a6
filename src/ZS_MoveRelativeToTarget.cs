/*
 * Watches a target RectTransform's anchored position and size in LateUpdate, in edit mode as well
 * as play mode, and stores them whenever either changes or forcefullyUpdate is set. It also draws
 * a red gizmo line in the target's space, based on the target's offsetMin.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ZS_MoveRelativeToTarget : ZS_MonoBehaviour
{
    [SerializeField]
    private RectTransform target;
    [SerializeField]
    private ZS_Vector2 relativePosition;
    [SerializeField]
    private ZS_Vector2 relativeAnchor;

    /// <summary>
    /// Both start at zero, so the first LateUpdate with a target of nonzero position or size counts
    /// as a change.
    /// </summary>
    ZS_Vector2 lastPosition = ZS_Vector2.zero;
    ZS_Vector2 lastSize = ZS_Vector2.zero;
    [SerializeField]
    private bool forcefullyUpdate;

    protected void LateUpdate()
    {
        if (target != null)
        {
            Vector2 ap = target.anchoredPosition;
            Vector2 s = target.sizeDelta;

            // forcefullyUpdate makes this branch run on every frame, whatever the stored values
            // are.
            if (ap != lastPosition || lastSize != s || forcefullyUpdate)
            {
                lastPosition = ap;
                lastSize = s;
                Vector3 pos = transform.localPosition;

            }
        }

    }

    protected void OnDrawGizmos()
    {
        if (target != null)
        {
            Vector2 ap = target.anchoredPosition;
            Vector2 s = target.sizeDelta;
            Vector3 pos = transform.localPosition;

            // One end of the line is offsetMin mapped through the target's transform; the other is
            // the target's local position minus offsetMin, mapped the same way.
            Vector3 ol = target.transform.TransformPoint(new ZS_Vector2(target.offsetMin).XYZ(0f));
            Vector3 ul = target.transform.TransformPoint(target.localPosition - new ZS_Vector2(target.offsetMin).XYZ(0f));
            Gizmos.color = Color.red;
            Gizmos.DrawLine(ol, ul);


        }
    }

}
