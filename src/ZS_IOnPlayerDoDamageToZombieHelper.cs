using UnityEngine;

/// <summary>
/// Broadcasts a player damaging a zombie. The helper carries the target's health component, the
/// damage amount, the health before and after, the damage type and the change info. The static Call
/// gets a pooled helper, stores all eight arguments through Update, dispatches it with
/// GlobalCallbackSystem.CallCallback, and releases it afterwards.
/// </summary>
public class ZS_IOnPlayerDoDamageToZombieHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerDoDamageToZombie> {

    private ZS_ConnectedPlayerObject player;
    private ZS_ZombieController zombie;
    private ZS_Health targetHealth;
    private float damage;
    private float healthFrom;
    private float healthTo;
    private EDamageType damageType;
    private OnHealthChangeInfo info;
    /// <summary>
    /// The arguments go through unchanged. Nothing here checks that healthFrom minus damage equals
    /// healthTo.
    /// </summary>
    public static void Call (ZS_ConnectedPlayerObject player, ZS_ZombieController zombie, ZS_Health targetHealth, float damage, float healthFrom, float healthTo, EDamageType damageType, OnHealthChangeInfo info) {
        ZS_IOnPlayerDoDamageToZombieHelper helper = ObjectPoolingSystem.GetInstance<ZS_IOnPlayerDoDamageToZombieHelper> ();
        helper.Update (player, zombie, targetHealth, damage, healthFrom, healthTo, damageType, info);
        GlobalCallbackSystem.CallCallback (helper);
        helper.Release ();
    }
    public void Update (ZS_ConnectedPlayerObject player, ZS_ZombieController zombie, ZS_Health targetHealth, float damage, float healthFrom, float healthTo, EDamageType damageType, OnHealthChangeInfo info) {
        this.player = player;
        this.zombie = zombie;
        this.targetHealth = targetHealth;
        this.damage = damage;
        this.healthFrom = healthFrom;
        this.healthTo = healthTo;
        this.damageType = damageType;
        this.info = info;
    }
    /// <summary>
    /// Each callback gets the values stored by the most recent Update, which the static Call made
    /// just before dispatching.
    /// </summary>
    public override void Call (ZS_IOnPlayerDoDamageToZombie callback) {
        callback.OnPlayerDoDamageToZombie (player, zombie, targetHealth, damage, healthFrom, healthTo, damageType, info);
    }
}
