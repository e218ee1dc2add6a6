/*
 * Test component for dynamic path requests. RequestPath gives the ground-plane x and z of the from
 * and to transforms. FinishedRequest stores the returned path, and OnDrawGizmos draws it as red
 * segments 1 unit above the ground.
 */
using UnityEngine;

public class ZS_TestRequestDynamicPath : ZS_MonoBehaviour
{
    #region Fields
    public Transform fromTransform;
    public Transform toTransform;
    public ZS_AIPathFinder pathFinder;
    public ZS_NavMesh navMesh;
    #endregion

    protected void Awake( )
    {
        this.pathFinder = this.GetComponent<ZS_AIPathFinder>( );
        this.navMesh = ZS_NavMesh.Instance;
    }

    protected void Update( )
    {

    }

    private ZS_Vector2[] path;
    protected void OnDrawGizmos( )
    {
        // The path is null until a request finishes, and it needs at least two points to draw a
        // segment.
        if( this.path != null && this.path.Length >= 2 )
        {
            Gizmos.color = Color.red;
            for( int i = 0; i < this.path.Length - 1; i++ )
            {
                int i1 = i;
                int i2 = i + 1;

                Gizmos.DrawLine( this.path[i1].XZY( 1.0f ), this.path[i2].XZY( 1.0f ) );
            }
        }
    }

    public void RequestPath( out ZS_Vector2 from, out ZS_Vector2 to )
    {
        from = new ZS_Vector2( this.fromTransform.position.x, this.fromTransform.position.z );
        to = new ZS_Vector2( this.toTransform.position.x, this.toTransform.position.z );
    }

    public void FinishedRequest( ZS_Vector2[] newPath )
    {
        this.path = newPath;
    }
}
