/*
 * Spins the ride about its local y axis at a speed that does not depend on frame rate. Each frame
 * it also sets two groups of seats to their own fixed local x tilt, before the parent turns. Null
 * entries in either seat array are skipped.
 */
using UnityEngine;

public class ZS_CarnivalHelperWhilwind : ZS_CarnivalHelper
{
	[SerializeField]
	private Transform parent;

	[SerializeField]
	private float rotationSpeed;

	[SerializeField]
	private float seatAngle1;

	[SerializeField]
	private Transform[] seats1;

	[SerializeField]
	private float seatAngle2;

	[SerializeField]
	private Transform[] seats2;

	protected override void OnValidate()
	{
		base.OnValidate();
		EnsureNotStatic(parent);
		EnsureNotStatic(seats1);
		EnsureNotStatic(seats2);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		UpdateSeats(seatAngle1, seats1);
		UpdateSeats(seatAngle2, seats2);
		Vector3 localEulerAngles = parent.localEulerAngles;
		localEulerAngles.y += rotationSpeed * Time.deltaTime;
		parent.localEulerAngles = localEulerAngles;
	}

	/// <summary>
	/// Only the x angle is overwritten; each seat keeps its local y and z angles, so the tilt is
	/// relative to the seat's parent.
	/// </summary>
	private static void UpdateSeats(float angle, Transform[] seats)
	{
		Transform[] array = seats;
		foreach (Transform transform in array)
		{
			if (!(transform == null))
			{
				Vector3 localEulerAngles = transform.localEulerAngles;
				localEulerAngles.x = angle;
				transform.localEulerAngles = localEulerAngles;
			}
		}
	}
}
