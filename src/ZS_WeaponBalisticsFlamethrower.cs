/*
 * Runs a flamethrower as a box trigger in front of the barrel plus a particle stream, and hands
 * burning to a ZS_FlameContainer. PreFire switches the box and particles on. Trigger enters record
 * the effects manager of each hostile or unaligned target. Each frame, LateUpdate applies flame
 * once to inanimate targets, and to characters whenever ZS_TentaclePull.CheckCollisions passes
 * from the barrel helper to their TargetPoint, removing it when the check stops passing.
 * FireReleased, unequip and effect-manager disable release those applications. The container gives
 * each target one reference-counted ZS_FlameEffect that burns while referenced and afterburns each
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_WeaponBalisticsFlamethrower : ZS_WeaponBalistics, ZS_IOnTriggerEnter3D, ZS_IOnTriggerExit3D, ZS_IOnWeaponLevelChanged, ZS_IOnEffectManagerDisable
{
    #region Serializables
    [SerializeField]
    private float collisionWidth = 1f;
    [SerializeField]
    private float collisionHeight = 1f;
    [SerializeField]
    private BoxCollider boxCollider;
    [SerializeField]
    private ZS_CollisionDetection3D collisionDetection;
    /// <summary>
    /// Reparented under the gun barrel while equipped. Its position is where each character line
    /// check starts.
    /// </summary>
    [SerializeField]
    private Transform barrelHelperObjects;
    /// <summary>
    /// Holds the flame effects this weapon applies. It is initialised in OnInitialise with the
    /// weapon's damage.
    /// </summary>
    [SerializeField]
    private ZS_FlameContainer flameContainer = new ZS_FlameContainer();
    [SerializeField]
    private ParticleSystem flameParticles;

    #endregion
    #region Variables
    private Transform originalHelperParent;
    /// <summary>
    /// Gets one entry per trigger enter, with no duplicate check. Entries go on trigger exit (first
    /// match), when their manager is destroyed or inactive, on effect-manager disable, and all at
    /// once when firing stops.
    /// </summary>
    private List<AffectedTargets> affectedTargets = new List<AffectedTargets>();
    /// <summary>
    /// The box centre and size used while firing, computed once in OnInitialise from the range at
    /// that level.
    /// </summary>
    private ZS_Vector3 targetOffset;
    private ZS_Vector3 targetSize;

    /// <summary>
    /// A struct, so every change to applied must be written back into the list, as LateUpdate does.
    /// A null character marks a target without a ZS_CharacterControl.
    /// </summary>
    private struct AffectedTargets
    {
        public ZS_EffectsManager manager;
        public ZS_CharacterControl character;
        /// <summary>
        /// True while flameContainer.Enter has been called for this entry without a matching Exit.
        /// </summary>
        public bool applied;

        public AffectedTargets(ZS_EffectsManager manager)
        {
            this.manager = manager;
            character = manager.GetComponent<ZS_CharacterControl>();
            applied = false;
        }
    }
    #endregion

    #region Unity Functions
    #region Overrides
    protected override void OnInitialise()
    {
        base.OnInitialise();
        // Computed before FireGun(false) below zeroes the live box, so FireGun(true) can restore
        // these values.
        GetCollisionTranslate(out targetOffset, out targetSize);
        collisionDetection.callbackSystem_TriggerEnter.Register(this);
        collisionDetection.callbackSystem_TriggerExit.Register(this);

        ParticleSystem.MainModule main = flameParticles.main;
        main.playOnAwake = false;
        // World space keeps emitted flames where they spawned instead of moving them with the
        // barrel.
        main.simulationSpace = ParticleSystemSimulationSpace.World;

        // Starts idle: the box is zero-sized and disabled, the container and targets are cleared,
        // and Stop then clears any live particles.
        FireGun(false);
        Stop();

        // The boss multiplier is read once here. Damage is refreshed later by
        // OnWeaponLevelChanged.
        flameContainer.Initialise(Weapon.OwningPlayer, Damage(), gameObject, new ZS_DamageModifiers(1f, 1f, DamageToBosses(), 1f));
    }

    protected override void OnValidate()
    {
        base.OnValidate();

    }

    protected void OnEnable()
    {
        // Registered on enable and removed on disable, so a disabled flamethrower gets no level or
        // manager callbacks.
        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnWeaponLevelChanged>.Register(this);
        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnEffectManagerDisable>.Register(this);
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnWeaponLevelChanged>.Unregister(this);
        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnEffectManagerDisable>.Unregister(this);
    }

    protected void LateUpdate()
    {
        // Targets are only processed while firing, since FireGun switches the box on and off.
        if (boxCollider.enabled)
        {
            for (int i = 0; i < affectedTargets.Count; i++)
            {
                AffectedTargets target = affectedTargets[i];

                if (target.manager == null || !target.manager.gameObject.activeInHierarchy)
                {
                    // Destroyed or inactive managers are dropped without an Exit call. The i--
                    // keeps the loop on the entry that shifted into slot i.
                    affectedTargets.RemoveAt(i--);
                }
                else if (target.character == null)
                {
                    // inanimate object
                    if (!target.applied)
                    {
                        // Applied once per entry with no line check, and kept until the trigger
                        // exit or until firing stops.
                        target.applied = true;
                        flameContainer.Enter(target.manager, WeaponInterface.OwnerIdenty, Damage());
                        // Writes the copy back. Without this, applied would stay false in the list
                        // and Enter would repeat every frame.
                        affectedTargets[i] = target;
                    }
                }
                else
                {
                    Vector3 all_start = barrelHelperObjects.position;
                    ZS_Vector3 all_end = target.character.TargetPoint;

                    // The result of CheckCollisions from the barrel helper to the character's
                    // TargetPoint decides whether flame should be on this frame. Only changes call
                    // Enter or Exit, so each Enter gets exactly one Exit.
                    bool willApply = ZS_TentaclePull.CheckCollisions(all_start, all_end, true, true, false, false);

                    if (willApply != target.applied)
                    {
                        if (willApply)
                        {
                            flameContainer.Enter(target.manager, WeaponInterface.OwnerIdenty, Damage());
                            target.applied = true;
                        }
                        else
                        {
                            flameContainer.Exit(target.manager, WeaponInterface.OwnerIdenty);
                            target.applied = false;
                        }
                        affectedTargets[i] = target;
                    }
                }
            }

            // Runs once per LateUpdate while the box is enabled, whenever ShouldCall is true, not
            // once per trigger press.
            if(GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnShotGun>.ShouldCall())
            {
                ZS_IOnShotGunHelper.Call(Weapon);
            }
        }
    }
    #endregion
    #endregion

    #region Functions
    public override void OnEquipped()
    {
        base.OnEquipped();
        Stop();

        // Stored so OnUnequip can put the helpers back.
        originalHelperParent = barrelHelperObjects.parent;
        barrelHelperObjects.SetParent(Weapon.GunBarrelConstraintTransform.transform);

        // Zeroing the local transform pins the helpers to the barrel constraint's origin and
        // orientation, where the line check starts.
        Transform t = barrelHelperObjects.transform;
        t.localPosition = ZS_Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = ZS_Vector3.one;
    }

    public override void OnUnequip()
    {
        base.OnUnequip();

        // Only restores when a parent was stored, and clearing it stops a second unequip from
        // restoring again.
        if (originalHelperParent != null)
        {
            barrelHelperObjects.SetParent(originalHelperParent);
            originalHelperParent = null;
        }

        // Stops firing and releases every flame reference this weapon holds.
        FireGun(false);
    }

    public override void PreFire()
    {
        base.PreFire();
        FireGun(true);
    }

    public override void FireReleased()
    {
        base.FireReleased();
        FireGun(false);
    }

    private void FireGun(bool fire)
    {
        if (fire)
        {
            flameParticles.Play(true);
            boxCollider.center = targetOffset;
            boxCollider.size = targetSize;
            boxCollider.enabled = true;
        }
        else
        {
            // ResetRefs releases every Enter the container recorded. Clearing affectedTargets then
            // forgets all entries, so the next PreFire starts empty.
            flameContainer.ResetRefs();
            affectedTargets.Clear();

            // StopEmitting lets flames already in the air finish. Stop instead uses
            // StopEmittingAndClear, which removes them at once.
            flameParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            boxCollider.center = Vector3.zero;
            boxCollider.size = Vector3.zero;
            boxCollider.enabled = false;
        }
    }

    private void Stop()
    {
        flameParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    public void CollisionDetection_OnTriggerEnter(ZS_CollisionDetection3D thisObject, Collider other)
    {
        // Uses the faction-filtered lookup, so friendly targets never enter the list. An attitude
        // other than Hostile or Friendly throws.
        ZS_EffectsManager manager = ZS_FlameContainer.GetEffectManagerA(other, Weapon.CharacterControl.GetFaction);

        if (manager == null)
        {
            return;
        }

        affectedTargets.Add(new AffectedTargets(manager));
    }

    public void CollisionDetection_OnTriggerExit(ZS_CollisionDetection3D thisObject, Collider other)
    {
        // Uses the unfiltered lookup. Only managers already in the list are affected.
        ZS_EffectsManager manager = ZS_FlameContainer.GetEffectManagerB(other);

        if (manager == null)
        {
            return;
        }

        for (int i = 0; i < affectedTargets.Count; i++)
        {
            AffectedTargets _target = affectedTargets[i];

            if (_target.manager == manager)
            {
                if (_target.applied)
                {
                    // Calls Exit only for applied entries, matching the Enter calls made in
                    // LateUpdate.
                    flameContainer.Exit(manager, WeaponInterface.OwnerIdenty);
                }

                // Removes the first matching entry only. A second entry for the same manager
                // stays.
                affectedTargets.RemoveAt(i);
                break;
            }
        }
    }
    #endregion

    #region Functions
    private void GetCollisionTranslate(out ZS_Vector3 centre, out ZS_Vector3 size)
    {
        // Example: range 8 gives centre z 4 and depth 8, so the box spans 0 to 8 forward of its
        // transform. Width and height come from the serialized fields.
        float length = distances[Weapon.CurrentLevel];
        centre = new ZS_Vector3(0f, 0f, length * .5f);
        size = new ZS_Vector3(collisionWidth, collisionHeight, length);
    }
    #endregion

    #region Editor
    protected void OnDrawGizmosSelected()
    {
        if (Weapon.helperBarrelEnd != null)
        {
            ZS_GizmosUtilities.Draw(new Color(0f, 0f, 1f, .25f), Weapon.helperBarrelEnd.position, Weapon.helperBarrelEnd.eulerAngles, () =>
            {
                // Draws the same box at the barrel end, using the current level's range.
                GetCollisionTranslate(out ZS_Vector3 c, out ZS_Vector3 s);
                Gizmos.DrawCube(c, s);
            });
        }
    }
    #endregion

    #region callbacks
    void ZS_IOnWeaponLevelChanged.OnWeaponLevelChanged(PlayerIdentity player, ZS_WeaponBase weapon, int previousLevel, int newLevel)
    {
        ZS_ConnectedPlayerObject owner = Weapon.OwningPlayer;

        if (owner == null)
        {
            return;
        }

        // Only reacts to the owner's level change for this weapon's prefab. Flames already applied
        // keep the damage value stored when they entered.
        if (owner.PlayerIdentity == player && weapon == Weapon.OrigPrefab)
        {
            flameContainer.Damage = Damage();
        }
    }
    #endregion

    #region interfaces
    void ZS_IOnEffectManagerDisable.OnEffectManagerDisable(ZS_EffectsManager manager)
    {
        for (int i = 0; i < affectedTargets.Count; i++)
        {
            AffectedTargets _target = affectedTargets[i];

            if (_target.manager == manager)
            {
                if (_target.applied)
                {
                    flameContainer.Exit(manager, WeaponInterface.OwnerIdenty);
                }

                // Removes every entry for this manager, unlike the trigger exit. The i-- keeps the
                // index on the shifted entry.
                affectedTargets.RemoveAt(i--);
            }
        }
    }
    #endregion

}

/// <summary>
/// Applies and releases flame effects on effects managers, keeping two lists in step. Each
/// flameEffects[i] and flameOwners[i] pair records one Enter, so Exit and ResetRefs remove the same
/// index from both.
/// </summary>
[System.Serializable]
public class ZS_FlameContainer
{
    #region properties
    [SerializeField]
    private ZS_PooledParticleSystem fireEffect;
    /// <summary>
    /// Overwritten by Initialise with the weapon's damage.
    /// </summary>
    [SerializeField]
    private float afterBurnDamage = 10f;
    /// <summary>
    /// Seconds a flame effect keeps going after its last reference is released, before it pauses
    /// burning and destroys itself.
    /// </summary>
    [SerializeField]
    private float burnAfterContact = 2f;

    public float Damage
    {
        get
        {
            return damage;
        }

        set
        {
            damage = value;
        }
    }
    #endregion
    #region variables
    private float damage;
    private GameObject owner;
    private ZS_ConnectedPlayerObject ownerPlayer;
    private ZS_DamageModifiers damageModifiers;
    private List<KeyValuePair<ZS_EffectsManager, ZS_FlameEffect>> flameEffects = new List<KeyValuePair<ZS_EffectsManager, ZS_FlameEffect>>();
    private List<PlayerIdentity> flameOwners = new List<PlayerIdentity>();
    #endregion
    #region Functions
    public void Initialise(ZS_ConnectedPlayerObject player, float damage, GameObject owner, ZS_DamageModifiers damageModifiers)
    {
        ownerPlayer = player;
        this.damage = damage;
        this.owner = owner;
        // From here on, the afterburn rate per second equals the hit damage, replacing the
        // serialized value.
        afterBurnDamage = damage;
        this.damageModifiers = damageModifiers;
    }

    public static ZS_EffectsManager GetEffectManagerA(Collider other, ZS_EFaction owningFaction)
    {
        ZS_PhysicsProperties physProperties = other.gameObject.GetComponent<ZS_PhysicsProperties>();

        if(physProperties == null)
        {
            return null;
        }

        bool canAffect = true;
        // A target with no faction is always affected.
        if(physProperties.Faction != null)
        {
            var attitude = physProperties.Faction.GetAttitude(owningFaction);
            switch(attitude)
            {
                // Only Hostile and Friendly are handled. Any other attitude throws
                // NotImplementedException.
                default:
                    throw new System.NotImplementedException(attitude.ToString());
                case ZS_EFactionAttitude.Hostile:
                    canAffect = true;
                    break;
                case ZS_EFactionAttitude.Friendly:
                    canAffect = false;
                    break;
            }
        }

        if(canAffect == false)
        {
            return null;
        }

        return physProperties.EffectsManager;
    }

    public static ZS_EffectsManager GetEffectManagerB(Collider other)
    {
        ZS_PhysicsProperties physProperties = other.gameObject.GetComponent<ZS_PhysicsProperties>();

        return physProperties == null ? null : physProperties.EffectsManager;
    }

    public void CollisionDetection_OnTriggerEnter(Collider other, PlayerIdentity owner, ZS_EFaction owningFaction, float damage)
    {
        ZS_EffectsManager manager = GetEffectManagerA(other, owningFaction);

        if (manager == null)
        {
            return;
        }
        Enter(manager, owner, damage);
    }

    public void Enter(ZS_EffectsManager effectManager, PlayerIdentity owner, float damage)
    {
        ZS_FlameEffect flameEffect;
        // When CanAddEffect refuses, the existing ZS_FlameEffect is fetched and gains another
        // reference below. A reused effect keeps the settings it was created with.
        if (effectManager.CanAddEffect<ZS_FlameEffect>())
        {
            flameEffect = new ZS_FlameEffect(ownerPlayer, afterBurnDamage, burnAfterContact, fireEffect, damageModifiers);
            effectManager.AddEffect(flameEffect);
        }
        else
        {
            flameEffect = effectManager.GetNonStackEffect<ZS_FlameEffect>();
        }
        // Adds one reference and one damage entry. Each Enter is undone by a matching Exit or by
        // ResetRefs.
        flameEffect.Enter(owner, damage);

        KeyValuePair<ZS_EffectsManager, ZS_FlameEffect> keyValue = new KeyValuePair<ZS_EffectsManager, ZS_FlameEffect>(effectManager, flameEffect);
        flameEffects.Add(keyValue);
        // Same index as the pair just added.
        flameOwners.Add(owner);
    }

    public void CollisionDetection_OnTriggerExit(Collider other, PlayerIdentity owner)
    {
        ZS_EffectsManager manager = GetEffectManagerB(other);

        if (manager == null)
        {
            return;
        }
        Exit(manager, owner);
    }

    public void Exit(ZS_EffectsManager effectManager, PlayerIdentity owner)
    {
        // If the manager has no flame effect, or this container never recorded the pair, Exit does
        // nothing.
        ZS_FlameEffect flameEffect = effectManager.GetNonStackEffect<ZS_FlameEffect>();
        if (flameEffect != null)
        {
            KeyValuePair<ZS_EffectsManager, ZS_FlameEffect> keyValue = new KeyValuePair<ZS_EffectsManager, ZS_FlameEffect>(effectManager, flameEffect);
            // IndexOf finds the first entry holding both this manager and this effect.
            int index = flameEffects.IndexOf(keyValue);
            if (index >= 0)
            {
                flameEffect.Exit(owner);
                flameEffects.RemoveAt(index);
                flameOwners.RemoveAt(index);
            }
        }
    }

    public void ResetRefs()
    {
        for (int i = 0; i < flameEffects.Count; i++)
        {
            var pair = flameEffects[i];
            PlayerIdentity entered = flameOwners[i];
            // Releases each recorded Enter on the stored effect directly, without asking the
            // manager for it again. It also removes the first damage entry from the same player,
            // as Exit would.
            pair.Value.Decrement(owner, 1);
            int index = pair.Value.damages.FindIndex(d => d.Key == entered);
            if (index >= 0)
            {
                pair.Value.damages.RemoveAt(index);
            }
        }
        flameEffects.Clear();
        flameOwners.Clear();
    }
    #endregion

    #region Classes
    /// <summary>
    /// A per-target burn effect shared by all flames on one manager. It holds a reference count of
    /// active contacts, a list of per-contact damage rates and an afterburn rate. Update passes
    /// both kinds of burn to the target's ZS_IEffect_Burn effects.
    /// </summary>
    private class ZS_FlameEffect : ZS_EffectsManager.ZS_NonStackEffect
    {
        #region Variables
        private float afterBurnDamage;
        private float burnFor;
        private ZS_DamageModifiers damageModifiers;

        /// <summary>
        /// The time the last reference was released, set in OnRefCountDestroy.
        /// </summary>
        private float startSelfDestroyTime;

        /// <summary>
        /// One entry per Enter, as a player and a damage-per-second value. Exit removes the first
        /// entry for that player.
        /// </summary>
        public List<KeyValuePair<PlayerIdentity, float>> damages = new List<KeyValuePair<PlayerIdentity, float>>();

        private ZS_PooledParticleSystem prefab;

        private ZS_ConnectedPlayerObject owningPlayer;

        public ZS_FlameEffect(ZS_ConnectedPlayerObject player, float _afterBurnDamage, float _burnFor, ZS_PooledParticleSystem _prefab, ZS_DamageModifiers damageModifiers)
        {
            owningPlayer = player;
            afterBurnDamage = _afterBurnDamage;
            burnFor = _burnFor;
            prefab = _prefab;
            this.damageModifiers = damageModifiers;
        }
        #endregion

        public void Enter(PlayerIdentity owner, float damage)
        {
            Increment(null, 1);
            damages.Add(new KeyValuePair<PlayerIdentity, float>(owner, damage));
        }

        public void Exit(PlayerIdentity owner)
        {
            Decrement(null, 1);

            for (int i = 0; i < damages.Count; i++)
            {
                if (damages[i].Key == owner)
                {
                    damages.RemoveAt(i);
                    break;
                }
            }
        }

        public override void End()
        {
            base.End();
            // Ending stops burning outright, whereas self-destruct after burnFor pauses it
            // instead.
            sPauseBurningHelper.SetStop();
            ForEach<Effects.ZS_IEffect_Burn>(sPauseBurningHelper);
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            float amount = 0f;
            // Direct burn happens only while referenced, and only entries whose player IsCurrent
            // count. Example: entries 20 and 30 at 0.02 s give 1.0 this frame.
            if (RefCount > 0)
            {
                foreach (KeyValuePair<PlayerIdentity, float> keyValue in damages)
                {
                    if (keyValue.Key.IsCurrent)
                    {
                        amount += keyValue.Value;
                    }
                }
                amount *= deltaTime;
                sDamageHelper.SetDirect(owningPlayer, amount, prefab, damageModifiers);
                ForEach<Effects.ZS_IEffect_Burn>(sDamageHelper);
            }

            // Afterburn applies every frame, in contact or not. Example: 10 per second at 0.02 s
            // gives 0.2.
            amount = afterBurnDamage * deltaTime;

            if (amount > 0)
            {
                sDamageHelper.SetAfter(owningPlayer, amount, damageModifiers);
                ForEach<Effects.ZS_IEffect_Burn>(sDamageHelper);
            }

            if (shouldDestroy)
            {
                // Example: with burnFor 2 and the last reference released at 5 s, the effect
                // pauses burning and destroys itself on the first Update after 7 s, unless
                // OnRefCountRevive has cleared shouldDestroy first.
                if(Time.time > startSelfDestroyTime + burnFor)
                {
                    sPauseBurningHelper.SetPause();
                    ForEach<Effects.ZS_IEffect_Burn>(sPauseBurningHelper);
                    DestroySelf();
                }
            }
        }

        /// <summary>
        /// Static and shared by every flame effect, so each use sets its mode just before the
        /// ForEach call.
        /// </summary>
        private static readonly PauseBurningHelper sPauseBurningHelper = new PauseBurningHelper();
        private static readonly DamageHelper sDamageHelper = new DamageHelper();

        #region Functions
        protected override void OnRefCountDestroy()
        {
            shouldDestroy = true;
            startSelfDestroyTime = Time.time;
        }

        protected override void OnRefCountRevive()
        {
            shouldDestroy = false;
        }
        #endregion
        
        #region Keep Public Declarations
        /// <summary>
        /// Calls PauseBurning or StopBurning on each burn effect, depending on whether SetPause or
        /// SetStop was called last.
        /// </summary>
        private class PauseBurningHelper : ZS_EffectsManager.ZS_Effect.ForeachHelper<Effects.ZS_IEffect_Burn>
        {
            private bool isPausing;

            public void SetPause()
            {
                isPausing = true;
            }

            public void SetStop()
            {
                isPausing = false;
            }

            void ZS_EffectsManager.ZS_Effect.ForeachHelper<Effects.ZS_IEffect_Burn>.Call(Effects.ZS_IEffect_Burn effect)
            {
                if (isPausing)
                {
                    effect.PauseBurning();
                }
                else
                {
                    effect.StopBurning();
                }
            }
        }

        /// <summary>
        /// Carries one damage call to each burn effect: BurnDirect with the prefab after SetDirect,
        /// or AfterBurn after SetAfter.
        /// </summary>
        private class DamageHelper : ZS_EffectsManager.ZS_Effect.ForeachHelper<Effects.ZS_IEffect_Burn>
        {
            private ZS_ConnectedPlayerObject player;
            private float damage;
            private ZS_PooledParticleSystem prefab;
            private ZS_DamageModifiers damageModifiers;
            private bool isDirect;

            internal void SetDirect(ZS_ConnectedPlayerObject player, float damage, ZS_PooledParticleSystem prefab, ZS_DamageModifiers damageModifiers)
            {
                this.player = player;
                this.damage = damage;
                this.prefab = prefab;
                this.damageModifiers = damageModifiers;
                this.isDirect = true;
            }

            /// <summary>
            /// Leaves prefab as it was last set. The AfterBurn path doesn't read it.
            /// </summary>
            internal void SetAfter(ZS_ConnectedPlayerObject player, float damage, ZS_DamageModifiers damageModifiers)
            {
                this.player = player;
                this.damage = damage;
                this.damageModifiers = damageModifiers;
                this.isDirect = false;
            }

            void ZS_EffectsManager.ZS_Effect.ForeachHelper<Effects.ZS_IEffect_Burn>.Call(Effects.ZS_IEffect_Burn effect)
            {
                if (isDirect)
                {
                    effect.BurnDirect(player, damage, prefab, damageModifiers);
                }
                else
                {
                    effect.AfterBurn(player, damage, damageModifiers);
                }
            }
        }
        #endregion
    }
    #endregion
}
