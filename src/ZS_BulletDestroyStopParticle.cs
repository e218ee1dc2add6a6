/*
 * Plays its particle systems on enable and stops them when the destroy sequence is activated. It
 * reports completion timeout seconds later, which gives particles already emitted time to finish.
 */
using UnityEngine;

public class ZS_BulletDestroyStopParticle : ZS_BulletDestroy
{
    [SerializeField]
    private ParticleSystem[]        particleSystems;
    [SerializeField]
    private float                   timeout;

    protected override void         OnEnable()
    {
        base.OnEnable();

        foreach (var p in particleSystems)
        {
            p.Play();
        }
    }

    public override void            OnActivation()
    {
        base.OnActivation();

        foreach (var p in particleSystems)
        {
            p.Stop();
        }

        // Invoked by method name, so renaming DestroyDelayed stops the delayed call without a
        // compile error.
        Invoke("DestroyDelayed", timeout);
    }

    private void                    DestroyDelayed()
    {
        Destroyed();
    }
}
