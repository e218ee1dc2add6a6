/*
 * Tells listeners to redraw from the current skill state.
 */
using UnityEngine;

public class ZS_UIEvent_SKillTree_Refresh : ZS_UIEvent
{

}
