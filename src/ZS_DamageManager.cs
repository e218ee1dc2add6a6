/*
 * Routes all damage, healing and armour-replenish requests through the host and mirrors the
 * results to the other peers. Direct damage is applied at once on the host or sent to it, while
 * buffered damage is summed per key in one of two dictionaries and flushed once per network tick
 * as a single batched message. Clients send to the host; the host applies the change and
 * rebroadcasts it with the resulting health and armour fractions. Receivers then clamp to those
 * fractions instead of re-simulating. Every handler resolves instance IDs back to objects and
 * drops the request when the target is missing, has no ZS_Health or is already dead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Single shared instance: the buffers and the message handlers live here, so every damage call in
/// the process goes through one object.
/// </summary>
public class ZS_DamageManager : Singleton<ZS_DamageManager>
{
	/// <summary>
	/// Reads the networked behaviour through the cached lookup built in the constructor; every send
	/// and handler registration goes through it.
	/// </summary>
	public ZS_StaticNetworkedMonoBehaviour NetworkedBehaviour => networkedBehaviour.GetComponent;
	[SerializeField, HideInInspector] CachedComponent<ZS_StaticNetworkedMonoBehaviour> networkedBehaviour;

	/// <summary>
	/// Client-side buffer of buffered damage bound for the host, keyed so that hits with identical
	/// target, player, direction, type, owner and reward flag are summed into one entry; emptied
	/// every network tick.
	/// </summary>
	private Dictionary<BufferedDamageKey, BufferedDamageValueHost> bufferedDamage_Host = new Dictionary<BufferedDamageKey, BufferedDamageValueHost>();
	/// <summary>
	/// Host-side buffer of applied buffered damage waiting to be rebroadcast to every other peer,
	/// carrying the health and armour fractions left after the hit; emptied every network tick.
	/// </summary>
	private Dictionary<BufferedDamageKey, BufferedDamageValueClient> bufferedDamage_AllExceptCurrent = new Dictionary<BufferedDamageKey, BufferedDamageValueClient>();

	public ZS_DamageManager()
	{
		// Creates the lookup for a ZS_StaticNetworkedMonoBehaviour sourced locally (kLocal) from
		// this object.
		networkedBehaviour = new CachedComponent<ZS_StaticNetworkedMonoBehaviour>( this, ESourceOfCachedComponent.kLocal, true, true, false, false );
	}

	protected override void OnAwake()
	{
		base.OnAwake();

		// Each message type is bound to the matching OnMessage overload, which the compiler picks
		// from the generic argument; a type that is never registered here is never delivered to
		// its handler.
		ZS_StaticNetworkedMonoBehaviour networkedBehaviour = NetworkedBehaviour;
		networkedBehaviour.Register<DamageObjectClientMessage>( EInstancedGameMessages.DamageManager_DamageObjectClient, OnMessage );
		networkedBehaviour.Register<DamageObjectHostMessage>( EInstancedGameMessages.DamageManager_DamageObjectHost, OnMessage );
		networkedBehaviour.Register<HealObjectMessage>( EInstancedGameMessages.DamageManager_HealObject, OnMessage );
		networkedBehaviour.Register<ReplenishArmourMessage>( EInstancedGameMessages.DamageManager_ReplenishArmour, OnMessage );
		networkedBehaviour.Register<DamageObjectBufferedClientMessage>( EInstancedGameMessages.DamageManager_DamageObjectBufferedClient, OnMessage );
		networkedBehaviour.Register<DamageObjectBufferedHostMessage>( EInstancedGameMessages.DamageManager_DamageObjectBufferedHost, OnMessage );
		networkedBehaviour.Register<SetObjectHealthPercMessage>( EInstancedGameMessages.DamageManager_SetObjectHealthPerc, OnMessage );

		// Hooks the per-tick flush, so buffered damage leaves at most once per network tick rather
		// than once per hit.
		networkedBehaviour.NetworkTickUpdateRegister( NetworkTickUpdate );
	}

	private void NetworkTickUpdate()
	{
		DoBufferedDamage();
	}

	/// <summary>
	/// Sends whatever each buffer holds as one pooled message and then clears the buffer. Clearing
	/// happens even when ShouldSendMessages is false, so damage buffered while sending is off is
	/// dropped, not carried into a later tick.
	/// </summary>
	private void DoBufferedDamage()
	{
		if ( bufferedDamage_Host.Count > 0 )
		{
			if ( PlatformIntegrationBase.Matchmaking.ShouldSendMessages )
			{
				// Pooled instance; Set rebuilds its lists from the dictionary, so nothing from a
				// previous use survives.
				DamageObjectBufferedHostMessage message = ObjectPoolingSystem.GetInstance<DamageObjectBufferedHostMessage>();
				message.Set( bufferedDamage_Host );

				NetworkedBehaviour.SendNetworkMessage( PlatformIntegration_Networking.ESendTo.kHost, message );
			}

			bufferedDamage_Host.Clear();
		}

		if ( bufferedDamage_AllExceptCurrent.Count > 0 )
		{
			if ( PlatformIntegrationBase.Matchmaking.ShouldSendMessages )
			{
				DamageObjectBufferedClientMessage message = ObjectPoolingSystem.GetInstance<DamageObjectBufferedClientMessage>();
				message.Set( bufferedDamage_AllExceptCurrent );

				NetworkedBehaviour.SendNetworkMessage( PlatformIntegration_Networking.ESendTo.kAllExceptThis, message );
			}

			bufferedDamage_AllExceptCurrent.Clear();
		}
	}

	/// <summary>
	/// Runs on non-host peers for a batch rebroadcast by the host: each entry is expanded back
	/// through the shared player and direction tables and applied by clamping to the host's
	/// fractions.
	/// </summary>
	private void OnMessage( DamageObjectBufferedClientMessage message )
	{
		foreach ( DamageObjectBufferedClientMessage.SubMessage subMessage in message.subMessages )
		{
			// Indices come off the wire, so an entry pointing past either table is skipped rather
			// than throwing; for example PlayerIndex 2 with only two players decoded is ignored.
			if ( subMessage.PlayerIndex >= message.players.Count || subMessage.DirectionIndex >= message.directions.Count )
				continue;

			PlayerIdentity player = message.players[subMessage.PlayerIndex];
			CompressedVector3 direction = message.directions[subMessage.DirectionIndex];
			TakeDamageNetworkedClient( subMessage.Health, player, subMessage.Damage, subMessage.TargetHealthPerc, subMessage.ArmourAffected, subMessage.TargetArmourPerc, direction.v, subMessage.DamageType, subMessage.DamageOwner, EAttackType.Buffered, subMessage.DistributeReward );
		}
	}

	/// <summary>
	/// Runs on the host for a batch sent by a client; each entry goes through the full host path,
	/// which also queues it for rebroadcast.
	/// </summary>
	private void OnMessage( DamageObjectBufferedHostMessage message )
	{
		foreach ( DamageObjectBufferedHostMessage.SubMessage subMessage in message.subMessages )
		{
			if ( subMessage.PlayerIndex >= message.players.Count || subMessage.DirectionIndex >= message.directions.Count )
				continue;

			PlayerIdentity player = message.players[subMessage.PlayerIndex];
			CompressedVector3 direction = message.directions[subMessage.DirectionIndex];
			TakeDamageNetworkedHost( subMessage.Health, player, subMessage.Damage, direction.v, subMessage.DamageType, subMessage.DamageOwner, EAttackType.Buffered, subMessage.DistributeReward );
		}
	}

	/// <summary>
	/// Entry point for dealing damage. On the host it applies immediately and returns whether the
	/// target is dead afterwards. On a client it only sends or buffers the hit and always returns
	/// false, because the result is only known once the host answers.
	/// </summary>
	public bool TakeDamage( ZS_Health health, ZS_ConnectedPlayerObject player, float damage, ZS_Vector3 direction, EDamageType damageType, GameObject ownerObject, EAttackType attackType, bool distributeReward )
	{
		if ( health == null )
		{
			DebugWrapper.LogException( "No health object passed in", DebugWrapper.ErrorSeverity.kLow );
			return false;
		}

		ZS_NetworkedMonoBehaviour healthNetworked = health.GetComponent<ZS_NetworkedMonoBehaviour>();
		if ( healthNetworked == null )
		{
			DebugWrapper.LogException( "The given health object does not have a networked mono behaviour", DebugWrapper.ErrorSeverity.kLow );
			return false;
		}

		// An owner without a networked component cannot be named on the wire, so it is sent as
		// kInvalid and arrives as no owner.
		ZS_NetworkedMonoBehaviour ownerNetworked = ownerObject == null ? null : ownerObject.GetComponent<ZS_NetworkedMonoBehaviour>();
		if ( ownerObject != null && ownerNetworked == null )
			Debug.LogWarning( "The given owner object is not networked, seting this to null", ownerObject );

		// A null player becomes kInvalidPlayerIdentity, which the receiver resolves to no
		// connected player.
		PlayerIdentity playerIdentity = player == null ? PlayerIdentity.kInvalidPlayerIdentity : player.PlayerIdentity;
		ZS_InstanceID ownerID = ownerNetworked != null ? ownerNetworked.InstanceID : (ZS_InstanceID)ZS_InstanceID.kInvalid;

		switch ( attackType )
		{
			case EAttackType.Direct:
			{
				// The host is the authority, so it skips the network round trip and applies the
				// hit directly.
				if ( PlatformIntegrationBase.Matchmaking.AreWeHost )
					return TakeDamageNetworkedHost( healthNetworked.InstanceID, playerIdentity, damage, direction, damageType, ownerID, EAttackType.Direct, distributeReward );

				// The client does not touch local health here; the change arrives later through
				// the host's DamageObjectHostMessage.
				DamageObjectClientMessage message = ObjectPoolingSystem.GetInstance<DamageObjectClientMessage>();
				message.Set( healthNetworked.InstanceID, playerIdentity, damage, direction, damageType, ownerID, distributeReward );
				NetworkedBehaviour.SendNetworkMessage( PlatformIntegration_Networking.ESendTo.kHost, message );
				break;
			}

			case EAttackType.Buffered:
			{
				if ( PlatformIntegrationBase.Matchmaking.AreWeHost )
					return TakeDamageNetworkedHost( healthNetworked.InstanceID, playerIdentity, damage, direction, damageType, ownerID, EAttackType.Buffered, distributeReward );

				// Repeated identical hits in one tick collapse into one entry: three 10-damage
				// hits with the same key become one entry with damage 30.
				BufferedDamageKey key = new BufferedDamageKey( healthNetworked.InstanceID, playerIdentity, (Vector3)direction, damageType, ownerID, distributeReward );
				BufferedDamageValueHost value = new BufferedDamageValueHost( damage );
				BufferedDamageValueHost existing;
				// The order of the sum does not matter here, since BufferedDamageValueHost carries
				// only damage.
				if ( bufferedDamage_Host.TryGetValue( key, out existing ) )
					bufferedDamage_Host[key] = value + existing;
				else
					bufferedDamage_Host[key] = value;
				break;
			}

			default:
				// Any attack type other than Direct or Buffered is rejected with an exception.
				throw new ArgumentException( attackType.ToString() );
		}

		// Reached only on the client paths, where the outcome is not yet known.
		return false;
	}

	/// <summary>
	/// Host handler for a single direct hit from a client; it applies the hit and rebroadcasts it
	/// through the host path.
	/// </summary>
	private void OnMessage( DamageObjectClientMessage message )
	{
		TakeDamageNetworkedHost( message.Health, message.Player, message.Damage, message.Direction, message.DamageType, message.DamageOwner, EAttackType.Direct, message.DistributeReward );
	}

	/// <summary>
	/// Client handler for a single direct hit already applied by the host.
	/// </summary>
	private void OnMessage( DamageObjectHostMessage message )
	{
		TakeDamageNetworkedClient( message.Health, message.Player, message.Damage, message.TargetHealthPerc, message.ArmourAffected, message.TargetArmourPerc, message.Direction, message.DamageType, message.DamageOwner, EAttackType.Direct, message.DistributeReward );
	}

	/// <summary>
	/// Shared first step of both apply paths: it turns wire IDs back into objects. It returns
	/// false, with the out values left null, when the target ID is unknown, has no ZS_Health or is
	/// already dead. The player and owner outputs may stay null even on success.
	/// </summary>
	private bool TakeDamageNetworkedCommon( ZS_InstanceID messageHealth, PlayerIdentity messagePlayer, ZS_InstanceID messageDamageOwner, out ZS_Health health, out ZS_ConnectedPlayerObject player, out GameObject ownerObject )
	{
		health = null;
		player = null;
		ownerObject = null;

		ZS_NetworkedMonoBehaviour networkedObject = ZS_NetworkComponentContainer.GetNetworkedObject( messageHealth );
		if ( networkedObject == null )
			return false;

		health = networkedObject.GetComponent<ZS_Health>();
		if ( health == null )
		{
			DebugWrapper.LogException( string.Format( "The given network object doesn't have the health component, something has gone wrong, id={0}, paths=[{1}], count={2}", messageHealth, ZS_NetworkComponentContainer.GetNetworkedObjectPaths( messageHealth ), ZS_NetworkComponentContainer.GetNetworkedObjectCount( messageHealth ) ), DebugWrapper.ErrorSeverity.kLow );
			return false;
		}

		// A dead target takes no further damage, which also stops a late or duplicate message from
		// hitting it again.
		if ( health.IsDead )
			return false;

		// A player who is no longer connected resolves to null; the damage is still applied, just
		// without a player.
		ZS_GameManagerClient.ConnectedPlayer connectedPlayer = ZS_GameManagerClient.Instance.GetConnectedPlayer( messagePlayer );
		if ( connectedPlayer != null )
			player = connectedPlayer.connectedPlayer.player;

		// The owner is looked up only for a valid ID; an unknown ID leaves ownerObject null.
		if ( messageDamageOwner != (ZS_InstanceID)ZS_InstanceID.kInvalid )
		{
			ZS_NetworkedMonoBehaviour ownerNetworked = ZS_NetworkComponentContainer.GetNetworkedObject( messageDamageOwner );
			ownerObject = ownerNetworked == null ? null : ownerNetworked.gameObject;
		}

		return true;
	}

	/// <summary>
	/// Authoritative apply: it changes health locally and, when this peer is the host and sending
	/// is on, forwards the result to everyone else. The message form follows attackType. Returns
	/// true when the hit left the target dead, and false when it was not applied.
	/// </summary>
	private bool TakeDamageNetworkedHost( ZS_InstanceID messageHealth, PlayerIdentity messagePlayer, float messageDamage, ZS_Vector3 messageDirection, EDamageType messageDamageType, ZS_InstanceID messageDamageOwner, EAttackType attackType, bool distributeReward )
	{
		ZS_Health health;
		ZS_ConnectedPlayerObject player;
		GameObject ownerObject;

		if ( !TakeDamageNetworkedCommon( messageHealth, messagePlayer, messageDamageOwner, out health, out player, out ownerObject ) )
			return false;

		// Health is changed before the fractions are read below, so the rebroadcast carries the
		// state after this hit.
		health.TakeDamageNetworked( player, messageDamage, messageDirection, messageDamageType, ownerObject, new OnHealthChangeInfo( attackType, distributeReward ) );

		PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
		if ( matchmaking.AreWeHost && matchmaking.ShouldSendMessages )
		{
			// Armour fractions are sent only for targets that have armour; otherwise 0 goes out
			// and the flag tells receivers to ignore it.
			bool armourAffected = health.MaxArmour != 0.0f;

			switch ( attackType )
			{
				case EAttackType.Direct:
				{
					DamageObjectHostMessage message = ObjectPoolingSystem.GetInstance<DamageObjectHostMessage>();
					message.Set( messageHealth, messagePlayer, messageDamage, health.HealthPerc, armourAffected, armourAffected ? health.ArmourPerc : 0.0f, messageDirection, messageDamageType, messageDamageOwner, distributeReward );
					NetworkedBehaviour.SendNetworkMessage( PlatformIntegration_Networking.ESendTo.kAllExceptThis, message );
					break;
				}

				case EAttackType.Buffered:
				{
					// Keys are built from the original values, so every client's hits on the same
					// target, player and direction are merged for the rebroadcast too.
					BufferedDamageKey key = new BufferedDamageKey( messageHealth, messagePlayer, (Vector3)messageDirection, messageDamageType, messageDamageOwner, distributeReward );
					BufferedDamageValueClient value = new BufferedDamageValueClient( messageDamage, health.HealthPerc, armourAffected, armourAffected ? health.ArmourPerc : 0.0f );
					BufferedDamageValueClient existing;
					// Existing comes first so the newer value's fractions win: if two hits leave
					// 0.8 and then 0.6 health, the entry ends with the summed damage and 0.6.
					if ( bufferedDamage_AllExceptCurrent.TryGetValue( key, out existing ) )
						bufferedDamage_AllExceptCurrent[key] = existing + value;
					else
						bufferedDamage_AllExceptCurrent[key] = value;
					break;
				}

				default:
					throw new ArgumentException( attackType.ToString() );
			}
		}

		return health.IsDead;
	}

	/// <summary>
	/// Non-authoritative apply: it uses the host's damage plus the fractions it reported, so local
	/// health ends where the host's did despite precision loss on the way.
	/// </summary>
	private void TakeDamageNetworkedClient( ZS_InstanceID messageHealth, PlayerIdentity messagePlayer, float messageDamage, float targetHealthPerc, bool affectArmour, float targetArmourPerc, ZS_Vector3 messageDirection, EDamageType messageDamageType, ZS_InstanceID messageDamageOwner, EAttackType attackType, bool distributeReward )
	{
		ZS_Health health;
		ZS_ConnectedPlayerObject player;
		GameObject ownerObject;

		if ( TakeDamageNetworkedCommon( messageHealth, messagePlayer, messageDamageOwner, out health, out player, out ownerObject ) )
			health.TakeDamageNetworked( player, messageDamage, targetHealthPerc, affectArmour, targetArmourPerc, messageDirection, messageDamageType, ownerObject, new OnHealthChangeInfo( attackType, distributeReward ) );
	}

	/// <summary>
	/// Host heals directly; a client forwards the request to the host and leaves local health alone
	/// until the host broadcasts the result.
	/// </summary>
	public void Heal( ZS_Health health, float healthRate )
	{
		if ( health == null )
		{
			DebugWrapper.LogException( "No health object passed in", DebugWrapper.ErrorSeverity.kLow );
			return;
		}

		if ( PlatformIntegrationBase.Matchmaking.AreWeHost )
		{
			HealNetworked( health, healthRate );
			return;
		}

		// Only the client path needs the networked ID, because it must name the target on the
		// wire.
		ZS_NetworkedMonoBehaviour healthNetworked = health.GetComponent<ZS_NetworkedMonoBehaviour>();
		if ( healthNetworked == null )
		{
			DebugWrapper.LogException( "The given health object does not have a networked mono behaviour", DebugWrapper.ErrorSeverity.kLow );
			return;
		}

		HealObjectMessage message = ObjectPoolingSystem.GetInstance<HealObjectMessage>();
		message.Set( healthNetworked.InstanceID, healthRate );
		NetworkedBehaviour.SendNetworkMessage( PlatformIntegration_Networking.ESendTo.kHost, message );
	}

	/// <summary>
	/// Host handler for a client's heal request; an unknown ID is ignored.
	/// </summary>
	private void OnMessage( HealObjectMessage message )
	{
		ZS_NetworkedMonoBehaviour networkedObject = ZS_NetworkComponentContainer.GetNetworkedObject( message.Health );
		if ( networkedObject == null )
			return;

		ZS_Health health = networkedObject.GetComponent<ZS_Health>();
		if ( health == null )
		{
			DebugWrapper.LogException( "The given network object doesn't have the health component, something has gone wrong", DebugWrapper.ErrorSeverity.kCritical );
			return;
		}

		HealNetworked( health, message.HealRate );
	}

	/// <summary>
	/// Applies a heal and, on the host, broadcasts the resulting fraction so other peers converge.
	/// </summary>
	private void HealNetworked( ZS_Health health, float healthRate )
	{
		// A dead target is healed only when the rate equals MaxHealth exactly: with MaxHealth 100,
		// a rate of 100 revives it and a rate of 99 is ignored.
		if ( !health.IsDead || health.MaxHealth == healthRate )
		{
			health.HealNetworked( healthRate );

			// Peers other than the host stop here; their health is corrected later by
			// SetObjectHealthPercMessage.
			if ( PlatformIntegrationBase.Matchmaking.AreWeHost )
			{
				ZS_NetworkedMonoBehaviour healthNetworked = health.GetComponent<ZS_NetworkedMonoBehaviour>();
				if ( healthNetworked == null )
				{
					DebugWrapper.LogException( "The given health object does not have a networked mono behaviour", DebugWrapper.ErrorSeverity.kLow );
					return;
				}

				SetObjectHealthPercMessage message = ObjectPoolingSystem.GetInstance<SetObjectHealthPercMessage>();
				message.Set( healthNetworked.InstanceID, health.HealthPerc );
				// The absolute fraction is sent instead of the heal amount, so a peer that missed
				// an earlier message still ends up at the same value.
				NetworkedBehaviour.SendNetworkMessage( PlatformIntegration_Networking.ESendTo.kAllExceptThis, message );
			}
		}
	}

	/// <summary>
	/// Client handler that raises health toward the host's fraction.
	/// </summary>
	private void OnMessage( SetObjectHealthPercMessage message )
	{
		ZS_NetworkedMonoBehaviour networkedObject = ZS_NetworkComponentContainer.GetNetworkedObject( message.Health );
		if ( networkedObject == null )
			return;

		ZS_Health health = networkedObject.GetComponent<ZS_Health>();
		if ( health == null )
		{
			DebugWrapper.LogException( "The given network object doesn't have the health component, something has gone wrong", DebugWrapper.ErrorSeverity.kCritical );
			return;
		}

		// Converts the fraction into an amount: MaxHealth 100, fraction 0.75 and current 60 give a
		// heal of 15; a current of 80 gives -5.
		float healAmount = health.MaxHealth * message.HealPerc - health.Health;
		// Health is never lowered by this message; only a shortfall is healed.
		if ( healAmount <= 0.0f )
			return;

		health.HealNetworked( healAmount );
	}

	/// <summary>
	/// Only the host starts a replenish and only while sending is on; on other peers the call does
	/// nothing.
	/// </summary>
	public void ReplenishArmour( ZS_Health health )
	{
		if ( PlatformIntegrationBase.Matchmaking.AreWeHost && PlatformIntegrationBase.Matchmaking.ShouldSendMessages )
		{
			// The networked component is looked up on TargetGameObject, not on the ZS_Health
			// component's own object.
			ZS_NetworkedMonoBehaviour healthNetworked = health.TargetGameObject.GetComponent<ZS_NetworkedMonoBehaviour>();
			if ( healthNetworked == null )
			{
				Debug.LogError( "There is no networked mono behaviour in the target gameobject" );
				return;
			}

			ReplenishArmourMessage message = ObjectPoolingSystem.GetInstance<ReplenishArmourMessage>();
			message.Set( healthNetworked.InstanceID );
			NetworkedBehaviour.SendNetworkMessage( message );
		}
	}

	/// <summary>
	/// Receiving peers resolve the ID and refill the armour; an unknown ID is ignored.
	/// </summary>
	private void OnMessage( ReplenishArmourMessage message )
	{
		ZS_NetworkedMonoBehaviour networkedObject = ZS_NetworkComponentContainer.GetNetworkedObject( message.Health );
		if ( networkedObject == null )
			return;

		ZS_Health health = networkedObject.GetComponent<ZS_Health>();
		if ( health == null )
		{
			DebugWrapper.LogException( "The given network object doesn't have the health component, something has gone wrong", DebugWrapper.ErrorSeverity.kCritical );
			return;
		}

		health.ReplenishArmour();
	}

	#region Preprocessed Network Messages

	/// <summary>
	/// Dictionary key for buffered damage. Every field takes part in equality and hashing, so hits
	/// are merged only when all six fields match. damage is kept out of the key because it is
	/// summed instead.
	/// </summary>
	public struct BufferedDamageKey : IEquatable<BufferedDamageKey>
	{
		public ZS_InstanceID health;
		public PlayerIdentity player;
		public Vector3 direction;
		public EDamageType damageType;
		public ZS_InstanceID ownerID;
		public bool distributeReward;

		public BufferedDamageKey( ZS_InstanceID instanceID, PlayerIdentity playerIdentity, Vector3 direction, EDamageType damageType, ZS_InstanceID ownerID, bool distributeReward )
		{
			health = instanceID;
			player = playerIdentity;
			this.direction = direction;
			this.damageType = damageType;
			this.ownerID = ownerID;
			this.distributeReward = distributeReward;
		}

		/// <summary>
		/// Implemented explicitly; the dictionaries' default comparer finds it through IEquatable,
		/// so merging depends on it.
		/// </summary>
		bool IEquatable<BufferedDamageKey>.Equals( BufferedDamageKey other )
		{
			return Compare( ref other );
		}

		private bool Compare( ref BufferedDamageKey other )
		{
			return health == other.health && player == other.player && direction == other.direction && damageType == other.damageType && ownerID == other.ownerID && distributeReward == other.distributeReward;
		}

		/// <summary>
		/// Mixes each field with the usual multiply-by-23 pattern starting at 17; overflow wraps in
		/// C#'s default unchecked context, so the result may be negative.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 17;
			hash = hash * 23 + health.GetHashCode();
			hash = hash * 23 + player.GetHashCode();
			hash = hash * 23 + direction.GetHashCode();
			hash = hash * 23 + damageType.GetHashCode();
			hash = hash * 23 + ownerID.GetHashCode();
			hash = hash * 23 + distributeReward.GetHashCode();

			return hash;
		}
	}

	// client buffered is for rebroadcasting the data to all other clients, this is so we do one send to the host, and they then send it to all other clients
	public struct BufferedDamageValueClient
	{
		public float damage; // we don't need to send extremely precise values for this

		// we know exactly what the health will be, so we simly need to clamp it to the target health perc, so we don't have to worry about random losses to precision like with doing damage
		public float healthPerc;

		// packed with the armour perc the hit left, clamped to like the health perc
		public bool isArmourAffected;
		public float armourPerc;

		public BufferedDamageValueClient( float damage, float healthPerc, bool isArmourAffected, float armourPerc )
		{
			this.damage = damage;
			this.healthPerc = healthPerc;
			this.isArmourAffected = isArmourAffected;
			this.armourPerc = armourPerc;
		}

		public static BufferedDamageValueClient operator +( BufferedDamageValueClient lhs, BufferedDamageValueClient rhs )
		{
			// Damage is summed, while the fractions are always taken from the right-hand side, so
			// callers must put the newer value on the right.
			return new BufferedDamageValueClient( lhs.damage + rhs.damage, rhs.healthPerc, rhs.isArmourAffected, rhs.armourPerc );
		}
	}

	// host buffered just needs the damage because it does a proper do damage function instead, so it can deal with correct sending etc
	public struct BufferedDamageValueHost
	{
		public float damage;

		public BufferedDamageValueHost( float damage )
		{
			this.damage = damage;
		}

		public static BufferedDamageValueHost operator +( BufferedDamageValueHost lhs, BufferedDamageValueHost rhs )
		{
			// Only damage exists, so addition is symmetric and operand order is irrelevant.
			return new BufferedDamageValueHost( lhs.damage + rhs.damage );
		}
	}

	// on all network simulations except host, to reduce amount of data sent by host, we want to send this using subsections
	// the directions and players are very ideal candidates for this as there tend to be the same data repeatedly (e.g. shotgun damage)
	public class DamageObjectBufferedClientMessage : InstancedGameMessage
	{
		/// <summary>
		/// Precision argument used when TargetHealthPerc is packed; DamageObjectHostMessage reuses
		/// it so both paths quantise health the same way.
		/// </summary>
		public const int kHealthValSize = 16;

		/// <summary>
		/// One merged hit; player and direction are stored as byte indices into the message's
		/// shared tables instead of full values.
		/// </summary>
		public struct SubMessage
		{
			public ZS_InstanceID Health;
			public byte PlayerIndex;
			public float Damage;
			public byte DirectionIndex;
			private byte damageType;
			public ZS_InstanceID DamageOwner;
			public float TargetHealthPerc;
			public bool ArmourAffected;
			public float TargetArmourPerc;
			public bool DistributeReward;

			public EDamageType DamageType
			{
				get { return (EDamageType)damageType; }
				private set { damageType = (byte)value; }
			}

			public void Set( ZS_InstanceID health, byte playerIndex, float damage, float targetHealthPerc, bool armourAffected, float targetArmourPerc, byte directionIndex, EDamageType damageType, ZS_InstanceID owner, bool distributeReward )
			{
				Health = health;
				PlayerIndex = playerIndex;
				Damage = damage;
				TargetHealthPerc = targetHealthPerc;
				ArmourAffected = armourAffected;
				TargetArmourPerc = targetArmourPerc;
				DirectionIndex = directionIndex;
				DamageType = damageType;
				DamageOwner = owner;
				DistributeReward = distributeReward;
			}

			/// <summary>
			/// Used for both writing and reading, so the order of the fields below is the wire
			/// format and must stay the same on both sides.
			/// </summary>
			public void Parse( IMessageInterface parser )
			{
				Health.Parse( parser );
				parser.Serialize( ref DistributeReward, "DistributeReward" );

				// PlayerIndex and damageType are packed with narrow size arguments (3 and 4), and
				// a failed serialize is logged rather than thrown.
				if( !parser.Serialize( ref PlayerIndex, 3, "PlayerIndex" ) )
					DebugWrapper.LogException( string.Format( $"{nameof(PlayerIndex)} failed to write, tried writing {PlayerIndex}" ), DebugWrapper.ErrorSeverity.kLow );

				parser.Serialize( ref Damage, "Damage" );

				if( !parser.Serialize( ref DirectionIndex, "DirectionIndex" ) )
					DebugWrapper.LogException( string.Format( $"{nameof(DirectionIndex)} failed to write, tried writing {DirectionIndex}" ), DebugWrapper.ErrorSeverity.kLow );

				if( !parser.Serialize( ref damageType, 4, "DamageType" ) )
					DebugWrapper.LogException( string.Format( $"{nameof(damageType)} failed to write, tried writing {damageType}" ), DebugWrapper.ErrorSeverity.kLow );

				DamageOwner.Parse( parser );

				// Damage goes over as a 16-bit half float: 123.4 arrives as 123.375. On reading,
				// the half overwrites the value decoded earlier.
				if ( parser.IsWriting )
				{
					ushort half = Mathf.FloatToHalf( Damage );
					parser.Serialize( ref half, "Damage" );
				}
				else
				{
					ushort half = 0;
					parser.Serialize( ref half, "Damage" );
					Damage = Mathf.HalfToFloat( half );
				}
				
				// Packed over 0 to 1 with random rounding, which spreads quantisation error
				// instead of always biasing in one direction.
				parser.Serialize( ref TargetHealthPerc, 0, 1, kHealthValSize, "TargetHealthPerc", ERoundingMethod.kRandom );
				parser.Serialize( ref ArmourAffected, "ArmourAffected" );

				// The armour fraction is present only when the flag is set; the reader relies on
				// the same flag read just before, so the two stay aligned.
				if ( ArmourAffected )
					parser.Serialize( ref TargetArmourPerc, 0, 1, 8, "TargetArmourPerc", ERoundingMethod.kRandom );
			}
		}

		/// <summary>
		/// Table sizes written before the tables so a reader can allocate them; Set fills them with
		/// byte and ushort casts of the list counts.
		/// </summary>
		private byte playersCount;
		private ushort subMessageCount;
		private byte directionsCount;
		public List<PlayerIdentity> players = new List<PlayerIdentity>();
		public List<SubMessage> subMessages = new List<SubMessage>();
		public List<CompressedVector3> directions = new List<CompressedVector3>();

		public DamageObjectBufferedClientMessage() : base( EInstancedGameMessages.DamageManager_DamageObjectBufferedClient )
		{
		}

		/// <summary>
		/// Empties a list and grows its capacity to at least count, so refilling it does not
		/// reallocate in steps.
		/// </summary>
		private static void ClearList<T>( List<T> list, int count )
		{
			list.Clear();

			if ( list.Capacity < count )
				list.Capacity = count;
		}

		/// <summary>
		/// Flattens the buffer into the wire form: each distinct player and direction is stored
		/// once and entries refer to them by index. Two hits on different targets by player P along
		/// direction D give players [P], directions [D] and two entries with indices 0 and 0.
		/// </summary>
		public void Set( Dictionary<BufferedDamageKey, BufferedDamageValueClient> buffer )
		{
			ClearList( subMessages, subMessageCount = (ushort)buffer.Count );
			players.Clear();
			directions.Clear();

			foreach( var kvp in buffer )
			{
				var key = kvp.Key;

				int playerIndex, directionIndex;

				// find the index
				{
					// Linear search; if the loop ends without a break, playerIndex equals the old
					// count, which is exactly the index the new player receives.
					int playerCount = players.Count;
					for( playerIndex = 0; playerIndex < playerCount; playerIndex++ )
					{
						if( players[playerIndex] == key.player )
							break;
					}

					if( playerIndex == playerCount ) // didn't find a match
						players.Add( key.player );

					// Directions are matched as CompressedVector3 entries built from the key
					// direction, so the table holds what will actually be sent.
					CompressedVector3 DirectionEntry = new CompressedVector3( 2 ) { v = key.direction };
					
					int directionCount = directions.Count;
					for ( directionIndex = 0; directionIndex < directionCount; directionIndex++ )
					{
						if( directions[directionIndex] == DirectionEntry )
							break;
					}

					if ( directionIndex == directionCount )
						directions.Add( DirectionEntry );
				}


				SubMessage data = new SubMessage();
				data.Set( kvp.Key.health, (byte) playerIndex, kvp.Value.damage, kvp.Value.healthPerc, kvp.Value.isArmourAffected, kvp.Value.armourPerc, (byte)directionIndex, kvp.Key.damageType, kvp.Key.ownerID, kvp.Key.distributeReward );
				subMessages.Add( data );
			}

			// Counts are taken after the loop because the tables only grow while entries are
			// added.
			playersCount = (byte) players.Count;
			directionsCount = (byte) directions.Count;
		}

		/// <summary>
		/// Serves writing and reading alike: counts first, then directions, players and entries, in
		/// that order on both sides.
		/// </summary>
		protected override void OnParse( IMessageInterface parser )
		{
			base.OnParse( parser );

			parser.Serialize( ref playersCount, "playersCount" );
			parser.Serialize( ref directionsCount, "directionsCount" );
			parser.Serialize( ref subMessageCount, "subMessageCount" );

			// On reading, the lists are refilled with placeholders up to the decoded counts so the
			// loops below can overwrite them by index.
			if ( parser.IsReading )
			{
				ClearList( directions, directionsCount );

				for ( int i = 0; i < directionsCount; ++i )
					directions.Add( new CompressedVector3( 2 ) );

				ClearList( players, playersCount );

				for ( int i = 0; i < playersCount; ++i )
					players.Add( PlayerIdentity.kInvalidPlayerIdentity );

				ClearList( subMessages, subMessageCount );

				for ( int i = 0; i < subMessageCount; ++i )
					subMessages.Add( new SubMessage() );
			}

			// Elements are value types, so each is copied out, parsed and written back; parsing
			// the copy alone would leave the list unchanged.
			for ( int i = 0; i < directionsCount; ++i )
			{
				var direction = directions[i];
				direction.Parse( parser );
				directions[i] = direction;
			}

			for ( int i = 0; i < playersCount; ++i )
			{
				var obj = players[i];
				obj.Parse( parser );
				players[i] = obj;
			}

			for ( int i = 0; i < subMessageCount; ++i )
			{
				var data = subMessages[i];
				data.Parse( parser );
				subMessages[i] = data;
			}
		}
	}

	// on host network simulations, we do not need all this stuff
	public class DamageObjectBufferedHostMessage : InstancedGameMessage
	{
		/// <summary>
		/// Host-bound variant of the entry: it has no fractions, because the host computes health
		/// itself when it applies the hit.
		/// </summary>
		public struct SubMessage
		{
			public ZS_InstanceID Health;
			public byte PlayerIndex;
			public float Damage;
			public byte DirectionIndex;
			private byte damageType;
			public ZS_InstanceID DamageOwner;
			public bool DistributeReward;

			public EDamageType DamageType
			{
				get { return (EDamageType)damageType; }
				private set { damageType = (byte)value; }
			}

			public void Set( ZS_InstanceID health, byte playerIndex, float damage, byte directionIndex, EDamageType damageType, ZS_InstanceID owner, bool distributeReward )
			{
				Health = health;
				PlayerIndex = playerIndex;
				Damage = damage;
				DirectionIndex = directionIndex;
				DamageType = damageType;
				DamageOwner = owner;
				DistributeReward = distributeReward;
			}

			/// <summary>
			/// Shares its field order between writing and reading; here damageType uses a size
			/// argument of 3 and Damage is serialized as a full float.
			/// </summary>
			public void Parse( IMessageInterface parser )
			{
				Health.Parse( parser );

				if( !parser.Serialize( ref PlayerIndex, 3, "PlayerIndex" ) )
					DebugWrapper.LogException( string.Format( $"{nameof(PlayerIndex)} failed to write, tried writing {PlayerIndex}" ), DebugWrapper.ErrorSeverity.kLow );

				parser.Serialize( ref Damage, "Damage" );

				if( !parser.Serialize( ref DirectionIndex, "DirectionIndex" ) )
					DebugWrapper.LogException( string.Format( $"{nameof(DirectionIndex)} failed to write, tried writing {DirectionIndex}" ), DebugWrapper.ErrorSeverity.kLow );

				if( !parser.Serialize( ref damageType, 3, "DamageType" ) )
					DebugWrapper.LogException( string.Format( $"{nameof(damageType)} failed to write, tried writing {damageType}" ), DebugWrapper.ErrorSeverity.kLow );

				DamageOwner.Parse( parser );
				parser.Serialize( ref DistributeReward, "DistributeReward" );

				parser.Serialize( ref Damage, "Damage" );
			}
		}

		private byte playersCount;
		private ushort subMessageCount;
		private byte directionsCount;
		public List<PlayerIdentity> players = new List<PlayerIdentity>();
		public List<SubMessage> subMessages = new List<SubMessage>();
		public List<CompressedVector3> directions = new List<CompressedVector3>();

		public DamageObjectBufferedHostMessage() : base( EInstancedGameMessages.DamageManager_DamageObjectBufferedHost )
		{
		}

		private static void ClearList<T>( List<T> list, int count )
		{
			list.Clear();

			if ( list.Capacity < count )
				list.Capacity = count;
		}

		/// <summary>
		/// Same deduplication as the client batch, building the shared player and direction tables
		/// from the host-bound buffer.
		/// </summary>
		public void Set( Dictionary<BufferedDamageKey, BufferedDamageValueHost> buffer )
		{
			ClearList( subMessages, subMessageCount = (ushort)buffer.Count );
			players.Clear();
			directions.Clear();

			foreach( var kvp in buffer )
			{
				var key = kvp.Key;

				int playerIndex, directionIndex;

				// find the index
				{
					int playerCount = players.Count;
					for( playerIndex = 0; playerIndex < playerCount; playerIndex++ )
					{
						if( players[playerIndex] == key.player )
							break;
					}

					if( playerIndex == playerCount ) // didn't find a match
						players.Add( key.player );

					CompressedVector3 DirectionEntry = new CompressedVector3( 2 ) { v = key.direction };
					
					int directionCount = directions.Count;
					for ( directionIndex = 0; directionIndex < directionCount; directionIndex++ )
					{
						if( directions[directionIndex] == DirectionEntry )
							break;
					}

					if ( directionIndex == directionCount )
						directions.Add( DirectionEntry );
				}


				SubMessage data = new SubMessage();
				data.Set( kvp.Key.health, (byte) playerIndex, kvp.Value.damage, (byte)directionIndex, kvp.Key.damageType, kvp.Key.ownerID, kvp.Key.distributeReward );
				subMessages.Add( data );
			}

			playersCount = (byte) players.Count;
			directionsCount = (byte) directions.Count;
		}

		/// <summary>
		/// Same layout as the client batch: counts, then directions, players and entries; on
		/// reading the placeholders are filled first.
		/// </summary>
		protected override void OnParse( IMessageInterface parser )
		{
			base.OnParse( parser );

			parser.Serialize( ref playersCount, "playersCount" );
			parser.Serialize( ref directionsCount, "directionsCount" );
			parser.Serialize( ref subMessageCount, "subMessageCount" );

			if ( parser.IsReading )
			{
				ClearList( directions, directionsCount );

				for ( int i = 0; i < directionsCount; ++i )
					directions.Add( new CompressedVector3( 2 ) );

				ClearList( players, playersCount );

				for ( int i = 0; i < playersCount; ++i )
					players.Add( PlayerIdentity.kInvalidPlayerIdentity );

				ClearList( subMessages, subMessageCount );

				for ( int i = 0; i < subMessageCount; ++i )
					subMessages.Add( new SubMessage() );
			}

			for ( int i = 0; i < directionsCount; ++i )
			{
				var direction = directions[i];
				direction.Parse( parser );
				directions[i] = direction;
			}

			for ( int i = 0; i < playersCount; ++i )
			{
				var obj = players[i];
				obj.Parse( parser );
				players[i] = obj;
			}

			for ( int i = 0; i < subMessageCount; ++i )
			{
				var data = subMessages[i];
				data.Parse( parser );
				subMessages[i] = data;
			}
		}
	}

	/// <summary>
	/// Single direct hit sent from a client to the host; the fields sit in a private struct and are
	/// exposed read-only.
	/// </summary>
	public class DamageObjectClientMessage : InstancedGameMessage
	{
		private struct SubMessage
		{
			public ZS_InstanceID Health;
			public PlayerIdentity Player;
			public float Damage;
			public ZS_InstanceID DamageOwner;
			public bool DistributeReward;
			/// <summary>
			/// Direction is held as three floats so each component can be packed separately.
			/// </summary>
			private float directionX, directionY, directionZ;
			private byte damageType; // EDamageType

			public ZS_Vector3 Direction
			{
				get { return new ZS_Vector3( directionX, directionY, directionZ ); }
				private set
				{
					directionX = value.x;
					directionY = value.y;
					directionZ = value.z;
				}
			}

			public EDamageType DamageType
			{
				get { return (EDamageType)damageType; }
				private set { damageType = (byte)value; }
			}

			public void Set( ZS_InstanceID health, PlayerIdentity player, float damage, ZS_Vector3 direction, EDamageType damageType, ZS_InstanceID owner, bool distributeReward )
			{
				Health = health;
				Player = player;
				Damage = damage;
				Direction = direction;
				DamageType = damageType;
				DamageOwner = owner;
				DistributeReward = distributeReward;
			}

			/// <summary>
			/// Writes or reads the hit; the order below is the wire format for both sides.
			/// </summary>
			public void PackObjects( IMessageInterface parser )
			{
				Health.Parse( parser );
				Player.Parse( parser );
				DamageOwner.Parse( parser );
				parser.Serialize( ref DistributeReward, "DistributeReward" );
				parser.Serialize( ref Damage, "Damage" );
				// Each component is packed in -1 to 1 with precision 8, which presumes a
				// normalised direction.
				parser.Serialize( ref directionX, -1.0f, 1.0f, 8, "directionX" );
				parser.Serialize( ref directionY, -1.0f, 1.0f, 8, "directionY" );
				parser.Serialize( ref directionZ, -1.0f, 1.0f, 8, "direcitonZ" );
				parser.Serialize( ref damageType, 3, "damageType" );
			}
		}

		private SubMessage subMessage;

		public ZS_InstanceID Health
		{
			get { return subMessage.Health; }
		}

		public PlayerIdentity Player
		{
			get { return subMessage.Player; }
		}

		public float Damage
		{
			get { return subMessage.Damage; }
		}

		public ZS_Vector3 Direction
		{
			get { return subMessage.Direction; }
		}

		public EDamageType DamageType
		{
			get { return subMessage.DamageType; }
		}

		public ZS_InstanceID DamageOwner
		{
			get { return subMessage.DamageOwner; }
		}

		public bool DistributeReward
		{
			get { return subMessage.DistributeReward; }
		}

		public DamageObjectClientMessage() : base( EInstancedGameMessages.DamageManager_DamageObjectClient )
		{
		}

		public void Set( ZS_InstanceID health, PlayerIdentity player, float damage, ZS_Vector3 direction, EDamageType damageType, ZS_InstanceID owner, bool distributeReward )
		{
			subMessage.Set( health, player, damage, direction, damageType, owner, distributeReward );
		}

		protected override void OnParse( IMessageInterface parser )
		{
			base.OnParse( parser );
			subMessage.PackObjects( parser );
		}
	}

	/// <summary>
	/// Host's answer for a single direct hit, adding the health and armour fractions the hit left
	/// so clients can clamp to them.
	/// </summary>
	public class DamageObjectHostMessage : InstancedGameMessage
	{
		private struct SubMessage
		{
			public ZS_InstanceID Health;
			public PlayerIdentity Player;
			public float Damage;
			public ZS_InstanceID DamageOwner;
			public float TargetHealthPerc;
			public bool ArmourAffected;
			public float TargetArmourPerc;
			public bool DistributeReward;
			private float directionX, directionY, directionZ;
			private byte damageType; // EDamageType

			public ZS_Vector3 Direction
			{
				get { return new ZS_Vector3( directionX, directionY, directionZ ); }
				private set
				{
					directionX = value.x;
					directionY = value.y;
					directionZ = value.z;
				}
			}

			public EDamageType DamageType
			{
				get { return (EDamageType)damageType; }
				private set { damageType = (byte)value; }
			}

			public void Set( ZS_InstanceID health, PlayerIdentity player, float damage, float targetHealthPerc, bool armourAffected, float targetArmourPerc, ZS_Vector3 direction, EDamageType damageType, ZS_InstanceID owner, bool distributeReward )
			{
				Health = health;
				Player = player;
				Damage = damage;
				TargetHealthPerc = targetHealthPerc;
				ArmourAffected = armourAffected;
				TargetArmourPerc = targetArmourPerc;
				Direction = direction;
				DamageType = damageType;
				DamageOwner = owner;
				DistributeReward = distributeReward;
			}

			/// <summary>
			/// Wire order shared by writer and reader; direction uses the same packing as the
			/// client message.
			/// </summary>
			public void PackObjects( IMessageInterface parser )
			{
				Health.Parse( parser );
				Player.Parse( parser );
				DamageOwner.Parse( parser );
				parser.Serialize( ref DistributeReward, "DistributeReward" );
				parser.Serialize( ref directionX, -1.0f, 1.0f, 8, "directionX" );
				parser.Serialize( ref directionY, -1.0f, 1.0f, 8, "directionY" );
				parser.Serialize( ref directionZ, -1.0f, 1.0f, 8, "direcitonZ" );
				parser.Serialize( ref damageType, 3, "damageType" );

				// Damage is sent as a 16-bit half float here, unlike the client-to-host message,
				// which sends a full float.
				if ( parser.IsWriting )
				{
					ushort half = Mathf.FloatToHalf( Damage );
					parser.Serialize( ref half, "Damage" );
				}
				else
				{
					ushort half = 0;
					parser.Serialize( ref half, "Damage" );
					Damage = Mathf.HalfToFloat( half );
				}
				// Uses the buffered message's precision constant, so direct and buffered hits
				// report health to the same resolution.
				parser.Serialize( ref TargetHealthPerc, 0, 1, DamageObjectBufferedClientMessage.kHealthValSize, "TargetHealthPerc", ERoundingMethod.kRandom );

				parser.Serialize( ref ArmourAffected, "ArmourAffected" );

				if ( ArmourAffected )
					parser.Serialize( ref TargetArmourPerc, 0, 1, 8, "TargetArmourPerc", ERoundingMethod.kRandom );
			}
		}

		private SubMessage subMessage;

		public ZS_InstanceID Health
		{
			get { return subMessage.Health; }
		}

		public PlayerIdentity Player
		{
			get { return subMessage.Player; }
		}

		public float Damage
		{
			get { return subMessage.Damage; }
		}

		public float TargetHealthPerc
		{
			get { return subMessage.TargetHealthPerc; }
		}

		public bool ArmourAffected
		{
			get { return subMessage.ArmourAffected; }
		}

		public float TargetArmourPerc
		{
			get { return subMessage.TargetArmourPerc; }
		}

		public ZS_Vector3 Direction
		{
			get { return subMessage.Direction; }
		}

		public EDamageType DamageType
		{
			get { return subMessage.DamageType; }
		}

		public ZS_InstanceID DamageOwner
		{
			get { return subMessage.DamageOwner; }
		}

		public bool DistributeReward
		{
			get { return subMessage.DistributeReward; }
		}

		public DamageObjectHostMessage() : base( EInstancedGameMessages.DamageManager_DamageObjectHost )
		{
		}

		public void Set( ZS_InstanceID health, PlayerIdentity player, float damage, float targetHealthPerc, bool armourAffected, float targetArmourPerc, ZS_Vector3 direction, EDamageType damageType, ZS_InstanceID owner, bool distributeReward )
		{
			subMessage.Set( health, player, damage, targetHealthPerc, armourAffected, targetArmourPerc, direction, damageType, owner, distributeReward );
		}

		protected override void OnParse( IMessageInterface parser )
		{
			base.OnParse( parser );
			subMessage.PackObjects( parser );
		}
	}

	/// <summary>
	/// Client's heal request to the host: target ID plus the amount passed to Heal, sent as a full
	/// float.
	/// </summary>
	public class HealObjectMessage : InstancedGameMessage
	{
		public ZS_InstanceID Health;
		public float HealRate;

		public HealObjectMessage() : base(EInstancedGameMessages.DamageManager_HealObject)
		{
		}

		public void Set(ZS_InstanceID health, float healRate)
		{
			Health = health;
			HealRate = healRate;
		}

		protected override void OnParse( IMessageInterface parser )
		{
			base.OnParse( parser );
			Health.Parse( parser );
			parser.Serialize( ref HealRate, "healRate" );
		}
	}

	/// <summary>
	/// Host's broadcast of a target's health fraction after a heal; receivers only raise health
	/// toward it.
	/// </summary>
	public class SetObjectHealthPercMessage : InstancedGameMessage
	{
		public ZS_InstanceID Health;

		/// <summary>
		/// Backed by a ranged compressed float, so the value read back is the quantised fraction,
		/// not the exact one assigned.
		/// </summary>
		public float HealPerc
		{
			get { return healPerc.Value; }
			set { healPerc.Value = value; }
		}
		private CompressedFloatRanged healPerc = new CompressedFloatRanged( 2, 0.0f, 1.0f ); // as this is a percentage, this only needs to go to a cap of a 100 instead of 360, so use (2), same as angles for directions

		public SetObjectHealthPercMessage() : base( EInstancedGameMessages.DamageManager_SetObjectHealthPerc )
		{
		}

		public void Set( ZS_InstanceID health, float healPerc )
		{
			Health = health;
			HealPerc = healPerc;
		}

		protected override void OnParse( IMessageInterface parser )
		{
			base.OnParse( parser );
			Health.Parse( parser );
			healPerc.Parse( parser, "healPerc" );
		}
	}

	/// <summary>
	/// Carries only the target ID; receivers refill that target's armour through
	/// ZS_Health.ReplenishArmour.
	/// </summary>
	public class ReplenishArmourMessage : InstancedGameMessage
	{
		public ZS_InstanceID Health;

		public ReplenishArmourMessage() : base( EInstancedGameMessages.DamageManager_ReplenishArmour )
		{
		}

		public void Set( ZS_InstanceID health )
		{
			Health = health;
		}

		protected override void OnParse( IMessageInterface parser )
		{
			base.OnParse( parser );

			Health.Parse( parser );
		}
	}
	#endregion
}
