using UnityEngine;
using System.Collections.Generic;

using Effects;

/// <summary>
/// Grows a damage trigger over its life and gives each damageable collider inside it a shared acid
/// damage effect.
/// </summary>
[System.Obsolete]
public class ZS_AcidCloud : ZS_PoolObject, ZS_IOnTriggerEnter3D, GlobalCallbackSystem.CallbackInterface, ZS_IOnTriggerExit3D
{ 

    [SerializeField]
    private ZS_CollisionDetection3D     damageCloud;

    [SerializeField]
    private AnimationCurve              cloudSize;

    private float                       cloudRange;
    private float                       cloudDamagePerSecond;
    private float                       cloudFadeTime;

    private float                       creationTime;
    
    private ZS_ConnectedPlayerObject    player;

    private List<Collider>              insideColliders = new List<Collider>();

    protected void Update()
    {
        // the position is the same as the owner
        // the rotation is the same as the owner
        // the scale is simply a update change based on the length of existance

        float scale = cloudSize.Evaluate((Time.time - creationTime) / Life);

        scale *= cloudRange;

        transform.localScale = new ZS_Vector3(scale);
    }

    public override void OnRevive()
    {
        base.OnRevive();

        // Trigger callbacks are registered on revive and unregistered on kill, so pooled clouds
        // that are inactive receive none.
        damageCloud.callbackSystem_TriggerEnter.Register(this);
        damageCloud.callbackSystem_TriggerExit.Register(this);
    }

    public override void OnKill()
    {
        base.OnKill();

        foreach (Collider inside in insideColliders.ToArray())
        {
            if (inside != null)
                CollisionDetection_OnTriggerExit(damageCloud, inside);
        }
        insideColliders.Clear();

        damageCloud.callbackSystem_TriggerEnter.Unregister(this);
        damageCloud.callbackSystem_TriggerExit.Unregister(this);
    }

    public void Initialise(
        ZS_ConnectedPlayerObject    player,
        float                       range,
        float                       life,
        float                       damagePerSecond,
        float                       fadeTime)
    {
        this.player                 = player;
        // The creation time is set here too; Update divides the age by this life, so a life of
        // zero gives a division by zero.
        SetLife(life);
        this.creationTime           = Time.time;
        this.cloudRange             = range;
        this.cloudDamagePerSecond   = damagePerSecond;
        this.cloudFadeTime          = fadeTime;
        return;
    }

    public void CollisionDetection_OnTriggerEnter(ZS_CollisionDetection3D thisObject, Collider other)
    {
        // if the gameObject has the right effects then we apply the damage
        // otherwise we must add an effect
        ZS_PhysicsProperties physics = other.GetComponent<ZS_PhysicsProperties>();

        if (physics != null && physics.EffectsManager)
        {
            insideColliders.Add(other);

            // add the effect
            if (physics.EffectsManager.CanAddEffect<ZS_AcidCloudDamage_Effect>())
            {
                ZS_AcidCloudDamage_Effect temp = new ZS_AcidCloudDamage_Effect(player, cloudDamagePerSecond, cloudFadeTime);

                physics.EffectsManager.AddEffect(temp);
            }
            else
            {
                // get the effect and increase the ref count
                ZS_AcidCloudDamage_Effect effect = physics.EffectsManager.GetNonStackEffect<ZS_AcidCloudDamage_Effect>();

                ++effect.RefCount;
            }
        }
    }

    public void CollisionDetection_OnTriggerExit(ZS_CollisionDetection3D thisObject, Collider other)
    {
        ZS_PhysicsProperties physics = other.GetComponent<ZS_PhysicsProperties>();

        if (physics != null && physics.EffectsManager)
        {
            if (!insideColliders.Remove(other))
                return;

            // decrease the ref count
            ZS_AcidCloudDamage_Effect effect = physics.EffectsManager.GetNonStackEffect<ZS_AcidCloudDamage_Effect>();

            // A count reaching zero starts the fade rather than removing the effect at once. A
            // target switched off inside the cloud has lost its effects already.
            if (effect != null)
                --effect.RefCount;
        }
    }

    private class ZS_AcidCloudDamage_Effect : ZS_EffectsManager.ZS_Effect
    {
        private float                       damage;

        private float                       fadeTime;

        private       float                 startSelfDestroyTime;

        public bool                         shouldDestroy;

        private ZS_ConnectedPlayerObject    player;

        public int  RefCount
        {
            get { return refCount; }
            // Reaching zero begins the fade timer; any later rise above zero cancels a pending
            // fade.
            set
            {
                refCount = value;

                // If the effect is no longer being used then
                if (refCount == 0)
                {
                    // Start the fade
                    StartFade();
                }
                else if (shouldDestroy == true)
                {
                    // Otherwise reset the
                    shouldDestroy = false;
                    startSelfDestroyTime = 0f;
                }
            }
        }

        /// <summary>
        /// Starts at 1 to count the entering trigger that creates the effect.
        /// </summary>
        private int                         refCount = 1;

        public                              ZS_AcidCloudDamage_Effect(ZS_ConnectedPlayerObject player, float _damage, float _fadeTime) : base(allowMultipleInstances: false)
        {
            this.player = player;
            damage          = _damage;
            fadeTime        = _fadeTime;
        }
        
        public override void Start(ZS_EffectsManager _ownedManager)
        {
            base.Start(_ownedManager);
        }

        public override void End()
        {
            base.End();
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            // only accepts one at a time
            ForEach<ZS_IEffect_TakeDamage>(effect => effect.TakeDamageFromEffect(player, damage * deltaTime, EDamageType.Acid, EAttackType.Buffered, false));

            // check to see if were going to remove oneself
            if (shouldDestroy == true && Time.time > startSelfDestroyTime + fadeTime)
            {
                DestroySelf();
            }
        }

        private void StartFade()
        {
            shouldDestroy = true;
            startSelfDestroyTime = Time.time;
        }
    }
}
