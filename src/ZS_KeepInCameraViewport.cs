/*
 * Each LateUpdate, moves this object smoothly toward its parent's position, kept inside an inset
 * rectangle of the main camera's view and within a distance band from the camera. The plane
 * through the parent, facing along the camera's view, supplies the depth at which the view
 * rectangle is measured.
 */
using UnityEngine;

public class ZS_KeepInCameraViewport : ZS_MonoBehaviour
{
	[SerializeField]  private float minDistance       = 1;
	[SerializeField]  private float maxDistance       = 10;
	[SerializeField]  private float corner            = 0.05f;
	[SerializeField]  private float lerpModifier      = 1;
	/// <summary>
	/// The last clamped goal position, kept between frames.
	/// </summary>
	protected              ZS_Vector3 target;

	private static readonly Vector3[] sCorners = new Vector3[ 4 ];

	protected void OnEnable()
	{
		Transform tr = transform;
		// Starts the object exactly on its parent, so the first lerp begins from there. The later
		// tr.parent lookup needs a parent.
		tr.localPosition = Vector3.zero;
		target = tr.position;
	}

	protected void LateUpdate()
	{
		Camera c = Camera.main;
		if ( c )
		{
			// # get data
			Transform tr     = transform;
			Vector3   trPos  = tr.parent.position;
			Transform camTr  = c.transform;
			Vector3   camPos = camTr.position;
			Vector3   camFwd = camTr.forward;


			// # set horizon to trPos
			Plane plane = new Plane( camFwd, trPos );

			// cast Ray from Camera forward to get distance to 'horizon, camPos -> trPos'
			Ray   ray           = new Ray( camPos, camFwd );
			float distToPlaneTr = 0;
			bool  res           = plane.Raycast( ray, out distToPlaneTr );
			if ( res )
			{
				// # get coordinates of specyfic rect (omit corners of viewport)
				float xy      = corner;
				// With corner 0.05, the viewport rect runs from 0.05 to 0.95 on both axes, so the
				// view's outer 5% on each side is left out.
				float wh      = 1f - corner * 2f;
				Rect  cameraR = new Rect( xy, xy, wh, wh );

				// # get points under camInner rect
				c.CalculateFrustumCorners( cameraR, distToPlaneTr, c.stereoActiveEye, sCorners );
				// CalculateFrustumCorners gives camera-local points, so only the two opposite
				// corners used below are turned into world space.
				sCorners[ 0 ] = camTr.TransformPoint( sCorners[ 0 ] );
				sCorners[ 2 ] = camTr.TransformPoint( sCorners[ 2 ] );

				// # clamp trPos onto new bounds
				trPos.x = Mathf.Clamp( trPos.x, sCorners[ 0 ].x, sCorners[ 2 ].x );
				trPos.y = Mathf.Clamp( trPos.y, sCorners[ 0 ].y, sCorners[ 2 ].y );
				trPos.z = Mathf.Clamp( trPos.z, sCorners[ 0 ].z, sCorners[ 2 ].z );
				target = trPos;

				// # get data
				ZS_Vector3 dif  = target - camPos;
				float      dist = dif.magnitude;

				// # limit distance
				if ( dist < minDistance || dist > maxDistance )
				{
					// For example, with the band 1 to 10 and a distance of 15, the offset is
					// shortened to length 10 along the same direction.
					dist = Mathf.Clamp( dist, minDistance, maxDistance );
					dif = dif.normalized * dist;
					target = camPos + dif;
				}

				// The lerp factor is framerate-scaled: at 60 fps with lerpModifier 1, each frame
				// covers about 1.7% of the remaining gap.
				tr.position = Vector3.Lerp( tr.position, target, Time.deltaTime * lerpModifier );
			}
			else
			{
				// When the ray misses the plane, the object sits one unit behind the camera along
				// its forward axis.
				tr.position = camPos - camFwd;
			}
		}

	}
}
