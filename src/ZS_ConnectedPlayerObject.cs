/*
 * Stands for a connected player and spawns that player's character through a network message. The
 * host, or a game with no connection, sends a spawn message to all peers; each receiver looks up
 * the prefab named in the message and creates it at the given position. After that the character
 * is set up with its ids and this player's identity, linked back to this object, announced to
 * spawn listeners, given a body from the global list and initialised. SyncPlayer resends an
 * existing character's spawn data to one player. Subclasses supply the name, preview sprite and an
 * optional spawn hook.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class ZS_ConnectedPlayerObject : ZS_NetworkedMonoBehaviour
{
	/// <summary>
	/// Pooled message holding the spawn position, compressed to two decimal places, plus the prefab
	/// and instance ids. OnParse handles them in a fixed order that both ends must share.
	/// </summary>
	public class SpawnPlayerMessage : InstancedGameMessage
	{
		private CompressedVector3 position = new CompressedVector3(2);

		private NetworkedPrefabID prefabId;

		private ZS_InstanceID playerInstanceID;

		public ZS_Vector3 Position
		{
			get
			{
				return position.v;
			}
			set
			{
				position.v = value;
			}
		}

		public NetworkedPrefabID PrefabID => prefabId;

		public ZS_InstanceID PlayerInstanceID => playerInstanceID;

		public SpawnPlayerMessage()
			: base(EInstancedGameMessages.SpawnPlayer)
		{
		}

		public void Update(ZS_Vector3 position, NetworkedPrefabID prefabId, ZS_InstanceID playerInstanceID)
		{
			Position = position;
			this.prefabId = prefabId;
			this.playerInstanceID = playerInstanceID;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			position.Parse(parser);
			prefabId.Parse(parser);
			playerInstanceID.Parse(parser);
		}
	}

	public PlayerIdentity PlayerIdentity { get; set; }

	public int BodyType { get; set; }

	public ZS_PlayerControl control { get; private set; }

	public ZS_PlayerUI playerUI { get; protected set; }

	public abstract string PlayerName { get; }

	public ZS_PlayerBodyInfo BodyInfo
	{
		get
		{
			// An out-of-range BodyType is logged and falls back to the first entry, so the list
			// must hold at least one body.
			int bodyType = BodyType;
			ZS_PlayerBodyInfo[] allPlayerChars = ZS_GlobalList.GetAllPlayerChars();
			if (bodyType < 0 || bodyType >= allPlayerChars.Length)
			{
				Debug.LogError($"{bodyType} = BodyType is a invalid value, returning the 0th instance");
				return allPlayerChars[0];
			}
			return allPlayerChars[bodyType];
		}
	}

	public int ClassID()
	{
		return BodyInfo.ClassID;
	}

	protected override void Awake()
	{
		base.Awake();
		Register<SpawnPlayerMessage>(EInstancedGameMessages.SpawnPlayer, OnSpawnPlayerMessage);
	}

	private void OnSpawnPlayerMessage(SpawnPlayerMessage message)
	{
		// The prefab is looked up by id in this peer's own container; an unknown id is logged and
		// nothing spawns.
		ZS_PlayerControl objectInstance = ZS_MultiplayerPrefabContainer.GetObject<ZS_PlayerControl>(message.PrefabID);
		if (objectInstance == null)
		{
			DebugWrapper.LogException("The given prefab id doesn't exist");
		}
		else
		{
			SpawnPlayer(message.PrefabID, objectInstance, message.Position, message.PlayerInstanceID);
		}
	}

	private void SpawnPlayer(NetworkedPrefabID prefabID, ZS_PlayerControl playerPrefab, ZS_Vector3 position, ZS_InstanceID instanceID)
	{
		// Spawn the player.
		control = Object.Instantiate(playerPrefab, position, Quaternion.identity);
		ZS_CharacterControl characterControl = control.CharacterControl;
		characterControl.Setup(prefabID, instanceID, PlayerIdentity);
		control.ShowPlayer(show: true);
		// Set the reference to this instance of the class, taking advantage of it being ZS_ConnectedPlayerObject
		characterControl.OwningPlayer = this;
		// Listeners are called before OnSpawnPlayer, CreateBody and Initialise, so they receive
		// the character before it has a body.
		if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerSpawned>.ShouldCall())
		{
			ZS_IOnPlayerSpawnedHelper.Call(control, PlayerIdentity.IsCurrent);
		}
		OnSpawnPlayer(control);
		characterControl.CreateBody(BodyInfo);
		characterControl.Initialise();
	}

	protected virtual void OnSpawnPlayer(ZS_PlayerControl playerControl)
	{
	}

	public void SpawnPlayer(ZS_Vector3 position, ZS_PlayerControl playerPrefab)
	{
		PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
		// Only the host, or a game with no connection, sends the message; other peers do nothing
		// here and wait to receive it. The host's own id is used as the instance id.
		if (!matchmaking.IsConnected || matchmaking.AreWeHost)
		{
			SpawnPlayerMessage instance = ObjectPoolingSystem.GetInstance<SpawnPlayerMessage>();
			instance.Update(position, ZS_MultiplayerPrefabContainer.GetPrefabID(playerPrefab), ZS_InstanceID.GetHostID());
			SendNetworkMessageAll(instance);
		}
	}

	public void SyncPlayer(PlayerIdentity player)
	{
		// Nothing is sent if no character exists yet. The message reuses the character's current
		// position and stored ids, and UpdateInitialState then runs for the same player.
		if ((bool)control)
		{
			ZS_CharacterControl characterControl = control.CharacterControl;
			SpawnPlayerMessage instance = ObjectPoolingSystem.GetInstance<SpawnPlayerMessage>();
			instance.Update(control.transform.position, characterControl.PrefabId, characterControl.InstanceID);
			SendNetworkMessage(player, instance);
			control.UpdateInitialState(player);
		}
	}

	public abstract Sprite GetPlayerOnlinePreview();
}
