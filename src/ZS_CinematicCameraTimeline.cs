/*
 * Passes a time and a play direction to a serialized camera timeline, which moves the given
 * camera's transform.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// This attribute makes Update and OnValidate run in the editor as well as in play mode.
/// </summary>
[ExecuteInEditMode]
public class ZS_CinematicCameraTimeline : ZS_MonoBehaviour
{
	protected void Update()
	{
		Debug.LogWarning("NotImplemented");
	}

	protected override void OnValidate()
	{
		base.OnValidate();
		Debug.LogWarning("NotImplemented");
	}

	public bool UpdateAnimation(float time, bool reversed, Camera c)
	{
		// The direction is set before the timeline is evaluated, so this call already plays in
		// that direction.
		this.timeline.isReversed = reversed;
		return this.timeline.UpdateAnimation(time, c.transform);
	}

	protected void OnDrawGizmosSelected()
	{
		Debug.LogWarning("NotImplemented");
	}

	[SerializeField]
	private CinematicCameraTimeline timeline;

	public float currentTime;

	public bool autoPlay;
}
