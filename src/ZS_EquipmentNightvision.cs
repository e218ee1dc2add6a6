/*
 * A toggle item whose every state change is broadcast to registered night-vision listeners, along
 * with the owning character and the new on/off value.
 */
using System;

[Serializable]
public class ZS_EquipmentNightvision : ZS_EquipmentToggle
{
    public override void OnUse(bool isActive)
    {
        base.OnUse(isActive);

        if (GlobalCallbackSystem.ShouldCall<ZS_IOnEnableNightvision>())
        {
            GlobalCallbackSystem.CallCallback<ZS_IOnEnableNightvision>(callback => callback.OnEnableNightvision(CharacterControl, isActive));
        }
    }
}
