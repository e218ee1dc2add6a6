/*
 * Describes a rectangular area, either solid or with a rectangular hole, centred on a given point,
 * and picks uniformly random points inside it. FixInner and FixOuter bring the sizes into a
 * consistent state, with the inner size no larger than the outer. Area supplies the weight that a
 * collection uses to choose between several of these shapes.
 */
using System;
using UnityEngine;

[Serializable]
public struct ZS_SquaredDonut
    
{
    public  bool			positiveNumbersOnly;
    /// <summary>
    /// Sizes are full widths, x by y, with the centre at the middle.
    /// </summary>
    public  ZS_Vector2      outerSize;
    /// <summary>
    /// When full is true, innerSize is ignored and the whole outer rectangle is used.
    /// </summary>
    [SerializeField] private bool full;
    [ConditionalEnable("full", false)] public ZS_Vector2 innerSize;

    public bool IsValid()
    {
        if ( !full )
        {
            if ( innerSize.x > outerSize.x || innerSize.y > outerSize.y ) return false;
        }

        if ( positiveNumbersOnly )
        {
            if (!full && innerSize.x < 0 || innerSize.y < 0) return false;
        }
        return true;
    }

    public void FixInner()
    {
	    if ( positiveNumbersOnly )
	    {
		    innerSize.x = Mathf.Max( innerSize.x, 0 );
		    innerSize.y = Mathf.Max( innerSize.y, 0 );
		    outerSize.x = Mathf.Max( outerSize.x, 0 );
		    outerSize.y = Mathf.Max( outerSize.y, 0 );
	    }

	    // After an inner edit, the inner size is shrunk to fit. For example, inner (5, 2) with
	    // outer (4, 4) becomes (4, 2).
	    innerSize.x = Mathf.Min( innerSize.x, outerSize.x );
	    innerSize.y = Mathf.Min( innerSize.y, outerSize.y );
    }
    public void FixOuter()
    {
	    if ( positiveNumbersOnly )
	    {
		    innerSize.x = Mathf.Max( innerSize.x, 0 );
		    innerSize.y = Mathf.Max( innerSize.y, 0 );
		    outerSize.x = Mathf.Max( outerSize.x, 0 );
		    outerSize.y = Mathf.Max( outerSize.y, 0 );
	    }

	    // After an outer edit, the outer size grows to contain the inner instead.
	    outerSize.x = Mathf.Max( innerSize.x, outerSize.x );
	    outerSize.y = Mathf.Max( innerSize.y, outerSize.y );
    }

	    public void DrawGizmo(ZS_Vector3 position, Color color)
    {
        Gizmos.color = color;
        if ( !full )
        {
	        // The XZY(1) call passes 1 for the third axis, so each rectangle is drawn as a wire
	        // box of height 1.
	        Gizmos.DrawWireCube( position, innerSize.XZY( 1 ) );
        }
        Gizmos.DrawWireCube( position, outerSize.XZY( 1 ) );
    }

    public float Area()
    {
        // For example, outer 4×4 with inner 2×2 gives 16 − 4 = 12.
        float inner = full ? 0 : (innerSize.x* innerSize.y);
        return (outerSize.x* outerSize.y) - inner;
    }

    public ZS_Vector2 GetRandomPosition( ZS_Vector2 centre )
    {
	    Rect result = Rect.zero;
	    ZS_Vector2 outerHalfSize = outerSize * 0.5f;

	    if ( full ) // square
	    {
		    result = new Rect(centre.x - outerHalfSize.x, centre.y - outerHalfSize.y, outerSize.x, outerSize.y);
	    }
	    else
	    {
	        //donut

		    ZS_Vector2 innerHalfSize	= innerSize * 0.5f;

		    float	randomValue			= UnityEngine.Random.Range( 0f, 1f );
		    float	fullArea			= outerSize.x * outerSize.y;
		    float	innerArea			= innerSize.x * innerSize.y;
		    float	donutArea			= fullArea - innerArea;

		    // The ring is split into four rectangles: full-width bottom and top strips, and side
		    // strips as tall as the hole. For outer 4×4 and inner 2×2, each strip is 4×1 and each
		    // side piece is 1×2.
		    ZS_Vector2	northSouth			= new ZS_Vector2( outerSize.x,						( outerSize.y - innerSize.y	) * 0.5f	);
		    // The y term simplifies to innerSize.y.
		    ZS_Vector2	eastWest			= new ZS_Vector2( ( outerSize.x - innerSize.x	) * 0.5f,	outerSize.y - ( outerSize.y - innerSize.y ) );

		    float northSouthArea		= northSouth	 .area;
		    float eastWestArea			= eastWest		 .area;

		    // A draw across the ring's area picks a piece by its share. In the 4×4/2×2 example,
		    // the thresholds are 4, 8 and 10 out of 12: bottom, top, west, then east.
		    float randomDifference		= donutArea * randomValue;
		    float notEast				= northSouthArea;
		    if ( randomDifference <= notEast )
		    {
			    result = new Rect(centre.x - outerHalfSize.x, centre.y - outerHalfSize.y, northSouth.x, northSouth.y);
		    }
		    else // if randomDifference > notEast
		    {
			    float notNorth				= notEast + northSouthArea;
			    if ( randomDifference < notNorth )
			    {
				    result = new Rect(centre.x - outerHalfSize.x, centre.y + innerHalfSize.y, northSouth.x, northSouth.y);
			    }
			    else // if randomDifference > notNorth
			    {

				    float notWest				= notNorth + eastWestArea;
				    if ( randomDifference < notWest )
				    {
					    result = new Rect(centre.x - outerHalfSize.x,					centre.y - innerHalfSize.y, eastWest.x, eastWest.y);
				    }
				    else // if randomDifference > notWest
				    {
					    result = new Rect(centre.x + innerHalfSize.x,					centre.y - innerHalfSize.y, eastWest.x, eastWest.y);
				    }
			    }
		    }
	    }


		    // The final point is uniform within the chosen rectangle, so each point of the ring is
		    // equally likely.
		    float spawnPointX = UnityEngine.Random.Range(result.xMin, result.xMax);
		    float spawnPointY = UnityEngine.Random.Range(result.yMin, result.yMax);
		    return new ZS_Vector2(spawnPointX, spawnPointY);

    }
}
