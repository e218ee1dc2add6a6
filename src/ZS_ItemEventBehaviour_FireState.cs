using UnityEngine;

/// <summary>
/// Class that communicates logic with sound/animation script
/// to let them know the weapon state they need to make the audio &
/// animation for, as well as to set the fire rate accordingly to that
/// animation/audio. 
/// </summary>
public class ZS_ItemEventBehaviour_FireState : ZS_ItemEventBehaviour_Fire
{
}
