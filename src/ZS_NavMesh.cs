/*
 * Sets Unity NavMesh area costs on awake. Every frame while game time runs, it ticks each enabled
 * ZS_AIPathFinder in the static list. It also forwards graph updates and rescans to the scene's
 * AstarPath.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class ZS_NavMesh : Singleton<ZS_NavMesh>
{
    public static List<ZS_AIPathFinder> list = new List<ZS_AIPathFinder>( );

    [HideInInspector]
    public int minAreaIndex = 11;
    [HideInInspector]
    public int maxAreaIndex = 31;

    private AstarPath navigation;

    #region Configuration
    [SerializeField]
    private DatabaseValueFloat _minAreaCost;
    [SerializeField]
    private DatabaseValueFloat _maxAreaCost;
    #endregion

    protected override void OnAwake( )
    {
        base.OnAwake( );

        this.navigation = FindObjectOfType<AstarPath>( );

        // Costs rise linearly over areas 11 to 31 inclusive, which is 21 areas and 20 steps. For
        // example, a minimum of 1 and a maximum of 21 give an increment of 1, so area 11 costs 1
        // and area 31 costs 21.
        float increment = ( (float)this._maxAreaCost - (float)this._minAreaCost ) / ( this.maxAreaIndex - this.minAreaIndex );

        for( int i = 0; i <= this.maxAreaIndex - this.minAreaIndex; i++ )
        {
            NavMesh.SetAreaCost( this.minAreaIndex + i, (float)this._minAreaCost + increment * i );
        }
    }

    protected void Update( )
    {
        // With the time scale at zero (paused), no path finder is moved.
        if( Time.timeScale <= 0.0f )
            return;

        foreach( var pathFinder in ZS_NavMesh.list )
        {
            if( pathFinder.enabled )
            {
                pathFinder.PathFinderUpdate( );
            }
        }
    }

    public int GetAreaCode( float weight )
    {
        // Maps a weight onto the configured cost range and rounds it to an integer.
        return Mathf.RoundToInt( UnityUtilities.ApplyPercentage( weight, (float)this._minAreaCost, (float)this._maxAreaCost ) );
    }

    public void Dirty( ZS_GraphUpdateInterface graph )
    {
        this.navigation.UpdateGraphs( graph.GraphUpdateScene.GetBounds( ) );
    }

    public void Rescan( )
    {
        this.navigation.Scan( this.navigation.graphs );
    }
}
