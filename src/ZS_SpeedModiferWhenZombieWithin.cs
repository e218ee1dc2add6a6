/*
 * Slows the local player while any living zombie is close. Each Update, for the current owner when
 * not on a turret, it scans the zombie manager's list for the first living zombie within distance.
 * On the first frame one is found it adds a slowdown effect to the effects manager, and on the
 * first frame none is found it removes that effect. The effect applies its slowness through each
 * ZS_IEffect_SlowDown the manager offers and terminates its stored modifier when it ends.
 */
using UnityEngine;
using Effects;

[RequireComponent(typeof(ZS_EffectsManager))]
public class ZS_SpeedModiferWhenZombieWithin : ZS_MonoBehaviour
{
    [SerializeField]
    private float distance = 2f;

    [SerializeField]
    private float slownessModifier = .5f;

    #region Cached Components
    [SerializeField, HideInInspector]
    CachedComponent<ZS_EffectsManager>      effectsManager;
    public ZS_EffectsManager                EffectsManager
    {
        get { return effectsManager.GetComponent; }
    }
    [SerializeField, HideInInspector]
    CachedComponent<ZS_CharacterControl>    characterControl;
    public ZS_CharacterControl              CharacterControl
    {
        get { return characterControl.GetComponent; }
    }
    [SerializeField, HideInInspector]
    CachedComponent<ZS_PlayerControl>       playerControl;
    public ZS_PlayerControl                 PlayerControl
    {
        get { return playerControl.GetComponent; }
    }
    #endregion

    ZS_ZombieWithinEffect                   activeEffect = null;
    // add an effect to the manager when a zombie is within the

    public ZS_SpeedModiferWhenZombieWithin()
    {
        effectsManager = new CachedComponent<ZS_EffectsManager>(this, ESourceOfCachedComponent.Self, true, true, false, false);
        characterControl = new CachedComponent<ZS_CharacterControl>(this, ESourceOfCachedComponent.Self, true, true, false, false);
        playerControl = new CachedComponent<ZS_PlayerControl>(this, ESourceOfCachedComponent.Self, true, true, false, false);
    }

    private class ZS_ZombieWithinEffect : ZS_EffectsManager.ZS_NonStackEffect
    {
        float   slowness;

        /// <summary>
        /// Holds the modifier made for the most recent ZS_IEffect_SlowDown in Start; End terminates
        /// this one.
        /// </summary>
        ZS_CharacterSlownessModifier    modifier;
        public ZS_ZombieWithinEffect(float slowness)
        {
            this.slowness = slowness;
        }

        public override void Start(ZS_EffectsManager _ownedManager)
        {
            base.Start(_ownedManager);

            // Add slow to any effect with slow available
            ForEach<ZS_IEffect_SlowDown>(callback =>
            {
                // Each callback gets a new modifier built from the same slowness value.
                modifier = new ZS_CharacterSlownessModifier(slowness, callback);
                callback.SpeedModifierFromEffect(modifier);
            });
        }

        public override void End()
        {
            base.End();

            // any modifiers will have been terminated after call of end

            modifier.Terminate();
        }
    }

    protected void Update()
    {
        // Remote characters and a player on a turret are skipped, and any active effect stays as
        // it is until a later frame.
        if (!CharacterControl.Owner.IsCurrent || PlayerControl.IsOnTurret)
        {
            return;
        }

        ZS_ZombieController potentialZombie = null;

        var zombies = ZS_ZombieManagerClient.GetZombies();

        if (zombies.Count > 0)
        {
            transform.EnsureWorldSpaceIsLocalSpace();

            // Compares squared lengths to avoid a square root: distance 2 gives 4, so a zombie 1
            // unit across and 1 unit forward (squared length 2) counts as near.
            float zombieCheckDistance = distance * distance;
            
            Vector3 playerPosition = transform.localPosition;

            foreach (var zombie in zombies)
            {
                // Dead zombies are ignored even when they stand within range.
                if (zombie.Health.IsDead == false)
                {
                    zombie.transform.EnsureWorldSpaceIsLocalSpace();

                    if ((playerPosition - zombie.transform.localPosition).sqrMagnitude <= zombieCheckDistance)
                    {
                        // no need to continue as we already know there is a close enough zombie
                        potentialZombie = zombie;
                        break;
                    }
                }
            }
        }
        
        // activeEffect stops the effect being added again every frame and is the handle used later
        // to remove it.
        if (potentialZombie != null && activeEffect == null)
        {
            activeEffect = new ZS_ZombieWithinEffect(slownessModifier);
            EffectsManager.AddEffect(activeEffect);
        }
        else if (potentialZombie == null && activeEffect != null)
        {
            // Cleared after removal so the next nearby zombie adds a fresh effect.
            EffectsManager.RemoveEffect(activeEffect);
            activeEffect = null;
        }
    }
}
