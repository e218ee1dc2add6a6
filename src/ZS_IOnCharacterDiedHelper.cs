using UnityEngine;

/// <summary>
/// Broadcasts a character's death with the hit direction, the damage type and the death
/// circumstance. It uses the same sequence: get a pooled helper, fill it through Update, dispatch
/// with GlobalCallbackSystem.CallCallback, then release.
/// </summary>
public class ZS_IOnCharacterDiedHelper : GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnCharacterDied> {

    private ZS_CharacterControl character;
    private ZS_Vector3 direction;
    private EDamageType damageType;
    private DeathCircumstance death;
    public static void Call (ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death) {
        ZS_IOnCharacterDiedHelper helper = ObjectPoolingSystem.GetInstance<ZS_IOnCharacterDiedHelper> ();
        helper.Update (character, direction, damageType, death);
        GlobalCallbackSystem.CallCallback (helper);
        helper.Release ();
    }
    public void Update (ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death) {
        this.character = character;
        this.direction = direction;
        this.damageType = damageType;
        this.death = death;
    }
    /// <summary>
    /// Forwards the four stored values, in Update's order, to the callback the system passes in.
    /// </summary>
    public override void Call (ZS_IOnCharacterDied callback) {
        callback.OnCharacterDied (character, direction, damageType, death);
    }
}
