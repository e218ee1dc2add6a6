/*
 * Mirrors bullet visuals across the network as a singleton. OnAwake registers two message handlers
 * on a cached ZS_StaticNetworkedMonoBehaviour. FireFakeBullet sends a raycast trace that peers
 * replay by spawning a pooled ZS_RaycastBullet. Create sets up a local contact effect's network
 * identity and, when messaging is allowed, tells peers to spawn that effect's OnContact object
 * with the same IDs. Outgoing messages are taken from ObjectPoolingSystem and sent reliably.
 */
using UnityEngine;
using UnityEngine.Events;

public class ZS_RaycastBulletManager : Singleton<ZS_RaycastBulletManager>
{
	public ZS_StaticNetworkedMonoBehaviour NetworkedBehaviour
	{
		get
		{
			return this.networkedBehaviour.GetComponent;
		}
	}

	public ZS_RaycastBulletManager()
	{
		// The wrapper is built in the constructor so it already exists when OnAwake reads
		// NetworkedBehaviour.
		this.networkedBehaviour = new CachedComponent<ZS_StaticNetworkedMonoBehaviour>(this, ESourceOfCachedComponent.COMPONENT, true, true, false, false);
	}

	protected override void OnAwake()
	{
		base.OnAwake();
		// Each enum value matches the one the message class passes to its base constructor, which
		// is how incoming messages reach the right handler.
		this.NetworkedBehaviour.Register<ZS_RaycastBulletManager.FireRaycastBulletMessage>(EInstancedGameMessages.RaycastBullet_FireRaycastBullet, new UnityAction<ZS_RaycastBulletManager.FireRaycastBulletMessage>(this.OnFireRaycastBullet));
		this.NetworkedBehaviour.Register<ZS_RaycastBulletManager.FirePhysicalBulletMessage>(EInstancedGameMessages.RaycastBullet_FirePhysicalBullet, new UnityAction<ZS_RaycastBulletManager.FirePhysicalBulletMessage>(this.OnMessage));
	}

	private void OnFireRaycastBullet(ZS_RaycastBulletManager.FireRaycastBulletMessage message)
	{
		// The prefab is resolved from the sender's ID. An unknown ID logs a warning and spawns
		// nothing.
		ZS_RaycastBullet object2 = ZS_MultiplayerPrefabContainer.GetObject<ZS_RaycastBullet>(message.NetworkID);
		if (object2 != null)
		{
			ZS_Vector3 from = message.From;
			ZS_Vector3 to = message.To;
			ZS_GlobalPoolingSystem.SpawnPrefab<ZS_RaycastBullet>(object2, null, true).FireNetworked(from, to, message.Color);
			return;
		}
		DebugWrapper.LogException(string.Format("The given prefab is not located in the multiplayer prefab container {0}", message.NetworkID), DebugWrapper.ErrorSeverity.WARN);
	}

	public void FireFakeBullet(ZS_RaycastBullet bulletPrefab, ZS_Vector3 from, ZS_Vector3 to, Color color)
	{
		// No bullet is spawned locally here; the only effect is a message for peers, and only when
		// matchmaking allows sending.
		if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
		{
			ZS_RaycastBulletManager.FireRaycastBulletMessage instance = ObjectPoolingSystem.GetInstance<ZS_RaycastBulletManager.FireRaycastBulletMessage>();
			instance.Set(ZS_MultiplayerPrefabContainer.GetPrefabID(bulletPrefab), from, to, color);
			this.NetworkedBehaviour.SendNetworkMessage(instance, true, EMessageReliability.RELIABLE);
		}
	}

	public void Create(ZS_BulletOnContactEffect prefab, PlayerIdentity playerIdentity, ZS_BulletOnContactEffect instance, ZS_Vector3 position)
	{
		NetworkedPrefabID prefabID = ZS_MultiplayerPrefabContainer.GetPrefabID(prefab);
		ZS_InstanceID currentPlayerID = ZS_InstanceID.GetCurrentPlayerID();
		ZS_NetworkedMonoBehaviour networkBehaviour = instance.NetworkBehaviour;
		// Without a network behaviour the method returns before Setup, sending and Initialise, so
		// the instance stays uninitialised.
		if (networkBehaviour == null)
		{
			global::UnityEngine.Debug.LogError("This instance should have a NetworkBehaviour monobehaviour on it");
			return;
		}
		// The current player's instance ID used here is the same value sent in the message, so
		// peers set up their copies with the same IDs.
		networkBehaviour.Setup(prefabID, currentPlayerID, playerIdentity);
		bool shouldSendMessages = PlatformIntegrationBase.Matchmaking.ShouldSendMessages;
		if (shouldSendMessages)
		{
			ZS_RaycastBulletManager.FirePhysicalBulletMessage instance2 = ObjectPoolingSystem.GetInstance<ZS_RaycastBulletManager.FirePhysicalBulletMessage>();
			instance2.Set(prefabID, position, currentPlayerID, playerIdentity);
			this.NetworkedBehaviour.SendNetworkMessage(instance2, true, EMessageReliability.RELIABLE);
		}
		// Initialise is told whether peers were notified.
		instance.Initialise(shouldSendMessages);
	}

	private void OnMessage(ZS_RaycastBulletManager.FirePhysicalBulletMessage message)
	{
		ZS_BulletOnContactEffect object2 = ZS_MultiplayerPrefabContainer.GetObject<ZS_BulletOnContactEffect>(message.PrefabID);
		if (object2 == null)
		{
			global::UnityEngine.Debug.LogError("The given prefab is not in the multiplayer prefab container");
			return;
		}
		// Peers spawn the effect's OnContact prefab, not the effect itself, at the sent position
		// with no rotation. They then set up its network behaviour with the sender's prefab,
		// instance and player IDs.
		ZS_GlobalPoolingSystem.SpawnPrefab<ZS_BulletOnContact>(object2.OnContact, message.Position, Quaternion.identity, null, true).NetworkBehaviour.Setup(message.PrefabID, message.InstanceID, message.PlayerIdentity);
	}

	[SerializeField]
	[HideInInspector]
	private CachedComponent<ZS_StaticNetworkedMonoBehaviour> networkedBehaviour;

	/// <summary>
	/// Carries a prefab ID, two endpoints and a colour for a visual-only bullet trace.
	/// </summary>
	public class FireRaycastBulletMessage : InstancedGameMessage
	{
		public NetworkedPrefabID NetworkID
		{
			get
			{
				return this.networkID;
			}
		}

		public ZS_Vector3 From
		{
			get
			{
				return this.from.v;
			}
			set
			{
				this.from.v = value;
			}
		}

		public ZS_Vector3 To
		{
			get
			{
				return this.to.v;
			}
			set
			{
				this.to.v = value;
			}
		}

		public Color Color
		{
			get
			{
				return new Color(this.r, this.g, this.b, this.a);
			}
			set
			{
				this.r = value.r;
				this.g = value.g;
				this.b = value.b;
				this.a = value.a;
			}
		}

		public FireRaycastBulletMessage() : base(EInstancedGameMessages.RaycastBullet_FireRaycastBullet)
		{
		}

		public void Set(NetworkedPrefabID id, ZS_Vector3 from, ZS_Vector3 to, Color color)
		{
			this.networkID = id;
			this.From = from;
			this.To = to;
			this.Color = color;
		}

		/// <summary>
		/// The same method is used for both writing and reading, so the field order here defines
		/// the wire layout and must stay identical on both ends.
		/// </summary>
		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			this.networkID.Parse(parser);
			this.from.Parse(parser);
			this.to.Parse(parser);
			// Each channel is packed into 8 bits over 0 to 1, giving steps of 1/255, so the colour
			// a peer receives is only an approximation of the one sent.
			parser.Serialize(ref this.r, 0f, 1f, 8, "ColourR", ERoundingMethod.LIBRARY_DEFINED);
			parser.Serialize(ref this.g, 0f, 1f, 8, "ColourG", ERoundingMethod.LIBRARY_DEFINED);
			parser.Serialize(ref this.b, 0f, 1f, 8, "ColourB", ERoundingMethod.LIBRARY_DEFINED);
			parser.Serialize(ref this.a, 0f, 1f, 8, "ColourA", ERoundingMethod.LIBRARY_DEFINED);
		}

		private NetworkedPrefabID networkID;

		private CompressedVector3 from = new CompressedVector3(2);

		private CompressedVector3 to = new CompressedVector3(2);

		private float r;

		private float g;

		private float b;

		private float a;
	}

	/// <summary>
	/// Tells peers where a contact effect spawned and which prefab, instance and player it belongs
	/// to.
	/// </summary>
	public class FirePhysicalBulletMessage : InstancedGameMessage
	{
		public ZS_Vector3 Position
		{
			get
			{
				return this.position.v;
			}
			set
			{
				this.position.v = value;
			}
		}

		public FirePhysicalBulletMessage() : base(EInstancedGameMessages.RaycastBullet_FirePhysicalBullet)
		{
		}

		public void Set(NetworkedPrefabID prefabID, ZS_Vector3 position, ZS_InstanceID instanceID, PlayerIdentity playerIdentity)
		{
			this.PrefabID = prefabID;
			this.Position = position;
			this.InstanceID = instanceID;
			this.PlayerIdentity = playerIdentity;
		}

		/// <summary>
		/// The parse order of prefab, position, instance and player is the wire layout shared by
		/// sender and receiver.
		/// </summary>
		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			this.PrefabID.Parse(parser);
			this.position.Parse(parser);
			this.InstanceID.Parse(parser);
			this.PlayerIdentity.Parse(parser);
		}

		private CompressedVector3 position = new CompressedVector3(1);

		public NetworkedPrefabID PrefabID;

		public ZS_InstanceID InstanceID;

		public PlayerIdentity PlayerIdentity;
	}
}
