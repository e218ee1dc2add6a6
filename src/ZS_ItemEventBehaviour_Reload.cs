using UnityEngine;

/// <summary>
/// Covers the logic needed to pick plug in event logic for
/// reload, but not tied to any physical action.
/// </summary>
public class ZS_ItemEventBehaviour_Reload : ZS_Behaviour_Base
{
}
