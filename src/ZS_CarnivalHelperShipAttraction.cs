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
		// Four travel units per full swing; sound plays on crossing 1 and 3, once each way.
		float num = Time.time / travelTime % 4f;
		if ((lastT < 1f && num > 1f) || (lastT < 3f && num > 3f))
		{
			audioSource.Play();
		}
		lastT = num;
		float num2 = angleCurve.Evaluate(num);
		// From 2 onward the curve value is negated so the ship swings to the opposite side.
		float x = ((!(num < 2f)) ? ((0f - num2) * maxAngle) : (num2 * maxAngle));
		Vector3 localEulerAngles = parent.localEulerAngles;
		localEulerAngles.x = x;
		parent.localEulerAngles = localEulerAngles;
	}
}
