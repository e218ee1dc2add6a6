/*
 * Carries a character and its new body info to listeners. It has no static Call, so the caller
 * must use Update before dispatching.
 */
using UnityEngine;
using ZS;

public class ZS_OnPlayerBodyChangedHelper : PooledObject, ICallbackSystemStruct<ZS_IOnPlayerBodyChanged>
{
    ZS_CharacterControl characterControl;
    ZS_PlayerBodyInfo playerBody;

    public void Update(ZS_CharacterControl characterControl, ZS_PlayerBodyInfo playerBody)
    {
        this.characterControl = characterControl;
        this.playerBody = playerBody;
    }

    void ICallbackSystemStruct<ZS_IOnPlayerBodyChanged>.Call(ZS_IOnPlayerBodyChanged callback)
    {
        callback.OnPlayerBodyChanged(characterControl, playerBody);
    }
}
