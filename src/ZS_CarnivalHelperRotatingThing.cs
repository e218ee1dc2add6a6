/*
 * Swings a parent about its local x axis along an animation curve over a four-unit cycle, while a
 * child spins steadily about its y axis. In the second half of the cycle the curve value is
 * negated, so the parent swings to the other side. A sound plays as the phase passes 1 and 3.
 */
using UnityEngine;

public class ZS_CarnivalHelperRotatingThing : ZS_CarnivalHelper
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
	private Transform rotateParent;

	[SerializeField]
	private float rotateSpeed;

	[SerializeField]
	private AudioSource audioSource;

	/// <summary>
	/// Starting at float.MaxValue means neither crossing test passes on the first frame, so no
	/// sound plays then.
	/// </summary>
	private float lastT = float.MaxValue;

	protected override void OnValidate()
	{
		base.OnValidate();
		EnsureNotStatic(parent);
		EnsureNotStatic(rotateParent);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		// Example: with a travelTime of 2, a Time.time of 5 gives t = 2.5, which is in the second
		// half, so the angle is -curve(2.5) × maxAngle.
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
		Vector3 localEulerAngles2 = rotateParent.localEulerAngles;
		localEulerAngles2.y += rotateSpeed * Time.deltaTime;
		rotateParent.localEulerAngles = localEulerAngles2;
	}
}
