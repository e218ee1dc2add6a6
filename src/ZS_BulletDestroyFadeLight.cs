/*
 * Fades a light over a fixed duration once the bullet's destroy sequence is activated, then
 * reports completion through Destroyed. It scales the light's starting intensity by a curve,
 * captures that intensity on enable and puts it back on disable.
 */
using UnityEngine;

public class ZS_BulletDestroyFadeLight : ZS_BulletDestroy
{
    [SerializeField]
    private AnimationCurve          intensityCurve;
    [SerializeField]
    private float                   duration = 1.0f;
    [SerializeField]
    private Light                   light;

    private float                   intensity;
    private bool                    finished;

    protected override void         OnEnable()
    {
        base.OnEnable();

        this.intensity              = light.intensity;
        this.finished               = false;
    }

    protected void                  OnDisable()
    {
        light.intensity = intensity;
    }

    protected void                  Update()
    {
        // OnActivated stays at -1 until activation, so the fade starts only after it; the finished
        // flag stops Destroyed from being called twice.
        if (!finished && OnActivated > 0.0f)
        {
            var percentage = Time.time.CalculatePercentage(OnActivated, OnActivated + duration);

            var intensity = intensityCurve.Evaluate(percentage);
            // The curve output multiplies the captured base intensity, not the current one, so
            // successive frames don't compound.
            light.intensity = (this.intensity * intensity);

            // The fade ends on the first frame the percentage reaches 1.
            if (percentage >= 1.0f)
            {
                finished = true;
                Destroyed();
            }
        }
    }
}
