/*
 * Spins its transform at a constant rate; the serialised values are degrees per second around each
 * axis, so a rotateY of 90 gives a quarter turn each second.
 */
using UnityEngine;

public class ZS_RotateScript : ZS_MonoBehaviour
{
	[ SerializeField ]
	private float rotateX;

	[ SerializeField ]
	private float rotateY;

	[ SerializeField ]
	private float rotateZ;

	// Methods
	protected void Update ()
	{
		Vector3 _angles = new Vector3 ( rotateX, rotateY, rotateZ ) * Time.deltaTime;

		transform.Rotate ( _angles );
	}
}
