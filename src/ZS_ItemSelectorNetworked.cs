/*
 * Keeps an item selector in step across the network. Aiming, equipping, firing and reloading first
 * run through the base class. When this copy's owner is current and matchmaking allows messages,
 * each then sends a pooled, unreliable message with autoRelease set. Weapon assignment is sent by
 * the host instead of the owner. Handlers registered in OnEnable apply received messages by
 * calling the same methods or the current weapon. UpdateInitialState replays every filled slot and
 * the equipped index to one joining player.
 */
using UnityEngine;
public class ZS_ItemSelectorNetworked : ZS_ItemSelector
{
	/// <summary>
	/// Each message below follows one pattern: Set fills a pooled instance, and OnParse serializes
	/// its fields after the base fields in a fixed order.
	/// </summary>
	public class OnAimingChangedMessage : InstancedGameMessage
	{
		public bool isAiming;

		public OnAimingChangedMessage()
			: base(EInstancedGameMessages.ItemSelector_OnAimingChanged)
		{
		}

		public void Set(bool isAiming)
		{
			this.isAiming = isAiming;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			parser.Serialize(ref isAiming, "isAiming");
		}
	}

	public class OnWeaponSetMessage : InstancedGameMessage
	{
		/// <summary>
		/// The slot is held as a byte, and ItemSlot casts between it and WeaponSlot.
		/// </summary>
		private byte itemSlot;

		public NetworkedPrefabID PrefabID;

		public bool IsDefault;

		public WeaponSlot ItemSlot
		{
			get
			{
				return (WeaponSlot)itemSlot;
			}
			set
			{
				itemSlot = (byte)value;
			}
		}

		public OnWeaponSetMessage()
			: base(EInstancedGameMessages.ItemSelector_OnWeaponSet)
		{
		}

		public void Set(WeaponSlot itemSlot, NetworkedPrefabID prefabID, bool isDefault)
		{
			ItemSlot = itemSlot;
			PrefabID = prefabID;
			IsDefault = isDefault;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			// The order of these calls sets the message's field order: prefab id, then slot, then
			// default flag.
			PrefabID.Parse(parser);
			parser.Serialize(ref itemSlot, 2, "itemSlot");
			parser.Serialize(ref IsDefault, "IsDefault");
		}
	}

	public class OnEquipIndexMessage : InstancedGameMessage
	{
		private byte itemSlot;

		public bool Force;

		public WeaponSlot ItemSlot
		{
			get
			{
				return (WeaponSlot)itemSlot;
			}
			set
			{
				itemSlot = (byte)value;
			}
		}

		public OnEquipIndexMessage()
			: base(EInstancedGameMessages.ItemSelector_OnEquipIndex)
		{
		}

		public void Set(WeaponSlot itemSlot, bool force)
		{
			ItemSlot = itemSlot;
			Force = force;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			parser.Serialize(ref itemSlot, "itemSlot");
			parser.Serialize(ref Force, "Force");
		}
	}

	public class FirePrimaryLocationMessage : InstancedGameMessage
	{
		public ZS_Vector3 Target
		{
			get
			{
				return target.v;
			}
			set
			{
				target.v = value;
			}
		}

		public ZS_WeaponTrigger.TriggerState TriggerState
		{
			get
			{
				return (ZS_WeaponTrigger.TriggerState)triggerState;
			}
			set
			{
				triggerState = (byte)value;
			}
		}

		/// <summary>
		/// Target is kept in a CompressedVector3 and read and written through its v field.
		/// </summary>
		private CompressedVector3 target = new CompressedVector3(1);

		private byte triggerState;

		public FirePrimaryLocationMessage()
			: base(EInstancedGameMessages.ItemSelector_FirePrimaryLocation)
		{
		}

		public void Set(ZS_Vector3 target, ZS_WeaponTrigger.TriggerState triggerState)
		{
			Target = target;
			TriggerState = triggerState;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			target.Parse(parser);
			parser.Serialize(ref triggerState, 2, "triggerState");
		}
	}

	public class FirePrimaryMessage : InstancedGameMessage
	{
		public ZS_WeaponTrigger.TriggerState TriggerState
		{
			get
			{
				return (ZS_WeaponTrigger.TriggerState)triggerState;
			}
			set
			{
				triggerState = (uint)value;
			}
		}

		private uint triggerState;

		public FirePrimaryMessage()
			: base(EInstancedGameMessages.ItemSelector_FirePrimary)
		{
		}

		public void Set(ZS_WeaponTrigger.TriggerState triggerState)
		{
			TriggerState = triggerState;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			parser.Serialize(ref triggerState, 1, "triggerState");
		}
	}

	/// <summary>
	/// Carries no payload, so the message type alone signals a reload.
	/// </summary>
	public class OnReloadMessage : InstancedGameMessage
	{
		public OnReloadMessage()
			: base(EInstancedGameMessages.ItemSelector_Reload)
		{
		}

		public void Set()
		{
		}
	}

	[SerializeField]
	[HideInInspector]
	private CachedComponent<ZS_NetworkedMonoBehaviour> networkedBehaviour;

	/// <summary>
	/// Resolved through the cache built in the constructor, which searches this object's parents.
	/// </summary>
	private ZS_NetworkedMonoBehaviour NetworkedBehaviour => networkedBehaviour.GetComponent;

	public ZS_ItemSelectorNetworked()
	{
		networkedBehaviour = new CachedComponent<ZS_NetworkedMonoBehaviour>(this, ESourceOfCachedComponent.Parents, true, true, false, false);
	}

	protected void OnEnable()
	{
		// Each registration pairs with an Unregister in OnDisable for the same type and handler,
		// so adding a message type needs both.
		NetworkedBehaviour.Register<OnAimingChangedMessage>(EInstancedGameMessages.ItemSelector_OnAimingChanged, OnMessage);
		NetworkedBehaviour.Register<OnWeaponSetMessage>(EInstancedGameMessages.ItemSelector_OnWeaponSet, OnMessage);
		NetworkedBehaviour.Register<OnEquipIndexMessage>(EInstancedGameMessages.ItemSelector_OnEquipIndex, OnMessage);
		NetworkedBehaviour.Register<FirePrimaryLocationMessage>(EInstancedGameMessages.ItemSelector_FirePrimaryLocation, OnMessage);
		NetworkedBehaviour.Register<FirePrimaryMessage>(EInstancedGameMessages.ItemSelector_FirePrimary, OnMessage);
		NetworkedBehaviour.Register<OnReloadMessage>(EInstancedGameMessages.ItemSelector_Reload, OnMessage);
	}

	protected void OnDisable()
	{
		NetworkedBehaviour.Unregister<OnAimingChangedMessage>(EInstancedGameMessages.ItemSelector_OnAimingChanged, OnMessage);
		NetworkedBehaviour.Unregister<OnWeaponSetMessage>(EInstancedGameMessages.ItemSelector_OnWeaponSet, OnMessage);
		NetworkedBehaviour.Unregister<OnEquipIndexMessage>(EInstancedGameMessages.ItemSelector_OnEquipIndex, OnMessage);
		NetworkedBehaviour.Unregister<FirePrimaryLocationMessage>(EInstancedGameMessages.ItemSelector_FirePrimaryLocation, OnMessage);
		NetworkedBehaviour.Unregister<FirePrimaryMessage>(EInstancedGameMessages.ItemSelector_FirePrimary, OnMessage);
		NetworkedBehaviour.Unregister<OnReloadMessage>(EInstancedGameMessages.ItemSelector_Reload, OnMessage);
	}

	/// <summary>
	/// Example: weapons in slots 0 and 2 produce two set messages for slots 0 and 2, then one equip
	/// message with force set.
	/// </summary>
	public override void UpdateInitialState(PlayerIdentity player)
	{
		base.UpdateInitialState(player);
		ZS_WeaponBase[] weaponList = GetWeaponList();
		ZS_WeaponBase[] array = weaponList;
		for (int i = 0; i < array.Length; i++)
		{
			ZS_WeaponBase weapon = array[i];
			// Empty slots are skipped, and the array index serves as the slot number.
			if (!(weapon == null))
			{
				OnWeaponSetMessage instance = ObjectPoolingSystem.GetInstance<OnWeaponSetMessage>();
				instance.Set((WeaponSlot)i, ZS_MultiplayerPrefabContainer.GetPrefabID(weapon.OrigPrefab), isDefault: false);
				NetworkedBehaviour.SendNetworkMessage(player, instance, autoRelease: true, EMessageReliability.Unreliable);
			}
		}
		OnEquipIndexMessage instance2 = ObjectPoolingSystem.GetInstance<OnEquipIndexMessage>();
		instance2.Set(GetCurrentWeaponSlot(), force: true);
		NetworkedBehaviour.SendNetworkMessage(player, instance2, autoRelease: true, EMessageReliability.Unreliable);
	}

	protected override void AimChange(bool isAiming)
	{
		base.AimChange(isAiming);
		// Only the current owner sends its aim change, and only while matchmaking allows messages.
		if (NetworkedBehaviour.Owner.IsCurrent && PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
		{
			OnAimingChangedMessage instance = ObjectPoolingSystem.GetInstance<OnAimingChangedMessage>();
			instance.Set(isAiming);
			NetworkedBehaviour.SendNetworkMessage(instance, autoRelease: true, EMessageReliability.Unreliable);
		}
	}

	private void OnMessage(OnAimingChangedMessage message)
	{
		ZS_WeaponBase currentWeapon = GetCurrentWeapon();
		if (currentWeapon != null)
		{
			// Applied straight to the weapon rather than through AimChange, so receiving an aim
			// change sends nothing.
			currentWeapon.SetAimGun(message.isAiming);
		}
	}

	public override void SetWeapon(WeaponSlot itemSlot, ZS_WeaponBase prefab, bool isDefault)
	{
		// Only the host sends, and it sends before the base call changes local state.
		if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages && PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity.IsHost)
		{
			OnWeaponSetMessage instance = ObjectPoolingSystem.GetInstance<OnWeaponSetMessage>();
			instance.Set(itemSlot, ZS_MultiplayerPrefabContainer.GetPrefabID(prefab), isDefault);
			NetworkedBehaviour.SendNetworkMessage(instance, autoRelease: true, EMessageReliability.Unreliable);
		}
		base.SetWeapon(itemSlot, prefab, isDefault);
	}

	private void OnMessage(OnWeaponSetMessage message)
	{
		ZS_WeaponBase weapon = ZS_MultiplayerPrefabContainer.GetObject<ZS_WeaponBase>(message.PrefabID);
		// An unknown prefab id is logged, and the slot is left as it was.
		if (weapon == null)
		{
			DebugWrapper.LogException("The given prefab id doesn't exist", this);
		}
		else
		{
			SetWeapon(message.ItemSlot, weapon, message.IsDefault);
		}
	}

	public override void EquipWeaponIndex(WeaponSlot index, bool force = false)
	{
		base.EquipWeaponIndex(index, force);
		// Received equips come back through this method, so they are sent again only if the owner
		// is current on the receiving copy.
		if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages && NetworkedBehaviour.Owner.IsCurrent)
		{
			OnEquipIndexMessage instance = ObjectPoolingSystem.GetInstance<OnEquipIndexMessage>();
			instance.Set(index, force);
			NetworkedBehaviour.SendNetworkMessage(instance, autoRelease: true, EMessageReliability.Unreliable);
		}
	}

	private void OnMessage(OnEquipIndexMessage message)
	{
		EquipWeaponIndex(message.ItemSlot, message.Force);
	}

	private void OnMessage(FirePrimaryLocationMessage message)
	{
		// Goes through the override, which sends only when this copy's owner is current.
		FirePrimary(message.Target, message.TriggerState);
	}

	private void OnMessage(FirePrimaryMessage message)
	{
		FirePrimary(message.TriggerState);
	}

	/// <summary>
	/// Sends the aim target with the trigger state; the overload below sends only the trigger
	/// state.
	/// </summary>
	public override void FirePrimary(ZS_Vector3 target, ZS_WeaponTrigger.TriggerState triggerState)
	{
		base.FirePrimary(target, triggerState);
		ZS_NetworkedMonoBehaviour networkedBehaviour = NetworkedBehaviour;
		if (networkedBehaviour.Owner.IsCurrent && PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
		{
			FirePrimaryLocationMessage instance = ObjectPoolingSystem.GetInstance<FirePrimaryLocationMessage>();
			instance.Set(target, triggerState);
			networkedBehaviour.SendNetworkMessage(instance, autoRelease: true, EMessageReliability.Unreliable);
		}
	}

	public override void FirePrimary(ZS_WeaponTrigger.TriggerState triggerState)
	{
		base.FirePrimary(triggerState);
		ZS_NetworkedMonoBehaviour networkedBehaviour = NetworkedBehaviour;
		if (networkedBehaviour.Owner.IsCurrent && PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
		{
			FirePrimaryMessage instance = ObjectPoolingSystem.GetInstance<FirePrimaryMessage>();
			instance.Set(triggerState);
			networkedBehaviour.SendNetworkMessage(instance, autoRelease: true, EMessageReliability.Unreliable);
		}
	}

	/// <summary>
	/// The owner's reload is sent as an empty message, and receivers call Reload on their current
	/// weapon directly.
	/// </summary>
	protected override void OnGunReload()
	{
		base.OnGunReload();
		ZS_NetworkedMonoBehaviour networkedBehaviour = NetworkedBehaviour;
		if (networkedBehaviour.Owner.IsCurrent && PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
		{
			OnReloadMessage instance = ObjectPoolingSystem.GetInstance<OnReloadMessage>();
			instance.Set();
			networkedBehaviour.SendNetworkMessage(instance, autoRelease: true, EMessageReliability.Unreliable);
		}
	}

	private void OnMessage(OnReloadMessage message)
	{
		ZS_WeaponBase currentWeapon = GetCurrentWeapon();
		if (currentWeapon != null)
		{
			// With no weapon equipped, a received reload is ignored.
			currentWeapon.Reload();
		}
	}
}
