/*
 * Holds several SquaredDonut areas and picks a random point from one of them, weighting each by
 * its area, so points are spread evenly over their total surface.
 */
using System;
using UnityEngine;

[Serializable]
public class ZS_SquaredDonutCollection
{
	[SerializeField] ZS_SquaredDonut[] areas;

	public void	DrawGizmo( ZS_Vector3 position, Color color )
	{
		for ( int i = 0; i < areas.Length; ++i )
			areas[i].DrawGizmo( position, color );
	}

	public ZS_Vector2  	GetRandomPosition( ZS_Vector2 centre )
	{
		float 	allAreas	= 0;
		float 	distance;
		float 	scan	= 0;

		for ( int i = 0; i < areas.Length; ++i )
			allAreas += areas[ i ].Area();

		// The draw is compared against a running sum. For example, areas 12 and 4 give ranges
		// [0,12) and [12,16); a draw of 13 selects the second.
		distance = RandWrapper.Random( 0, allAreas );
		scan = 0;

		for ( int i = 0; i < areas.Length; ++i )
		{
			float nextScan = scan + areas[ i ].Area();
			if ( scan <= distance && distance < nextScan )
			{
				return areas[ i ].GetRandomPosition( centre );
			}
			scan = nextScan;
		}

		// Reached when no cumulative range contains the draw, such as with an empty array.
		throw new Exception( "Failed to return a valid position, this shouldn't happen" );
	}
}
