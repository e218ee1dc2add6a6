/*
 * Base for what happens when a ZS_BulletOnContact bullet activates; subclasses override Activate.
 * DestroySelf kills the bullet at once when the object has no ZS_BulletDestroy components, and
 * otherwise starts each of them. Each one calls DestroysFinished when done, and the bullet is
 * killed only once all report finished. Initialise passes the send-messages flag to the subclass
 * hook first and then to the bullet.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(ZS_NetworkedMonoBehaviour))]
public class ZS_BulletOnContactEffect : ZS_MonoBehaviour
{
    [SerializeField, HideInInspector]
    private CachedComponent<ZS_BulletOnContact>                 onContact;

    [SerializeField, HideInInspector]
    private CachedComponent<ZS_NetworkedMonoBehaviour>          networkBehaviour;

    public ZS_BulletOnContact                                   OnContact
                                                                    { get { return onContact.GetComponent; } }

    public ZS_NetworkedMonoBehaviour                            NetworkBehaviour
                                                                    { get { return networkBehaviour.GetComponent; } }

    private ZS_BulletDestroy[]                                  destroys;

    public ZS_BulletOnContactEffect()
    {
        onContact           = new CachedComponent<ZS_BulletOnContact>(this);
        networkBehaviour    = new CachedComponent<ZS_NetworkedMonoBehaviour>(this);
    }

    protected virtual void                                      Awake()
    {
        // Collected once in Awake; DestroySelf and DestroysFinished both rely on this array.
        GetComponents(ref destroys);
    }

    public virtual void                                         Activate(GameObject hitObject)
    {

    }

    public                                  void                Initialise(bool shouldSendMessages)
    {
        OnInitialise(shouldSendMessages);
        OnContact.Initialise(shouldSendMessages);
    }

    protected virtual                       void                OnInitialise(bool shouldSendMessages)
    {

    }

    protected                               void                DestroySelf()
    {
        if (destroys.Length == 0)
        {
            OnContact.Kill();
        }
        else
        {
            foreach (var destroy in destroys)
            {
                destroy.OnActivation();
            }
        }
    }

    /// <summary>
    /// Each ZS_BulletDestroy calls this when it finishes. The method returns early while any of
    /// them is still running, so Kill happens only after the last one is done.
    /// </summary>
    public void                                                 DestroysFinished()
    {
        foreach (var destroy in destroys)
        {
            if (!destroy.IsFinished)
            {
                return;
            }
        }

        OnContact.Kill();
    }
}
