/*
 * Base component for objects synced over the network: each carries an owner, the prefab ID it came
 * from, and an instance ID under which it is registered with ZS_NetworkComponentContainer while
 * enabled. OnMessage routes incoming instanced messages to callbacks registered per message type,
 * and each wrapper decodes its own message from the buffer. Outgoing messages are stamped with the
 * instance ID and handed to ZS_ServerManagment. NetworkTick runs four listener sets by role:
 * always, host only, owner only and non-owner only. OnDisable clears both IDs, so a re-enabled
 * object registers under the invalid ID until Setup assigns a new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class ZS_NetworkedMonoBehaviour : ZS_MonoBehaviour
{
	private PlayerIdentity owner = PlayerIdentity.kInvalidPlayerIdentity;
	//Log the prefabid since we might want to sync the instance to any new client in the future
	private NetworkedPrefabID prefabId = NetworkedPrefabID.Invalid;
	private ZS_InstanceID instanceID = ZS_InstanceID.kInvalid;
	/// <summary>
	/// True between OnEnable and OnDisable; tells the InstanceID setter whether the container has
	/// to be re-keyed.
	/// </summary>
	bool isNetworkedRegistered = false;


	/// <summary>
	/// Each message type maps to its callback wrappers in registration order; duplicates are kept,
	/// and a list stays in the map once created.
	/// </summary>
	Dictionary<EInstancedGameMessages, List<Callback>> callbackList = new Dictionary<EInstancedGameMessages, List<Callback>>();
	UnityEventGCLess networkTickUpdate;
	UnityEventGCLess networkTickHostUpdate;
	UnityEventGCLess networkTickCurrentUpdate;
	UnityEventGCLess networkTickOtherUpdate;
	/// <summary>
	/// Cached so callers can skip NetworkTick when no listener is registered; refreshed by every
	/// register and unregister call.
	/// </summary>
	bool shouldDonetworkTick;

	protected static PlayerIdentity HostIdentity { get { return PlatformIntegrationBase.Matchmaking.HostPlayerIdentity;} }
	protected static PlayerIdentity CurrrentIdentity { get { return PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity; } }
	
	//By default sets the owner to the host for all non player bound instances
	public PlayerIdentity Owner { get { return owner.IsValid ? owner : HostIdentity; } }
	public NetworkedPrefabID PrefabId { get { return prefabId; } }
	public ZS_InstanceID InstanceID 
	{
		get { return instanceID; }
		// While registered, the container is told about the move from the old to the new ID before
		// the field changes; assigning the same ID does nothing.
		protected set
		{
			if (instanceID != value)
			{
				if (isNetworkedRegistered)
				{
					ZS_NetworkComponentContainer.ChangeId(this, this.instanceID, value);
				}

				this.instanceID = value;
			}
		}
	}

	public void NetworkTickUpdateRegister(UnityEngine.Events.UnityAction action)
	{
		networkTickUpdate.AddListener(action);
		UpdateShouldDoNetworkTick();
	}
	public void NetworkTickUpdateUnregister(UnityEngine.Events.UnityAction action)
	{
		networkTickUpdate.RemoveListener(action);
		UpdateShouldDoNetworkTick();
	}
	public void NetworkTickHostUpdateRegister(UnityEngine.Events.UnityAction action)
	{
		networkTickHostUpdate.AddListener(action);
		UpdateShouldDoNetworkTick();
	}
	public void NetworkTickHostUpdateUnregister(UnityEngine.Events.UnityAction action)
	{
		networkTickHostUpdate.RemoveListener(action);
		UpdateShouldDoNetworkTick();
	}
	public void NetworkTickCurrentUpdateRegister(UnityEngine.Events.UnityAction action)
	{
		networkTickCurrentUpdate.AddListener(action);
		UpdateShouldDoNetworkTick();
	}
	public void NetworkTickCurrentUpdateUnregister(UnityEngine.Events.UnityAction action)
	{
		networkTickCurrentUpdate.RemoveListener(action);
		UpdateShouldDoNetworkTick();
	}
	public void NetworkTickOtherUpdateRegister(UnityEngine.Events.UnityAction action)
	{
		networkTickOtherUpdate.AddListener(action);
		UpdateShouldDoNetworkTick();
	}
	public void NetworkTickOtherUpdateUnregister(UnityEngine.Events.UnityAction action)
	{
		networkTickOtherUpdate.RemoveListener(action);
		UpdateShouldDoNetworkTick();
	}
	public bool ShouldDoNetworkTick { get { return shouldDonetworkTick; } }
	void UpdateShouldDoNetworkTick()
	{
		shouldDonetworkTick = networkTickUpdate.Count > 0 || networkTickHostUpdate.Count > 0 || networkTickCurrentUpdate.Count > 0 || networkTickOtherUpdate.Count > 0;
	}
	#region Unity Callbacks
	protected virtual void Awake()
	{
		
	}
	/// <summary>
	/// Registers under whatever ID is current, which is the invalid one until Setup runs; a later
	/// Setup re-keys through the InstanceID setter.
	/// </summary>
	protected virtual void OnEnable()
	{
		if (!isNetworkedRegistered)
		{
			isNetworkedRegistered = true;
			ZS_NetworkComponentContainer.RegisterNetworkedMonoBehaviour(this, this.instanceID);
		}
	}
	protected virtual void OnDisable()
	{
		if (isNetworkedRegistered)
		{
			isNetworkedRegistered = false;
			ZS_NetworkComponentContainer.UnregisterNetworkedMonoBehaviour(this, this.instanceID);
		}

		//no need to check for destroy...always want to reset if we are being messed with in the editor
		prefabId = NetworkedPrefabID.Invalid;
		// Assigned directly instead of through InstanceID, so the container, already unregistered
		// above, is not re-keyed.
		instanceID = ZS_InstanceID.kInvalid;
	}
	#endregion
	//registers a player bound network callback
	public void Register<T>(EInstancedGameMessages messageType, UnityEngine.Events.UnityAction<T> callback) where T : InstancedGameMessage, new()
	{
		List<Callback> interalCallbacks;
		// Creates the list for the type on first use; adding the same callback twice makes it run
		// twice per message.
		bool t = callbackList.TryGetValue(messageType, out interalCallbacks);
		if (!t)
		{
			interalCallbacks = new List<Callback>();
			callbackList[messageType] = interalCallbacks;
		}

		interalCallbacks.Add(new CallbackTemplated<T>(callback));
	}

	public void Register<T>(EInstancedGameMessages messageType, UnityEngine.Events.UnityAction<PlayerIdentity, T> callback) where T : InstancedGameMessage, new()
	{
		List<Callback> interalCallbacks;
		bool t = callbackList.TryGetValue(messageType, out interalCallbacks);
		if (!t)
		{
			interalCallbacks = new List<Callback>();
			callbackList[messageType] = interalCallbacks;
		}
		interalCallbacks.Add(new CallbackTemplatedPlayer<T>(callback));
	}

	public void Register<T>(UnityEngine.Events.UnityAction<T> callback) where T : InstancedGameMessage, new()
	{
		// Borrows a pooled T only to read its message type, then releases it back before
		// registering.
		var t = ObjectPoolingSystem.GetInstance<T>();
		EInstancedGameMessages m = t.InstancedGameMessages;
		t.Release();

		Register(m, callback);
	}
	public void Register<T>(UnityEngine.Events.UnityAction<PlayerIdentity, T> callback) where T : InstancedGameMessage, new()
	{
		var t = ObjectPoolingSystem.GetInstance<T>();
		EInstancedGameMessages m = t.InstancedGameMessages;
		t.Release();

		Register(m, callback);
	}
	//Unregisters a player bound network callback
	public void Unregister<T>(EInstancedGameMessages messageType, UnityEngine.Events.UnityAction<PlayerIdentity, T> callback) where T : InstancedGameMessage, new()
	{
		List<Callback> interalCallbacks;
		bool t = callbackList.TryGetValue(messageType, out interalCallbacks);
		if (t)
		{
			// Removes only the first matching wrapper and returns at once, so the foreach never
			// continues over the changed list; matching uses delegate equality, so a new delegate
			// for the same method and target also matches.
			foreach (var e in interalCallbacks)
				if (e.IsThis(callback))
				{
					interalCallbacks.Remove(e);
					return;
				}
		}
	}

	public void Unregister<T>(EInstancedGameMessages messageType, UnityEngine.Events.UnityAction<T> callback) where T : InstancedGameMessage, new()
	{
		List<Callback> interalCallbacks;
		bool t = callbackList.TryGetValue(messageType, out interalCallbacks);
		if (t)
		{
			foreach (var e in interalCallbacks)
				if (e.IsThis(callback))
				{
					interalCallbacks.Remove(e);
					return;
				}
		}
	}
	
	public void Unregister<T>(UnityEngine.Events.UnityAction<PlayerIdentity, T> callback) where T : InstancedGameMessage, new()
	{
		var t = ObjectPoolingSystem.GetInstance<T>();
		EInstancedGameMessages m = t.InstancedGameMessages;
		t.Release();

		Unregister(m, callback);
	}
	public void Unregister<T>(UnityEngine.Events.UnityAction<T> callback) where T : InstancedGameMessage, new()
	{
		var t = ObjectPoolingSystem.GetInstance<T>();
		EInstancedGameMessages m = t.InstancedGameMessages;
		t.Release();

		Unregister(m, callback);
	}

	
	/// <summary>
	/// Returns true whenever a list exists for the type, even one emptied by Unregister, and false
	/// when nothing was ever registered for it; callbacks run in registration order.
	/// </summary>
	public bool OnMessage(PlayerIdentity playerIdentity, EInstancedGameMessages messageType, PlatformIntegration_Networking.NetworkDataBuffer buffer)
	{
		List<Callback> interalCallbacks;
		bool hasCallbacks = callbackList.TryGetValue(messageType, out interalCallbacks);
		if (hasCallbacks)
		{
			foreach (var e in interalCallbacks)
			{
				e.Call(playerIdentity, messageType, buffer);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// A host that owns the object runs the general, host and owner sets; a client that does not
	/// own it runs the general and non-owner sets.
	/// </summary>
	public void NetworkTick()
	{
		var matchmaking = PlatformIntegrationBase.Matchmaking;
		networkTickUpdate.Invoke();
		var identity = matchmaking.CurrentPlayerIdentity;
		if (identity.IsHost)
		{
			networkTickHostUpdate.Invoke();
		}

		//if we are owner..then execute our tick update
		if(Owner.IsCurrent)
		{
			networkTickCurrentUpdate.Invoke();
		}
		else
		{
			networkTickOtherUpdate.Invoke();
		}
	}
	
	/// <summary>
	/// Goes through the InstanceID setter so an object that is already registered gets re-keyed in
	/// the container.
	/// </summary>
	public void Setup(NetworkedPrefabID prefabId, ZS_InstanceID instanceID, PlayerIdentity owner)
	{
		this.prefabId = prefabId;
		InstanceID = instanceID;
		this.owner = owner;
	}

	public void SendNetworkMessage(InstancedGameMessage message, bool autoRelease = false, EMessageReliability reliability = EMessageReliability.Reliable)
	{
		SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Everyone, message, autoRelease, reliability);
	}

	/// <summary>
	/// With no ZS_ServerManagment instance nothing is sent and the message is not released even
	/// when autoRelease is set, so it stays with the caller.
	/// </summary>
	public void SendNetworkMessage(PlatformIntegration_Networking.ESendTo sendTo, InstancedGameMessage message, bool autoRelease = false, EMessageReliability reliability = EMessageReliability.Reliable)
	{
		var serverManagment = SingletonBase<ZS_ServerManagment>.Instance;
		if (serverManagment == null)
		{
			return;
		}

		// Overwrites any ID already on the message with this object's ID.
		message.InstancedGameID = this.InstanceID;
		serverManagment.SendInstanceMessage(sendTo, message, reliability);
		// The release happens only after the send call returns.
		if (autoRelease)
			message.Release();
	}

	public void SendNetworkMessage(PlayerIdentity player, InstancedGameMessage message, bool autoRelease = false, EMessageReliability reliability = EMessageReliability.Reliable)
	{
		var serverManagment = SingletonBase<ZS_ServerManagment>.Instance;
		if (serverManagment == null)
		{
			return;
		}

		message.InstancedGameID = this.InstanceID;
		serverManagment.SendInstanceMessage(player, message, reliability);
		if (autoRelease)
			message.Release();
	}

	public void SendNetworkMessageAll(InstancedGameMessage message, bool autoRelease = false, EMessageReliability reliability = EMessageReliability.Reliable)
	{
		SendNetworkMessage(PlatformIntegration_Networking.ESendTo.All, message, autoRelease, reliability);
	}

	/// <summary>
	/// Hides each wrapper's message type so both callback shapes can share one list per message
	/// type.
	/// </summary>
	interface Callback
	{
		bool IsThis(System.Object o);
		void Call(PlayerIdentity playerIdentity, EInstancedGameMessages messageType, PlatformIntegration_Networking.NetworkDataBuffer buffer);
	}

	class CallbackTemplated<T> : Callback where T : InstancedGameMessage, new()
	{
		UnityEngine.Events.UnityAction<T> callback;

		public CallbackTemplated(UnityEngine.Events.UnityAction<T> callback)
		{
			this.callback = callback;
		}

		/// <summary>
		/// Each wrapper decodes its own message instance from the buffer and releases it once the
		/// callback returns, so callbacks must not keep the message.
		/// </summary>
		void Callback.Call(PlayerIdentity playerIdentity, EInstancedGameMessages messageType, PlatformIntegration_Networking.NetworkDataBuffer buffer)
		{
			var message = NetworkMessage.GetMessage<T>(buffer);
			callback(message);
			message.Release();
		}

		bool Callback.IsThis(object o)
		{
			return System.Object.Equals(callback, o);
		}
	}

	class CallbackTemplatedPlayer<T> : Callback where T : InstancedGameMessage, new()
	{
		UnityEngine.Events.UnityAction<PlayerIdentity, T> callback;

		public CallbackTemplatedPlayer(UnityEngine.Events.UnityAction<PlayerIdentity, T> callback)
		{
			this.callback = callback;
		}

		void Callback.Call(PlayerIdentity playerIdentity, EInstancedGameMessages messageType, PlatformIntegration_Networking.NetworkDataBuffer buffer)
		{
			var message = NetworkMessage.GetMessage<T>(buffer);
			callback(playerIdentity, message);
			message.Release();
		}

		bool Callback.IsThis(object o)
		{
			return System.Object.Equals(callback, o);
		}
	}
}
