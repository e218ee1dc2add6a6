/*
 * Pooled blood impact that changes its look on each reuse. On revive it adds a random offset on
 * each axis to the scale captured at wake-up, and sets a random rotation between 0 and 360 degrees
 * around the local x axis.
 */
using UnityEngine;

public class ZS_PooledBloodImpact : ZS_PoolObject
{
    [SerializeField]
    private Transform target;

    [SerializeField]
    private Range xScale = new Range(-0.2f, 0.2f);
    [SerializeField]
    private Range yScale = new Range(-0.2f, 0.2f);
    [SerializeField]
    private Range zScale = new Range(-0.2f, 0.2f);

    private ZS_Vector3 startingScale;

    protected override void Awake()
    {
        base.Awake();
        // The base scale is captured once so the random offsets do not build up across reuses.
        startingScale = target.localScale;
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    public override void OnRevive()
    {
        base.OnRevive();

        // Each axis gets a random offset from its range added to the base scale. Example: base 1
        // and x offset 0.1 gives 1.1.
        target.localScale = startingScale + new Vector3(RandWrapper.Random(xScale.min, xScale.max), RandWrapper.Random(yScale.min, yScale.max), RandWrapper.Random(zScale.min, zScale.max));
        Vector3 eulerAngles = target.localEulerAngles;
        eulerAngles.x = RandWrapper.Random(0.0f, 360.0f);
        target.localEulerAngles = eulerAngles;
    }
}
