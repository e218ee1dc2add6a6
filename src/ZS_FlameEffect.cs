/*
 * Shows fire on a character and deals burn damage, taking burn effects from the effects manager on
 * the same object. A direct burn deals fire damage and starts flames on every active flame point
 * found in the children. An after-burn only deals damage. Pause and stop are passed on to the
 * points. hasFlamesStarted keeps flames from starting again until they are paused or stopped. The
 * points are gathered again whenever the player body changes, so a new body gets its own points.
 */
using UnityEngine;

[RequireComponent(typeof(ZS_EffectsManager))]
public class ZS_FlameEffect : ZS_MonoBehaviour, Effects.ZS_IEffect_Burn, ZS_IOnPlayerBodyChanged
{
    [SerializeField]
    private bool takeDamage = true;

    ZS_EffectsManager effectManager;
    ZS_IFlameEffectPoint[] flamePoints;
    ZS_Health health;

    bool hasFlamesStarted;

    protected void Awake()
    {
        GetComponent(out effectManager);
        // Health may be absent; in that case burns only show flames.
        GetComponent(out health);
        effectManager.RegisterReceiver<Effects.ZS_IEffect_Burn>(this);
        var characterControl = GetComponent<ZS_CharacterControl>();
        if (characterControl != null)
            characterControl.OnPlayerBodyChanged.Register(this);
        UpdatePoints();
    }

    protected void OnDisable()
    {
        // Disabling clears all flames, so a later burn starts them afresh.
        StopFlames();
    }

    public void UpdatePoints()
    {
        // Passing false leaves out inactive children.
        GetComponentsInChildren(out flamePoints, false);
    }

    private void StopFlames()
    {
        // Unlike pausing, stopping clears the flag and calls every point even if flames never
        // started.
        hasFlamesStarted = false;
        for (int i = 0, length = flamePoints.Length; i < length; ++i)
        {
             flamePoints[i].StopFlames();
        }
    }

    private void ApplyFlames(ZS_PooledParticleSystem prefab)
    {
        if (hasFlamesStarted)
            return;
        hasFlamesStarted = true;
        for (int i = 0, length = flamePoints.Length; i < length; ++i)
        {
            flamePoints[i].StartFlames(prefab);
        }
    }

    private void PauseFlames()
    {
        if (!hasFlamesStarted)
            return;
        hasFlamesStarted = false;
        for (int i = 0, length = flamePoints.Length; i < length; ++i)
        {
            flamePoints[i].PauseFlames();
        }
    }

    void Effects.ZS_IEffect_Burn.BurnDirect(ZS_ConnectedPlayerObject player, float damage, ZS_PooledParticleSystem prefab, ZS_DamageModifiers damageModifiers)
    {
        // Damage of zero or less is skipped, but the flames below still start.
        if (health != null && takeDamage)
            if (damage > 0f)
                health.TakeDamage(player, damage, ZS_Vector3.zero, EDamageType.Fire, damageModifiers, gameObject, EAttackType.Buffered, false);
        ApplyFlames(prefab);
    }

    void Effects.ZS_IEffect_Burn.AfterBurn(ZS_ConnectedPlayerObject player, float damage, ZS_DamageModifiers damageModifiers)
    {
        if (health != null && takeDamage)
            if (damage > 0f)
                health.TakeDamage(player, damage, ZS_Vector3.zero, EDamageType.Fire, damageModifiers, gameObject, EAttackType.Buffered, false);
    }

    void Effects.ZS_IEffect_Burn.PauseBurning()
    {
        PauseFlames();
    }

    void Effects.ZS_IEffect_Burn.StopBurning()
    {
        StopFlames();
    }

    void ZS_IOnPlayerBodyChanged.OnPlayerBodyChanged(ZS_CharacterControl characterControl, ZS_PlayerBodyInfo playerBody)
    {
        UpdatePoints();
    }
}
