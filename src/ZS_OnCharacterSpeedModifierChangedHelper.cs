/*
 * A data-free notice that a character speed modifier changed. Update exists only to match the
 * other pooled helpers.
 */
using UnityEngine;
using ZS;

public class ZS_OnCharacterSpeedModifierChangedHelper : PooledObject, ICallbackSystemStruct<ZS_IOnCharacterSpeedModifierChanged>
{
    public void Update()
    {
    }

    void ICallbackSystemStruct<ZS_IOnCharacterSpeedModifierChanged>.Call(ZS_IOnCharacterSpeedModifierChanged callback)
    {
        callback.OnCharacterSpeedModifierChanged();
    }
}
