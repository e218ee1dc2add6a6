/*
 * Base for components that run a teardown sequence on a bullet after its contact effect fires.
 * OnEnable resets the state and OnActivation records the activation time. A subclass calls
 * Destroyed when its sequence ends; that marks it finished and asks the sibling
 * ZS_BulletOnContactEffect to check whether every such component on the object is done before the
 * bullet is killed.
 */
using UnityEngine;

public class ZS_BulletDestroy : ZS_MonoBehaviour
{
    [SerializeField, HideInInspector]
    private CachedComponent<ZS_BulletOnContactEffect>               contactEffect;

    public ZS_BulletOnContactEffect                                 ContactEffect
                                                                        { get { return contactEffect.GetComponent; } }

    public ZS_BulletDestroy()
    {
        contactEffect = new CachedComponent<ZS_BulletOnContactEffect>(this);
    }

    private bool                                                    isFinished;
    /// <summary>
    /// Holds Time.time at activation, or -1 until OnActivation runs; subclasses test it against
    /// zero to tell the two apart.
    /// </summary>
    private float                                                   onActivated;

    public bool                                                     IsFinished
                                                                        { get { return isFinished; } }
    protected float                                                 OnActivated
                                                                        { get { return onActivated; } }

    protected virtual void                                          OnEnable()
    {
        // Reset on every enable, so a re-enabled object starts unfinished and unactivated.
        isFinished              = false;
        this.onActivated        = -1;
    }

    public virtual void                                             OnActivation()
    {
        onActivated = Time.time;
    }

    protected void                                                  Destroyed()
    {
        // Set before notifying, because DestroysFinished reads IsFinished on this same component
        // and would otherwise return early.
        isFinished = true;
        ContactEffect.DestroysFinished();
    }
}
