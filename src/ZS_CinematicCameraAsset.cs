/*
 * Timeline asset that holds a cinematic camera timeline and a target name, and creates a playable
 * that runs ZS_CinematicCameraBehaviour.
 */
using UnityEngine;
using UnityEngine.Playables;

public class ZS_CinematicCameraAsset : PlayableAsset
{
	public CinematicCameraTimeline timeline;

	[TooltipAttribute("Empty name indicates to use a cinematic camera from the player, else it will find the given object")]
	public string targetName = "";

	public override Playable CreatePlayable(PlayableGraph graph, UnityEngine.GameObject owner)
	{
		UnityEngine.Debug.LogWarning("NotImplemented", this);
		// The timeline and targetName fields are not passed to the behaviour here.
		return ScriptPlayable<ZS_CinematicCameraBehaviour>.Create(graph, 0);
	}
}
