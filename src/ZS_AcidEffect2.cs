/*
 * Applies acid damage to anything that enters the pooled effect's trigger volume. Enter and exit
 * events from a child collision detector go to a serialised container, which finds or creates one
 * acid effect on the touched object's effects manager and counts this source against it. While
 * that effect runs, its Update pushes per-frame damage to every ZS_IEffect_Acid receiver.
 * Disabling the pool object releases every reference the container still holds, so pooled reuse
 * starts clean. Create must run after spawning to set the range, the lifetime, the owner and the
 * ground decal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZS_AcidEffect2 : ZS_PoolObject, ZS_IOnTriggerEnter3D, GlobalCallbackSystem.CallbackInterface, ZS_IOnTriggerExit3D
{
	/// <summary>
	/// Tracks which acid effects this source is counted in, so each Increment can be matched by a
	/// Decrement on exit or on reset.
	/// </summary>
	[ Serializable ]
	public class ZS_AcidContainer
	{
		// Fields
		private float damage;
		private GameObject owner;
		private ZS_ConnectedPlayerObject ownerPlayer;
		/// <summary>
		/// Holds one entry per enter. An object that enters twice without leaving appears twice and
		/// is decremented twice by ResetRefs.
		/// </summary>
		private List <ZS_AcidEffect> acidEffects = new List < ZS_AcidEffect > ();

		// Methods
		public void Initialise ( ZS_ConnectedPlayerObject ownerPlayer, float damage, GameObject owner )
		{
			this.ownerPlayer = ownerPlayer;
			this.damage = damage;
			this.owner = owner;
		}

		/// <summary>
		/// Objects without ZS_PhysicsProperties or an effects manager are ignored. When the effect
		/// is not stackable and already exists, the existing instance is reused instead of adding a
		/// second one, and this owner is counted on it.
		/// </summary>
		public void CollisionDetection_OnTriggerEnter ( ZS_CollisionDetection3D thisObject, Collider other )
		{
			ZS_PhysicsProperties _physicsProperties = other.gameObject.GetComponent<ZS_PhysicsProperties> ();

			if ( _physicsProperties != null && _physicsProperties.EffectsManager != null ) {
				ZS_AcidEffect _effect;

				if ( _physicsProperties.EffectsManager.CanAddEffect<ZS_AcidEffect> () ) {
					_effect = new ZS_AcidEffect ( ownerPlayer, damage );
					_physicsProperties.EffectsManager.AddEffect ( _effect );
				} else {
					_effect = _physicsProperties.EffectsManager.GetNonStackEffect<ZS_AcidEffect> ();
				}


				// Increment is called for new and reused effects alike, so every source in contact
				// is counted on the same shared effect.
				_effect.Increment ( owner );
				acidEffects.Add ( _effect );
			}
		}

		public void CollisionDetection_OnTriggerExit ( ZS_CollisionDetection3D thisObject, Collider other )
		{
			ZS_PhysicsProperties _physicsProperties = other.gameObject.GetComponent<ZS_PhysicsProperties> ();

			if ( _physicsProperties != null && _physicsProperties.EffectsManager != null ) {
				ZS_AcidEffect _effect = _physicsProperties.EffectsManager.GetNonStackEffect<ZS_AcidEffect> ();

				_effect.Decrement ( owner );
				// Remove drops only the first matching entry, which keeps the list in step when
				// the same effect was added more than once.
				acidEffects.Remove ( _effect );
			}
		}

		/// <summary>
		/// Called from OnDisable so a despawned pool object stops counting on effects it was still
		/// touching. Clearing afterwards stops a later reset from decrementing the same effects a
		/// second time.
		/// </summary>
		public void ResetRefs ()
		{
			foreach ( ZS_AcidEffect _effect in acidEffects ) {
				_effect.Decrement ( owner );
			}
			acidEffects.Clear ();
		}

		[ Serializable ]
		private class ZS_AcidEffect : ZS_EffectsManager.ZS_NonStackEffect
		{
			/// <summary>
			/// The helpers are static and shared by every acid effect. Each caller sets their
			/// fields and passes them to ForEach within the same method, before any other effect
			/// can overwrite those values.
			/// </summary>
			private static readonly AcidStartHelper sStartHelper = new AcidStartHelper ();
			private static readonly AcidEndHelper sEndHelper = new AcidEndHelper ();
			private static readonly AcidUpdateHelper sUpdateHelper = new AcidUpdateHelper ();

			private float acidDamage;
			private ZS_ConnectedPlayerObject owningPlayer;

			// Methods
			public ZS_AcidEffect ( ZS_ConnectedPlayerObject owningPlayer, float acidDamage )
			{
				this.owningPlayer = owningPlayer;
				this.acidDamage = acidDamage;
			}

			public override void Start ( ZS_EffectsManager _ownedManager )
			{
				base.Start ( _ownedManager );

				sStartHelper.Set ( owningPlayer );
				ForEach ( sStartHelper );
			}

			public override void End ()
			{
				base.End ();

				sEndHelper.Set ( owningPlayer );
				ForEach ( sEndHelper );
			}

			public override void Update ( float deltaTime )
			{
				base.Update ( deltaTime );

				// Damage is scaled by frame time so acidDamage is a per-second rate: 10 at a 0.02
				// s frame gives 0.2 this frame.
				float _damage = acidDamage * deltaTime;

				// The wave modifiers are additive increases turned into multipliers: an increase
				// of 0.25 is passed as 1.25.
				sUpdateHelper.Set ( owningPlayer, _damage, 1 + ZS_WaveSystemClient.GetCharacterModifierIncrease (), 1 + ZS_WaveSystemClient.GetBuildingModifierIncrease () );
				ForEach ( sUpdateHelper );
			}

			// Nested Types
			private class AcidStartHelper : ForeachHelper<Effects.ZS_IEffect_Acid> {
				// Fields
				private ZS_ConnectedPlayerObject owningPlayer;

				// Methods
				public void Set ( ZS_ConnectedPlayerObject owningPlayer )
				{
					this.owningPlayer = owningPlayer;
				}

				void ForeachHelper<Effects.ZS_IEffect_Acid>.Call ( Effects.ZS_IEffect_Acid effect )
				{
					effect.AcidDamageStarted ( owningPlayer );
				}
			}

			private class AcidEndHelper : ForeachHelper<Effects.ZS_IEffect_Acid> {
				// Fields
				private ZS_ConnectedPlayerObject owningPlayer;

				// Methods
				public void Set ( ZS_ConnectedPlayerObject owningPlayer )
				{
					this.owningPlayer = owningPlayer;
				}

				void ForeachHelper<Effects.ZS_IEffect_Acid>.Call ( Effects.ZS_IEffect_Acid effect )
				{
					effect.AcidDamageEnded ( owningPlayer );
				}
			}

			private class AcidUpdateHelper : ForeachHelper<Effects.ZS_IEffect_Acid> {
				// Fields
				private ZS_ConnectedPlayerObject player;
				private float damage;
				private float modifierCharacter;
				private float modifierBuilding;

				// Methods
				public void Set ( ZS_ConnectedPlayerObject player, float damage, float modifierCharacter, float modifierBuilding )
				{
					this.player = player;
					this.damage = damage;
					this.modifierCharacter = modifierCharacter;
					this.modifierBuilding = modifierBuilding;
				}

				void ForeachHelper<Effects.ZS_IEffect_Acid>.Call ( Effects.ZS_IEffect_Acid effect )
				{
					effect.AcidDamage ( player, damage, modifierCharacter, modifierBuilding );
				}
			}
		}
	}

	// Methods
	protected override void Awake ()
	{
		base.Awake ();

		// Only active children are searched. The trigger detector must be an active child when
		// Awake runs, or the Register calls have no target.
		GetComponentInChildren ( out collisionDetection, false );

		collisionDetection.callbackSystem_TriggerEnter.Register ( this );
		collisionDetection.callbackSystem_TriggerExit.Register ( this );
	}

	protected override void OnValidate ()
	{
		base.OnValidate ();
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();

		acidContainer.ResetRefs ();
	}

	public void Create ( ZS_ConnectedPlayerObject player, float acidRange, float effectDuration, float damage )
	{
		this.acidRange = acidRange;
		this.effectDuration = effectDuration;
		this.damage = damage;

		// The lifetime is set before the connection check, so when offline the object still
		// expires but deals no damage and spawns no decal.
		SetLife ( effectDuration );

		if ( !PlatformIntegrationBase.Matchmaking.IsConnected ) {
			return;
		}

		parent.localScale = new ZS_Vector3 ( acidRange );

		acidContainer.Initialise ( player, damage, gameObject );

		Vector3 _position = transform.position;
		// The decal is placed 0.1 below the smoothed terrain height under the effect, which keeps
		// it from sitting exactly on the ground surface.
		_position.y = SingletonBase<ZS_HeightInformation>.Instance.GetTerrainHeightSmooth ( _position.x, _position.z ) - 0.1f;
		ZS_PooledRFX4ShaderFloatCurve _groundEffect = ZS_GlobalPoolingSystem.SpawnPrefab<ZS_PooledRFX4ShaderFloatCurve> ( groundEffect, _position, Quaternion.identity );
		Transform _groundEffectTransform = _groundEffect.transform;
		// Only the horizontal axes take the range, so the decal's own vertical scale from the
		// prefab is kept.
		_groundEffectTransform.localScale = new Vector3 ( this.acidRange, _groundEffectTransform.localScale.y, this.acidRange );
		_groundEffect.SetLife ( effectDuration );
	}

	public void CollisionDetection_OnTriggerEnter ( ZS_CollisionDetection3D thisObject, Collider other )
	{
		acidContainer.CollisionDetection_OnTriggerEnter ( thisObject, other );
	}

	public void CollisionDetection_OnTriggerExit ( ZS_CollisionDetection3D thisObject, Collider other )
	{
		acidContainer.CollisionDetection_OnTriggerExit ( thisObject, other );
	}

	// Fields
	[ SerializeField ]
	private ZS_AcidContainer acidContainer;

	[ SerializeField ]
	private ZS_PooledRFX4ShaderFloatCurve groundEffect;

	[ SerializeField ]
	private Transform parent;

	/// <summary>
	/// Modified by the Create parameter
	/// </summary>
	private float acidRange;

	/// <summary>
	/// Modified by the Create parameter
	/// </summary>
	private float effectDuration;

	/// <summary>
	/// Modified by the Create parameter
	/// </summary>
	private float damage;

	private ZS_CollisionDetection3D collisionDetection;
}
