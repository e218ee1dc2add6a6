/*
 * Plays a random clip from a sound collection when the health component on the same object reports
 * death. It subscribes to that component's health-changed event while enabled. On a lethal change
 * it spawns a pooled audio source from the global pool, and that source plays the clip and sets
 * its own life to the clip's length.
 */
using UnityEngine;

public class ZS_PlaySoundOnDeath : ZS_MonoBehaviour, ZS_IOnChangeHealth
{
    [SerializeField]
    private ZS_PooledAudioSource audioPrefab;
    [SerializeField]
    private AudioCollection destroySoundCollection;

    [SerializeField, HideInInspector]
    private CachedComponent<ZS_Health> health;

    public ZS_Health Health
    {
        get { return health.GetComponent; }
    }

    public ZS_PlaySoundOnDeath()
    {
        health = new CachedComponent<ZS_Health>(this, ESourceOfCachedComponent.OnSelf, true, true);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void OnEnable()
    {
        // Subscribing in OnEnable and unsubscribing in OnDisable ensures that a disabled object
        // plays no death sound.
        Health.OnHealthChanged.Register(this);
    }

    protected void OnDisable()
    {
        Health.OnHealthChanged.Unregister(this);
    }

    void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        // Non-lethal health changes are ignored.
        if (isDead)
        {
            ZS_PooledAudioSource pas = ZS_GlobalPoolingSystem.SpawnPrefab<ZS_PooledAudioSource>(audioPrefab);
            pas.PlayAndDestroy(destroySoundCollection);
        }
    }
}
