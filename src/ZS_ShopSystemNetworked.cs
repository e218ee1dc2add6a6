/*
 * Networked shop built on ZS_ShopSystem. The host runs the base purchase logic directly, while
 * other clients pre-check their cash locally and send a request message to the server instead. The
 * server resolves the sender to a connected player and the prefab ID to a known prefab, checks the
 * price again and then calls the same Buy method, which on the host takes the base path. For
 * equipment, a successful server-side purchase sends OnEquipmentBoughtMessage back to the buyer,
 * and there it raises equipment-bought callbacks. Message handlers are registered on the networked
 * behaviour in OnEnable.
 */
using Serialization;
using UnityEngine;

public partial class ZS_ShopSystemNetworked : ZS_ShopSystem
{
    /// <summary>
    /// Client-to-server request to buy a weapon prefab into a given slot.
    /// </summary>
    public class RequestBuyWeaponMessage : InstancedGameMessage
    {
        public PlayerIdentity PlayerIdentity;

        /// <summary>
        /// Backing byte for ItemSlot, serialized as a SmallInt; the casts in ItemSlot mean any enum
        /// value above 255 would be truncated.
        /// </summary>
        private byte itemSlot;

        public NetworkedPrefabID NetworkedPrefabID;

        public ZS_ItemSelector.WeaponSlot ItemSlot
        {
            get
            {
                return (ZS_ItemSelector.WeaponSlot) itemSlot;
            }
            set
            {
                itemSlot = (byte)value;
            }
        }

        public RequestBuyWeaponMessage()
            : base(EInstancedGameMessages.Shop_RequestBuyWeapon)
        {
        }

        public void Set(
            PlayerIdentity playerIdentity,
            ZS_ItemSelector.WeaponSlot itemSlot,
            NetworkedPrefabID networkedPrefabID)
        {
            PlayerIdentity = playerIdentity;
            ItemSlot = itemSlot;
            NetworkedPrefabID = networkedPrefabID;
        }

        /// <summary>
        /// The same OnParse is used for reading and for writing, so this order (identity, then
        /// prefab ID, then slot) defines the message layout.
        /// </summary>
        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            PlayerIdentity.Parse(parser);
            NetworkedPrefabID.Parse(parser);

            parser.Serialize(ref itemSlot, SerializationType.SmallInt, nameof(itemSlot));
        }
    }

    /// <summary>
    /// Client-to-server request to buy an equipment prefab; unlike the weapon request, it carries
    /// no slot.
    /// </summary>
    public class RequestBuyEquipmentMessage : InstancedGameMessage
    {
        public PlayerIdentity PlayerIdentity;
        public NetworkedPrefabID NetworkedPrefabID;

        public RequestBuyEquipmentMessage()
            : base(EInstancedGameMessages.Shop_RequestBuyEquipment)
        {
        }

        public void Set(
            PlayerIdentity playerIdentity,
            NetworkedPrefabID networkedPrefabID)
        {
            PlayerIdentity = playerIdentity;
            NetworkedPrefabID = networkedPrefabID;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            PlayerIdentity.Parse(parser);
            NetworkedPrefabID.Parse(parser);
        }
    }

    /// <summary>
    /// Server-to-buyer notice that an equipment purchase succeeded, identified by prefab ID alone.
    /// </summary>
    public class OnEquipmentBoughtMessage : InstancedGameMessage
    {
        public NetworkedPrefabID NetworkedPrefabID;

        public OnEquipmentBoughtMessage()
            : base(EInstancedGameMessages.Shop_EquipmentBought)
        {
        }

        public void Set(NetworkedPrefabID id)
        {
            NetworkedPrefabID = id;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            NetworkedPrefabID.Parse(parser);
        }
    }

    /// <summary>
    /// Same fields and layout as RequestBuyWeaponMessage, sent under the Shop_RequestBuyItem ID.
    /// </summary>
    public class RequestBuyItemMessage : InstancedGameMessage
    {
        public PlayerIdentity PlayerIdentity;

        private byte itemSlot;

        public NetworkedPrefabID NetworkedPrefabID;

        public ZS_ItemSelector.WeaponSlot ItemSlot
        {
            get
            {
                return (ZS_ItemSelector.WeaponSlot) itemSlot;
            }
            set
            {
                itemSlot = (byte)value;
            }
        }

        public RequestBuyItemMessage()
            : base(EInstancedGameMessages.Shop_RequestBuyItem)
        {
        }

        public void Set(
            PlayerIdentity playerIdentity,
            ZS_ItemSelector.WeaponSlot itemSlot,
            NetworkedPrefabID networkedPrefabID)
        {
            PlayerIdentity = playerIdentity;
            ItemSlot = itemSlot;
            NetworkedPrefabID = networkedPrefabID;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            PlayerIdentity.Parse(parser);
            NetworkedPrefabID.Parse(parser);

            parser.Serialize(ref itemSlot, SerializationType.SmallInt, nameof(itemSlot));
        }
    }

    /// <summary>
    /// Carries the same fields as the item request, under the Shop_BuyItem ID.
    /// </summary>
    public class OnBuyItemMessage : InstancedGameMessage
    {
        public PlayerIdentity PlayerIdentity;

        private byte itemSlot;

        public NetworkedPrefabID NetworkedPrefabID;

        public ZS_ItemSelector.WeaponSlot ItemSlot
        {
            get
            {
                return (ZS_ItemSelector.WeaponSlot) itemSlot;
            }
            set
            {
                itemSlot = (byte)value;
            }
        }

        public OnBuyItemMessage()
            : base(EInstancedGameMessages.Shop_BuyItem)
        {
        }

        public void Set(
            PlayerIdentity playerIdentity,
            ZS_ItemSelector.WeaponSlot itemSlot,
            NetworkedPrefabID networkedPrefabID)
        {
            PlayerIdentity = playerIdentity;
            ItemSlot = itemSlot;
            NetworkedPrefabID = networkedPrefabID;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            PlayerIdentity.Parse(parser);
            NetworkedPrefabID.Parse(parser);

            // Unlike in the request messages, the slot here is serialized without
            // SerializationType.SmallInt, so reader and writer must both use this overload for the
            // layout to match.
            parser.Serialize(ref itemSlot, nameof(itemSlot));
        }
    }

    /// <summary>
    /// Looked up through CachedComponent on this object, a parent or a child; all handler
    /// registration and message sending go through it.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private CachedComponent<ZS_NetworkedMonoBehaviour> networkedBehaviour;
    private ZS_NetworkedMonoBehaviour NetworkedBehaviour
    {
        get
        {
            return networkedBehaviour.GetComponent;
        }
    }

    /// <summary>
    /// The cached lookup is built in the constructor, so it exists before OnEnable reads
    /// NetworkedBehaviour.
    /// </summary>
    public ZS_ShopSystemNetworked()
    {
        networkedBehaviour = new CachedComponent<ZS_NetworkedMonoBehaviour>(
            this,
            ESourceOfCachedComponent.ComponentOnSelfOrParentOrChild,
            true, true, false, false);
    }

    /// <summary>
    /// Each Register call is matched to the OnMessage overload for its message type; the request
    /// handlers receive the sender's identity, while the equipment-bought handler receives only the
    /// message.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        ZS_NetworkedMonoBehaviour networkedBehaviour = NetworkedBehaviour;
        networkedBehaviour.Register<RequestBuyEquipmentMessage>(
            EInstancedGameMessages.Shop_RequestBuyEquipment,
            OnMessage);
        networkedBehaviour.Register<OnEquipmentBoughtMessage>(
            EInstancedGameMessages.Shop_EquipmentBought,
            OnMessage);

        networkedBehaviour.Register<RequestBuyItemMessage>(
            EInstancedGameMessages.Shop_RequestBuyItem,
            OnMessage);
        networkedBehaviour.Register<RequestBuyWeaponMessage>(
            EInstancedGameMessages.Shop_RequestBuyWeapon,
            OnMessage);
        networkedBehaviour.Register<OnBuyItemMessage>(
            EInstancedGameMessages.Shop_BuyItem,
            OnMessage);
        
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Server-side handler; the buyer is looked up from the network sender, not from the
    /// PlayerIdentity stored in the message.
    /// </summary>
    private void OnMessage(PlayerIdentity sender, RequestBuyWeaponMessage message)
    {
        ZS_GameManagerClient.ConnectedPlayer player = SingletonBase<ZS_GameManagerClient>.Instance.GetConnectedPlayer(sender);
        if (player == null)
        {
            Debug.LogError("Failed to get the connected player");
            return;
        }

        // An ID that maps to no known weapon prefab is logged and dropped before anything is
        // charged.
        ZS_WeaponBase weaponPrefab = ZS_MultiplayerPrefabContainer.GetObject<ZS_WeaponBase>(message.NetworkedPrefabID);
        if (weaponPrefab == null)
        {
            // A client may be cheating by sending us an item that we don't even know
            Debug.LogError("Failed to recognise the provided item");
            return;
        }

        // The price is checked again against the server's record of the player's cash before
        // BuyWeapon, which on the host runs the base purchase.
        if (ZS_ShopSystem.CanBuy(player, weaponPrefab.ItemPrice()))
        {
            BuyWeapon(player.connectedPlayer.player, message.ItemSlot, weaponPrefab);
        }
        else
        {
            Debug.LogError("The given player can't actually buy anything");
        }
    }

    public override bool BuyWeapon(
        ZS_ConnectedPlayerObject assignedPlayer,
        ZS_ItemSelector.WeaponSlot itemSlot,
        ZS_WeaponBase weapon)
    {
        // On the host, the base method charges and grants directly, and its result is returned
        // unchanged.
        if (PlatformIntegrationBase.Matchmaking.AreWeHost)
        {
            // We're the server. Buy this weapon if it's available
            if (base.BuyWeapon(
                assignedPlayer,
                itemSlot,
                weapon))
            {
                return true;
            }

            return false;
        }

        // We're not the server. Check if we can actually buy this weapon
        if (!ZS_ShopSystem.CanBuy(weapon.ItemPrice()))
        {
            return false;
        }

        // See if we can get this weapon

        RequestBuyWeaponMessage message = ObjectPoolingSystem.GetInstance<RequestBuyWeaponMessage>();
        message.Set(
            assignedPlayer.PlayerIdentity,
            itemSlot,
            ZS_MultiplayerPrefabContainer.GetPrefabID(weapon));

        // Returns true once the request is sent, so true here means requested, not bought; the
        // server may still refuse.
        NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Server, message);

        return true;
    }

    public override bool BuyEquipment(
        ZS_ConnectedPlayerObject assignedPlayer,
        ZS_BuyableEquipment item)
    {
        if (PlatformIntegrationBase.Matchmaking.AreWeHost)
        {
            // We are the server. Buy this equipment if it's available
            if (base.BuyEquipment(
                assignedPlayer,
                item))
            {
                return true;
            }

            return false;
        }

        // We're not the server. Check if we can actually buy this equipment
        int itemPrice = item.ItemPrice();
        // Unlike BuyWeapon, this pre-check looks up the player behind assignedPlayer instead of
        // the current player.
        if (!ZS_ShopSystem.CanBuy(SingletonBase<ZS_GameManagerClient>.Instance.GetConnectedPlayer(assignedPlayer.PlayerIdentity), itemPrice))
        {
            return false;
        }

        // See if we can get this equipment
        RequestBuyEquipmentMessage message = ObjectPoolingSystem.GetInstance<RequestBuyEquipmentMessage>();
        message.Set(
            assignedPlayer.PlayerIdentity,
            ZS_MultiplayerPrefabContainer.GetPrefabID(item));

        // True means the request went out; on success the server later answers with
        // OnEquipmentBoughtMessage.
        NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Server, message);

        return true;
    }

    /// <summary>
    /// Runs on the buyer's side when the server confirms an equipment purchase; it only raises
    /// callbacks, because the purchase itself already happened on the server.
    /// </summary>
    private void OnMessage(OnEquipmentBoughtMessage message)
    {
        ZS_BuyableEquipment item = ZS_MultiplayerPrefabContainer.GetObject<ZS_BuyableEquipment>(message.NetworkedPrefabID);
        if (item == null)
        {
            DebugWrapper.LogException(
                "Failed to recognise the provided item",
                DebugWrapper.ErrorSeverity.High);

            // Ignore this message. It's not something the user can fix and shouldn't crash the game,
            // because it has no idea it's happening
            return;
        }

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnEquipmentBought>.ShouldCall())
        {
            ZS_IOnEquipmentBoughtHelper.Call(
                item);
        }
    }

    /// <summary>
    /// Server-side handler for equipment requests; it looks up the buyer from the sender and the
    /// prefab from the server's own prefab table.
    /// </summary>
    private void OnMessage(PlayerIdentity player, RequestBuyEquipmentMessage message)
    {
        ZS_GameManagerClient.ConnectedPlayer connectedPlayer = SingletonBase<ZS_GameManagerClient>.Instance.GetConnectedPlayer(player);
        if (connectedPlayer == null)
        {
            Debug.LogError("Failed to get the connected player");
            return;
        }

        ZS_BuyableEquipment equipmentPrefab = ZS_MultiplayerPrefabContainer.GetObject<ZS_BuyableEquipment>(message.NetworkedPrefabID);
        if (equipmentPrefab == null)
        {
            // A client may be cheating by sending us an item that we don't even know
            DebugWrapper.LogException(
                "Failed to recognise the provided item",
                DebugWrapper.ErrorSeverity.High);
            return;
        }

        if (ZS_ShopSystem.CanBuy(connectedPlayer, equipmentPrefab.ItemPrice()))
        {
            // The confirmation is sent only if BuyEquipment returns true, and only when
            // ShouldSendMessages is set.
            if (BuyEquipment(connectedPlayer.connectedPlayer.player, equipmentPrefab))
            {
                if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
                {
                    OnEquipmentBoughtMessage boughtMessage = ObjectPoolingSystem.GetInstance<OnEquipmentBoughtMessage>();
                    boughtMessage.Set(message.NetworkedPrefabID);

                    // Sent to the requesting player alone, not broadcast.
                    NetworkedBehaviour.SendNetworkMessage(player, boughtMessage);
                }
            }
        }
        else
        {
            Debug.LogError("The given player can't actually buy anything");
        }
    }

    /// <summary>
    /// There is no host branch here; the base purchase runs on whichever machine calls this method.
    /// </summary>
    public override bool BuyUsableItem(
        ZS_ConnectedPlayerObject assignedPlayer,
        ZS_UsableItem item)
    {
        return base.BuyUsableItem(assignedPlayer, item);
    }
}
