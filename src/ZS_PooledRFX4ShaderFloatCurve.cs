/*
 * Pooled effect that keeps its shader float curve in step with its pooled life. Each SetLife
 * passes the new life to the curve as its graph time multiplier, so a life of 2 seconds sets a
 * multiplier of 2.
 */
using UnityEngine;

[RequireComponent(typeof(RFX4_ShaderFloatCurve))]
public class ZS_PooledRFX4ShaderFloatCurve : ZS_PoolObject
{
    [SerializeField]
    [HideInInspector]
    private CachedComponent<RFX4_ShaderFloatCurve> floatCurve;

    public ZS_PooledRFX4ShaderFloatCurve()
    {
        floatCurve = new CachedComponent<RFX4_ShaderFloatCurve>(this, ESourceOfCachedComponent.OnSelf, true, true);
    }

    protected override void OnLifeChanged(float newLife)
    {
        base.OnLifeChanged(newLife);

        RFX4_ShaderFloatCurve component = floatCurve.GetComponent;
        // If no curve component is found, the life change is skipped.
        if (component != null)
        {
            component.GraphTimeMultiplier = newLife;
        }
    }
}
