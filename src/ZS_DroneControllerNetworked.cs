/*
 * Adds network sync to the drone controller for trigger state and attack position. On the owning
 * client, a new attack position is stored and marked dirty. The next network tick sends only the
 * latest one, so several changes within one tick collapse into one message. Trigger state changes
 * are sent straight away from the owner. Receivers replay both messages through Fire and
 * SetAttackTarget. On a receiver Owner.IsCurrent is false, so replaying does not send the message
 * on again.
 */
using UnityEngine;
using ZS_Messaging;

public class ZS_DroneControllerNetworked : ZS_DroneController
{
    protected override void Awake()
    {
        base.Awake();
        Register<ZS_BuildingTurret.TriggerStateChangedMessage>(EInstancedGameMessages.Turret_TriggerStateChanged, OnMessage);
        Register<UpdateDroneTargetMessage>(UpdateDroneTargetMessage.sMessage, OnMessage);
        // OnUpdateCurrent runs on the network tick, not on every frame.
        NetworkTickCurrentUpdateRegister(OnUpdateCurrent);
    }

    private void OnUpdateCurrent()
    {
        if (setTargetDirty)
        {
            // The flag is cleared even when messages are not being sent, so a skipped update is
            // not retried later.
            setTargetDirty = false;

            if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
            {
                var message = ObjectPoolingSystem.GetInstance<UpdateDroneTargetMessage>();
                message.Set(setTarget);
                SendNetworkMessage(message);
            }
        }
    }

    public class UpdateDroneTargetMessage : InstancedGameMessage
    {
        public Vector3 Target
        {
            get { return (Vector3)target.v; }
            set { target.v = (ZS_Vector3)value; }
        }
        private CompressedVector3 target = new CompressedVector3(1);

        public UpdateDroneTargetMessage() : base(sMessage) { }

        public void Set(Vector3 target)
        {
            this.Target = target;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            // The base fields are read first, then the compressed target.
            target.Parse(parser);
        }

        public static EInstancedGameMessages sMessage = EInstancedGameMessages.Drone_Update;
    }

    Vector3 setTarget;
    bool setTargetDirty;

    public override void SetAttackTarget(Vector3 target)
    {
        base.SetAttackTarget(target);

        // Only the owning client queues the position. Transform targets are not overridden here,
        // so they are never sent.
        if (Owner.IsCurrent)
        {
            this.setTarget = target;
            this.setTargetDirty = true;
        }
    }

    protected override void OnTriggerStateChanged(ZS_WeaponTrigger.TriggerState triggerState)
    {
        base.OnTriggerStateChanged(triggerState);

        if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
        {
            // Both conditions must hold, so receivers that replay a message through Fire send
            // nothing.
            if (Owner.IsCurrent)
            {
                var message = ObjectPoolingSystem.GetInstance<ZS_BuildingTurret.TriggerStateChangedMessage>();
                message.Set(triggerState);
                SendNetworkMessage(message);
            }
        }
    }

    void OnMessage(ZS_BuildingTurret.TriggerStateChangedMessage message)
    {
        Fire(message.TriggerState);
    }
    
    void OnMessage(UpdateDroneTargetMessage message)
    {
        SetAttackTarget(message.Target);
    }
}
