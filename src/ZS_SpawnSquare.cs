/*
 * A rectangular spawn area on the horizontal plane, with width along x and height along z. It
 * samples uniform random points over the full rectangle. It can cap the vertical size of what
 * spawns, and it can use a separate rectangle for IsWithin checks.
 */
using UnityEngine;

public class ZS_SpawnSquare : ZS_SpawnArea
{
    #region Draw Gizmos

    [SerializeField]
    private float width;
    [SerializeField]
    private float height;

    [SerializeField]
    private bool applyHeightLimit;
    [SerializeField]
    [ConditionalEnable("applyHeightLimit", true)]
    private float heightLimit;

    [SerializeField]
    private bool overrideBlockArea;
    [SerializeField]
    [ConditionalEnable("overrideBlockArea", true)]
    private float blockAreaWidth;
    [SerializeField]
    [ConditionalEnable("overrideBlockArea", true)]
    private float blockAreaHeight;

    protected void OnDrawGizmosSelected()
    {
        // This local is the gizmo's drawn height, either heightLimit or 1. The field is reached as
        // this.height for the depth.
        float height;

        if (applyHeightLimit)
        {
            Gizmos.color = new Color(0, 0, 1, 0.5f);
            height = heightLimit;
        }
        else
        {
            Gizmos.color = new Color(1, 0, 0, 0.5f);
            height = 1;
        }

        Gizmos.DrawCube(transform.position + new Vector3(0, height * 0.5f, 0), new Vector3(width, height, this.height));

        if (overrideBlockArea)
            Gizmos.DrawCube(transform.position + new Vector3(0, height * 0.5f, 0), new Vector3(blockAreaWidth, height, blockAreaHeight));
    }

    #endregion // Draw Gizmos

    public override bool CanFit(float size, float height)
    {
        // The height cap applies only when applyHeightLimit is on.
        if (applyHeightLimit && height > heightLimit)
            return false;

        // The same size must fit across both x and z. For example, on a 4 by 2 square size 3
        // fails, because 2 is less than 3.
        if (width < size)
            return false;

        if (this.height < size)
            return false;

        return true;
    }

    public override ZS_Vector3 GetPosition()
    {
        float halfWidth = width * 0.5f;
        float halfHeight = height * 0.5f;

        float widthOffset = RandWrapper.Random(-halfWidth, halfWidth);
        // Offsets span the full rectangle, even when overrideBlockArea is on. The square's
        // rotation is ignored, and y stays at this object's height.
        float heightOffset = RandWrapper.Random(-halfHeight, halfHeight);

        Vector3 position = transform.position;
        return new ZS_Vector3(position.x + widthOffset, position.y, position.z + heightOffset);
    }

    public override bool IsWithin(Vector3 position)
    {
        Vector3 center = transform.position;

        float halfWidth, halfHeight;
        // When overrideBlockArea is on, the block rectangle replaces the spawn rectangle, so
        // containment can differ from where points are sampled.
        if (overrideBlockArea)
        {
            halfWidth = blockAreaWidth * 0.5f;
            halfHeight = blockAreaHeight * 0.5f;
        }
        else
        {
            halfWidth = width * 0.5f;
            halfHeight = height * 0.5f;
        }

        // Edges count as inside, and y is ignored.
        return position.x >= center.x - halfWidth && position.x <= center.x + halfWidth &&
            position.z >= center.z - halfHeight && position.z <= center.z + halfHeight;
    }

    protected override void UpdateArea()
    {
        // This is the spawn rectangle's area, even when a block area is set. It changes only when
        // Awake or OnValidate run.
        Area = width * height;
    }
}
