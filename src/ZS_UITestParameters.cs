/*
 * Asset that lists resolutions for UI testing and returns those within an inclusive minimum and
 * maximum.
 */
using System.Collections.Generic;
using UnityEngine;

[ CreateAssetMenu ( fileName = "uitest.asset", menuName = "ZombieSurvival/Debug/UI Test parameters" ) ]
public class ZS_UITestParameters : ScriptableObject
{
	// Methods
	public Vector2 [] GetTestingResolutions ()
	{
		List < Vector2 > _resolutions = new List < Vector2 > ( testingResolutions.Length );

		foreach ( Vector2 _resolution in testingResolutions ) {
			// Both bounds are inclusive on each axis: 1920x1080 passes the defaults, while 800x600
			// fails the 1024 minimum width.
			if ( _resolution.x >= minResolution.x && _resolution.x <= maxResolution.x && _resolution.y >= minResolution.y && _resolution.y <= maxResolution.y ) {
				_resolutions.Add ( _resolution );
			}
		}

		return _resolutions.ToArray ();
	}

	// Fields
	public Vector2 minResolution = new Vector2 ( 1024, 768 );

	public Vector2 maxResolution = new Vector2 ( 10000, 10000 );

	public Vector2 [] testingResolutions = new Vector2 [] { new Vector2 ( 1920, 1080 ) };
}
