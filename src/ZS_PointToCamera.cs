/*
 * Copies the main camera's rotation onto this object each LateUpdate, in the editor too, so it
 * stays parallel to the view plane.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ZS_PointToCamera : ZS_MonoBehaviour
{
	protected void LateUpdate()
	{
		Camera cam = Camera.main;
		if ( cam )
		{
			Transform camTr = cam.transform;
			transform.rotation = Quaternion.LookRotation( camTr.forward, camTr.up );
		}
	}
}
