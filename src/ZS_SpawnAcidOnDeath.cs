/*
 * Spawns a damaging acid cloud where this enemy dies, with its damage scaled by a modifier
 * supplied through ZS_IEnemyDamageModifier. It listens to the ZS_Health on the same object,
 * registering in OnEnable and unregistering in OnDisable.
 */
using UnityEngine;

public class ZS_SpawnAcidOnDeath : ZS_MonoBehaviour, ZS_IOnChangeHealth, ZS_IEnemyDamageModifier
{
    [SerializeField]
    private ZS_AcidEffect2 prefab;
    [SerializeField]
    private DatabaseValueFloat _cloudRange;
    [SerializeField]
    private DatabaseValueFloat _cloudLife;
    [SerializeField]
    private DatabaseValueFloat _cloudDamagePerSecond;
    private ZS_Health health;

    /// <summary>
    /// Unity runs Awake before OnEnable, so the registration in OnEnable has the component; this
    /// needs a ZS_Health on the same object.
    /// </summary>
    protected void Awake()
    {
        health = GetComponent<ZS_Health>();
    }

    protected void OnEnable()
    {
        health.OnHealthChanged.Register(this);
    }

    protected void OnDisable()
    {
        health.OnHealthChanged.Unregister(this);
    }

    void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        if (isDead)
        {
            ZS_AcidEffect2 acidEffect2 = ZS_GlobalPoolingSystem.SpawnPrefab<ZS_AcidEffect2>(
                prefab,
                transform.position,
                true);
            // Damage per second is multiplied by the current modifier; for example, 5 * 1.5 gives
            // 7.5, and the modifier defaults to 1.
            acidEffect2.Create(
                null,
                cloudRange,
                cloudLife,
                cloudDamagePerSecond * damageModifier);
        }
    }

    [SerializeField]
    private float cloudRange = 10;
    [SerializeField]
    private float cloudLife = 5;
    [SerializeField]
    private float cloudDamagePerSecond = 5;
    private float damageModifier = 1;
    /// <summary>
    /// The last modifier applied wins, because it replaces the previous value instead of
    /// multiplying it.
    /// </summary>
    void ZS_IEnemyDamageModifier.ApplyDamageModifier(float modifier)
    {
        damageModifier = modifier;
    }
}
