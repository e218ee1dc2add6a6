/*
 * Pooled wrapper over every particle system in its hierarchy, gathered once at wake-up and
 * including inactive ones. Callers use it to play, pause, stop, loop, rescale, seek and set the
 * emission shape of all the systems together. When a life is set, the listed systems stop and the
 * listed objects are deactivated. Reviving reactivates those objects, and killing rewinds all
 * systems to time zero.
 */
using UnityEngine;

public class ZS_PooledParticleSystem : ZS_PoolObject
{
    ParticleSystem[] mParticleSystems;
    [SerializeField]
    ParticleSystem[] stopOnLifeChange;
    [SerializeField]
    GameObject[] disableOnLifeChange;

    protected override void Awake()
    {
        base.Awake();

        mParticleSystems = GetComponentsInChildren<ParticleSystem>(true);
    }

    public override void OnKill()
    {
        base.OnKill();

        if (mParticleSystems != null)
        {
            foreach (ParticleSystem ps in mParticleSystems)
            {
                ps.time = 0.0f;
            }
        }
    }

    public float GetDuration()
    {
        // Returns the longest main-module duration, or 0 when there are no systems. For example,
        // durations of 1.5 and 3 return 3.
        float result = 0.0f;

        foreach (ParticleSystem ps in mParticleSystems)
        {
            float t = ps.main.duration;

            if (t > result)
                result = t;
        }

        return result;
    }

    public void SetLooping(bool isLooping)
    {
        foreach (ParticleSystem ps in mParticleSystems)
        {
            ParticleSystem.MainModule psMain = ps.main;
            psMain.loop = isLooping;
        }
    }

    public void Play()
    {
        foreach (ParticleSystem ps in mParticleSystems)
        {
            ps.Play();
        }
    }

    public void SetLength(float f)
    {
        // Scales every duration by f divided by the longest one. For example, with a longest
        // duration of 3 and f of 6, the fraction is 0.5, so durations of 1.5 and 3 become 3 and 6.
        float currentLength = GetDuration();
        float fractionLeft = currentLength / f;

        foreach (ParticleSystem ps in mParticleSystems)
        {
            ps.Pause();
            ParticleSystem.MainModule psMain = ps.main;
            psMain.duration /= fractionLeft;
            ps.Play();
        }
    }

    public void SetTime(float f)
    {
        // f is a fraction of the longest duration, and every system is set to the same absolute
        // time. For example, f 0.5 with a longest duration of 4 puts all systems at 2 seconds.
        float length = GetDuration();
        foreach (ParticleSystem ps in mParticleSystems)
        {
            ps.time = length * f;
        }
    }

    public void Pause()
    {
        foreach (ParticleSystem ps in mParticleSystems)
        {
            ps.Pause();
        }
    }

    public void Stop()
    {
        foreach (ParticleSystem ps in mParticleSystems)
        {
            ps.Stop();
        }
    }

    public override void OnRevive()
    {
        base.OnRevive();

        // Reverses the deactivation done in OnLifeChanged, so each reuse starts with these objects
        // active.
        foreach (GameObject go in disableOnLifeChange)
        {
            go.SetActive(true);
        }
    }

    protected override void OnLifeChanged(float newLife)
    {
        base.OnLifeChanged(newLife);

        // Both lists may be unassigned, so each is checked for null before use.
        if (stopOnLifeChange != null)
        {
            foreach (ParticleSystem ps in stopOnLifeChange)
            {
                ps.Stop();
            }
        }

        if (disableOnLifeChange != null)
        {
            foreach (GameObject go in disableOnLifeChange)
            {
                go.SetActive(false);
            }
        }
    }

    public void SetShape(SkinnedMeshRenderer renderer)
    {
        foreach (ParticleSystem ps in mParticleSystems)
        {
            ParticleSystem.ShapeModule psShape = ps.shape;
            psShape.shapeType = ParticleSystemShapeType.SkinnedMeshRenderer;
            psShape.skinnedMeshRenderer = renderer;
        }
    }

    public void SetShape(MeshRenderer renderer)
    {
        foreach (ParticleSystem ps in mParticleSystems)
        {
            ParticleSystem.ShapeModule psShape = ps.shape;
            psShape.shapeType = ParticleSystemShapeType.MeshRenderer;
            psShape.meshRenderer = renderer;
        }
    }
}
