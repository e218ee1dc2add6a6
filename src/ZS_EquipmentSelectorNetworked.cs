/*
 * Shares equipment state and unique-upgrade unlocks across a networked session. Each local state
 * change sends the item's index and active flag, and a sync request sends all three current
 * states. Unlocks happen only on the host, which then broadcasts the upgrade name. Incoming
 * message handlers are registered in Awake and apply changes through calls that do not send again,
 * so a received change is not echoed back.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ZS_EquipmentSelectorNetworked : ZS_EquipmentSelector, ZS_IOnRequestSync
{
    [SerializeField, HideInInspector]
    private CachedComponent<ZS_NetworkedMonoBehaviour> networkedBehaviour;

    private ZS_NetworkedMonoBehaviour NetworkedBehaviour
    {
        get { return networkedBehaviour.GetComponent; }
    }

    public ZS_EquipmentSelectorNetworked()
    {
        // Created in the constructor so the cache already exists when Awake uses
        // NetworkedBehaviour.
        networkedBehaviour = new CachedComponent<ZS_NetworkedMonoBehaviour>(this);
    }

    protected override void Awake()
    {
        base.Awake();
        NetworkedBehaviour.Register<UnlockUniqueMessage>(EInstancedGameMessages.EquipmentSelector_UnlockUnique, OnMessage);
        NetworkedBehaviour.Register<OnEquipmentStateChangedMessage>(EInstancedGameMessages.EquipmentSelector_UpdateState, OnMessage);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnRequestSync>.Register(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnRequestSync>.Unregister(this);
    }

    void ZS_IOnRequestSync.OnRequestSync(PlayerIdentity player)
    {
        // Every item's current state goes out whichever player asked, each in its own pooled
        // message.
        var laserMsg = ObjectPoolingSystem.GetInstance<OnEquipmentStateChangedMessage>();
        laserMsg.Set(GetIndex(laser), laser.Active);
        NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AutoSelect, laserMsg);

        var nightVisionMsg = ObjectPoolingSystem.GetInstance<OnEquipmentStateChangedMessage>();
        nightVisionMsg.Set(GetIndex(nightvision), nightvision.Active);
        NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AutoSelect, nightVisionMsg);

        var flashlightMsg = ObjectPoolingSystem.GetInstance<OnEquipmentStateChangedMessage>();
        flashlightMsg.Set(GetIndex(flashlight), flashlight.Active);
        NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AutoSelect, flashlightMsg);
    }

    #region Upgrade system

    public override void UnlockUnique(string upgradeName)
    {
        var matchmaking = PlatformIntegrationBase.Matchmaking;

        // Only the host unlocks: it applies the unlock locally first, then tells the others by
        // name if messages should be sent. Other players just log an error.
        if (matchmaking.AreWeHost)
        {
            base.UnlockUnique(upgradeName);

            if (matchmaking.ShouldSendMessages)
            {
                var msg = ObjectPoolingSystem.GetInstance<UnlockUniqueMessage>();
                msg.Set(upgradeName);
                NetworkedBehaviour.SendNetworkMessage(msg);
            }
        }
        else
        {
            Debug.LogError("The given player can't unlock ugprades, only the host can");
        }
    }

    public class UnlockUniqueMessage : InstancedGameMessage
    {
        public string UpgradeName;

        public UnlockUniqueMessage() : base(EInstancedGameMessages.EquipmentSelector_UnlockUnique) { }

        public void Set(string upgradeName)
        {
            UpgradeName = upgradeName;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            // The field order here sets the message layout, after the base fields.
            parser.Serialize(ref UpgradeName, "UpgradeName");
        }
    }

    private void OnMessage(UnlockUniqueMessage message)
    {
        var upgrade = GetUpgrade(message.UpgradeName);

        if (upgrade == null)
        {
            Debug.LogError("There is no valid upgrade name for " + message.UpgradeName);
            return;
        }
        // Uses the protected overload, which skips the host check and sends nothing, so receivers
        // apply the host's unlock without rebroadcasting it.
        UnlockUnique(upgrade);
    }

    #endregion

    protected override void UpdateEquipmentState(ZS_EquipmentToggle equipment)
    {
        base.UpdateEquipmentState(equipment);

        // Nothing is sent when matchmaking says messages should not be sent. The base hook runs
        // either way.
        if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
        {
            var msg = ObjectPoolingSystem.GetInstance<OnEquipmentStateChangedMessage>();
            msg.Set(GetIndex(equipment), equipment.Active);
            NetworkedBehaviour.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.AutoSelect, msg);
        }
    }
    private class OnEquipmentStateChangedMessage : InstancedGameMessage
    {
        public uint EquipmentIndex;
        public bool State;

        public OnEquipmentStateChangedMessage() : base(EInstancedGameMessages.EquipmentSelector_UpdateState) { }

        public void Set(int index, bool state)
        {
            // Indexes 0 to 3 from GetIndex keep their value as unsigned and are written with
            // sizeof(uint) * 8 = 32 bits.
            EquipmentIndex = (uint)index;
            State = state;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            parser.Serialize(ref EquipmentIndex, sizeof(uint) * 8, "EquipmentIndex");
            parser.Serialize(ref State, "State");
        }
    }

    private void OnMessage(OnEquipmentStateChangedMessage message)
    {
        // An index that GetEquipment does not map, such as 3, gives null, and the message is
        // dropped.
        var equipment = GetEquipment((int)message.EquipmentIndex);

        if (equipment == null)
            return;

        // OnUse(bool) sets the state without going through UpdateEquipmentState, so applying a
        // remote change sends no message back. Items that cannot be used ignore the change.
        if (equipment.CanUse())
            equipment.OnUse(message.State);

    }
}
