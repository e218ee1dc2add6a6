/*
 * UI event that carries a body type index and that body's player info; ZS_UICustomizator listens
 * for it to set its body slider and rebuild its controls.
 */
using UnityEngine;

public class ZS_HostRoomEvent_SetCustomizatorInformation : ZS_UIEvent
{
    public int bodyType;
    public ZS_PlayerBodyInfo playerBodyInfo;

    public ZS_HostRoomEvent_SetCustomizatorInformation(int bodyType, ZS_PlayerBodyInfo playerBodyInfo)
    {
        this.bodyType = bodyType;
        this.playerBodyInfo = playerBodyInfo;
    }
}
