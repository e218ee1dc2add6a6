/*
 * Scatters a building's child rigidbodies outward, shrinks them to nothing and then destroys the
 * object, driven by a small state machine. Explode activates and unparents the object, enables the
 * ExternalUpdate callback and runs the Starting step at once; each later step runs from
 * OnExternalUpdate. Starting applies impulses and records each body's scale. StartingWaiting holds
 * for lifeTemp seconds, Shrink lerps every scale to zero over dissapearTime, and Destroy removes
 * the object.
 */
using System;
using UnityEngine;

public class ZS_BuildingExplode : ZS_MonoBehaviour, IOnExternalUpdate
{
    [SerializeField]
    private Transform centre;
    [SerializeField]
    private ExternalUpdate externalUpdate;
    [SerializeField]
    private float force = 1f;

    private float lifeTemp = 3f;
    [SerializeField]
    private float dissapearTime = 1f;

    private float nextTime1;
    private float nextTime2;

    private EState state;
    private Shrink[] shrinkInfo;

    private struct Shrink
    {
        public Rigidbody rigidBody;
        public Vector3 startSize;
    }

    private enum EState
    {
        Starting,
        StartingWaiting,
        Shrink,
        Destroy,
    }

    protected void OnEnable()
    {
        externalUpdate.SetCallback(this, false);
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        if (externalUpdate == null)
        {
            externalUpdate = GetOrAddComponent<ExternalUpdate>();
        }
    }

    public void Explode()
    {
        this.gameObject.SetActive(true);

        // worldPositionStays is true, so the object keeps its current world pose while no longer
        // following its former parent.
        this.transform.SetParent(null, true);
        this.externalUpdate.SetCallback(this, true);
        this.state = EState.Starting;
        // UpdateState runs Exploding_0 from the Starting state, which gives the debris its impulse.
        UpdateState();
    }

    void IOnExternalUpdate.OnExternalUpdate()
    {
        UpdateState();
    }

    private void UpdateState()
    {
        switch (state)
        {
            case EState.Starting: Exploding_0(); break;
            case EState.StartingWaiting: Exploding_1(); break;
            case EState.Shrink: Exploding_2(); break;
            case EState.Destroy: Exploding_3(); break;
            // An enum value outside the four states throws.
            default: throw new Exception();
        }
    }
    
    private void Exploding_0()
    {
        Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();
        Vector3 point;
        if (centre != null)
        {
            point = centre.position;
        }
        else
        {
            point = transform.position;
        }
        
        foreach(Rigidbody rigidBody in rigidbodies)
        {
            // The vector points from the centre toward the body and is applied in world space.
            Vector3 dif = rigidBody.transform.position - point;
            // A body sitting exactly on the centre has a zero difference, and a normalized zero
            // vector is zero, so it gets no push.
            Vector3 normal = dif.normalized;
            rigidBody.AddForce(normal * force, ForceMode.Impulse);
        }

        // The array is reused when the body count matches an earlier run, otherwise it is
        // reallocated; either way, every slot is overwritten below.
        if (shrinkInfo == null || shrinkInfo.Length != rigidbodies.Length)
        {
            shrinkInfo = new Shrink[rigidbodies.Length];
        }

        for (int i = 0; i < shrinkInfo.Length; ++i)
        {
            shrinkInfo[i].rigidBody = rigidbodies[i];
            shrinkInfo[i].startSize = shrinkInfo[i].rigidBody.transform.localScale;
        }
        
        state = EState.StartingWaiting;
        // lifeTemp is fixed at 3 seconds and not serialized, so the pieces keep full size for 3
        // seconds before shrinking begins.
        nextTime1 = Time.time + lifeTemp;
    }
    
    private void Exploding_1()
    {
        if (Time.time >= nextTime1)
        {
            state = EState.Shrink;
            // nextTime1 becomes the shrink start and nextTime2 the end; with dissapearTime 1, the
            // pieces reach zero scale one second later.
            nextTime1 = Time.time;
            nextTime2 = nextTime1 + dissapearTime;
        }
    }
    
    private void Exploding_2()
    {
        float time = UnityUtilities.CalculatePercentage(Time.time, nextTime1, nextTime2, false);
        // Reaching 1 switches to Destroy and clamps time, so this pass sets every scale to exactly
        // zero and the object is destroyed on the following update.
        if (time >= 1f)
        {
            state = EState.Destroy;
            time = 1f;
        }

        for (int i = 0; i < shrinkInfo.Length; ++i)
        {
            // For example, a start scale of (2,2,2) at time 0.25 becomes (1.5,1.5,1.5).
            Vector3 startSize = Vector3.Lerp(shrinkInfo[i].startSize, Vector3.zero, time);
            shrinkInfo[i].rigidBody.transform.localScale = startSize;
        }
    }
    
    private void Exploding_3()
    {
        Destroy(this.gameObject);
    }
}
