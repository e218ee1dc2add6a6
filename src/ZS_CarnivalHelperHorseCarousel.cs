/*
 * Turns the carousel about its local y axis by rotationSpeed degrees per second, adding to the
 * angle each frame.
 */
using UnityEngine;

public class ZS_CarnivalHelperHorseCarousel : ZS_CarnivalHelper
{
	[SerializeField]
	private Transform parent;

	[SerializeField]
	private float rotationSpeed;

	protected override void OnValidate()
	{
		base.OnValidate();
		EnsureNotStatic(parent);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		Vector3 localEulerAngles = parent.localEulerAngles;
		// Scaling by deltaTime keeps the turning speed the same at any frame rate.
		localEulerAngles.y += rotationSpeed * Time.deltaTime;
		parent.localEulerAngles = localEulerAngles;
	}
}
