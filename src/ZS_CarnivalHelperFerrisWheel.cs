/*
 * Turns the wheel about its local x axis at an angle taken straight from elapsed game time. It
 * then sets each cart's world x rotation to zero so the carts stay level while the wheel turns.
 */
using UnityEngine;

public class ZS_CarnivalHelperFerrisWheel : ZS_CarnivalHelper
{
	[SerializeField]
	private Transform ferrisWheel;

	[SerializeField]
	private Transform[] carts;

	[SerializeField]
	private float rotationSpeed = 1f;

	protected override void OnValidate()
	{
		base.OnValidate();
		EnsureNotStatic(ferrisWheel);
		EnsureNotStatic(carts);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		// The angle is worked out from Time.time rather than added up frame by frame, so it
		// depends only on elapsed time. Null carts are skipped.
		ferrisWheel.localEulerAngles = new Vector3(rotationSpeed * Time.time, 0f, 0f);
		Transform[] array = carts;
		foreach (Transform transform in array)
		{
			if (!(transform == null))
			{
				Vector3 eulerAngles = transform.eulerAngles;
				eulerAngles.x = 0f;
				transform.eulerAngles = eulerAngles;
			}
		}
	}
}
