/*
 * Timeline behaviour that, on each processed frame, moves a cinematic camera timeline to the
 * playable's current time.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

public class ZS_CinematicCameraBehaviour : PlayableBehaviour
{
	public CinematicCameraTimeline timeline;

	public Func<Transform> targetTransform;

	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
	{
		base.ProcessFrame(playable, info, playerData);
		double time = playable.GetTime();
		// targetTransform is called every frame, so it must be set before playback and can return
		// a different target as playback goes on.
		timeline.UpdateAnimation((float)time, targetTransform());
	}
}
