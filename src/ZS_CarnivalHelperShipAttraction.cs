/*
 * Rocks a ship about its local x axis along an animation curve over a four-unit phase cycle. The
 * curve value is negated once the phase reaches 2, so the ship swings to the opposite side. A
 * sound plays each time the phase passes 1 or 3.
 */
using UnityEngine;

public class ZS_CarnivalHelperShipAttraction : ZS_CarnivalHelper
{
	[SerializeField]
	private Transform parent;

	[SerializeField]
	private float maxAngle;

	[SerializeField]
	private AnimationCurve angleCurve;

	[SerializeField]
	private float travelTime;

	[SerializeField]
	private AudioSource audioSource;

	private float lastT = float.MaxValue;

	protected override void OnValidate()
	{
		base.OnValidate();
		EnsureNotStatic(parent);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		// Each phase unit lasts travelTime seconds, so one full swing there and back takes four
		// travelTime.
		float t = Time.time / travelTime % 4f;
		if ((lastT < 1f && t > 1f) || (lastT < 3f && t > 3f))
		{
			audioSource.Play();
		}
		lastT = t;
		float curveValue = angleCurve.Evaluate(t);
		float x = ((!(t < 2f)) ? ((0f - curveValue) * maxAngle) : (curveValue * maxAngle));
		Vector3 localEulerAngles = parent.localEulerAngles;
		localEulerAngles.x = x;
		parent.localEulerAngles = localEulerAngles;
	}
}
