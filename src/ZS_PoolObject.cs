/*
 * Base class for objects recycled by a pooling system. OnRevive resets the life, zeroes rigidbody
 * motion and re-enables collisions. SetLife schedules Kill after a delay. Kill, whether called
 * directly or by that timer, hands the game object to the owning pool, or destroys it when no pool
 * is set. The isKillInvoked flag records a pending timed Kill so it can be cancelled before a new
 * one is scheduled or the object dies early.
 */
using UnityEngine;

public class ZS_PoolObject : ZS_MonoBehaviour
{
    public ZS_IPoolingSystem owningPoolingSystem;

    [SerializeField]
    [HideInInspector]
    private CachedComponent<Rigidbody> objectsRigidbody;
    private float life = 0.0f;
    private bool isDead = false;
    private bool isKillInvoked = false;

    public Rigidbody ObjectsRigidbody
    {
        get { return objectsRigidbody.GetComponent; }
    }

    protected float Life
    {
        get { return life; }
    }

    protected bool IsDead
    {
        get { return isDead; }
        set
        {
            // A dead object stops detecting collisions, and clearing the flag turns them back on.
            // Objects without a rigidbody only track the flag.
            if (ObjectsRigidbody != null)
            {
                ObjectsRigidbody.detectCollisions = !value;
            }
            isDead = value;
        }
    }

    public ZS_PoolObject()
    {
        objectsRigidbody = new CachedComponent<Rigidbody>(this, ESourceOfCachedComponent.OnSelf, false, true);
    }

    protected virtual void Awake()
    {
        ;
    }
    protected virtual void OnDisable()
    {
        // A disabled object never receives a delayed Kill.
        CancelInvoke("Kill");
    }
    protected void OnDestroy()
    {
        // Lets the pool drop this instance when it is destroyed by some other path.
        if (owningPoolingSystem != null)
        {
            owningPoolingSystem.RemoveSelf(this);
        }
    }

    public virtual void OnRevive()
    {
        life = 0.0f;

        Rigidbody rb = ObjectsRigidbody;
        if (rb)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }
        IsDead = false;
    }

    public virtual void OnKill()
    {
        ;
    }

    public void Kill()
    {
        // Cancels any pending timed Kill so it cannot fire again after this kill.
        if (isKillInvoked)
        {
            isKillInvoked = false;
            CancelInvoke("Kill");
        }
        OnDie();
    }

    public void SetLife(float newLife)
    {
        if (isKillInvoked)
        {
            isKillInvoked = false;
            CancelInvoke("Kill");
        }
        // Stores the new life and schedules Kill. For example, SetLife(2) sets life to 2 and calls
        // Kill two seconds later, unless Kill, another SetLife or OnDisable cancels it first.
        Invoke("Kill", life = newLife);
        isKillInvoked = true;
        OnLifeChanged(newLife);
    }

    protected virtual void OnLifeChanged(float newLife)
    {

    }

    protected void OnDie()
    {
        if (owningPoolingSystem != null)
        {
            // Without an owning pool, the object is destroyed outright.
            owningPoolingSystem.Kill(this.gameObject);
        }
        else
        {
            Debug.LogWarning("The given gameobject '" + this.gameObject + "' is not linked to a pooling system, probably was dragged and dropped into the scene", this);
            Destroy(this.gameObject);
        }
    }
}
