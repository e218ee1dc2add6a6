/*
 * Test component that sends a NavMeshAgent to a target transform every frame. When selected, it
 * draws a red line to the agent's steering target and blue lines along its path corners. Both are
 * raised slightly above the ground.
 */
using UnityEngine;
using UnityEngine.AI;

public class ZS_TestAI : MonoBehaviour
{
    #region Configuration
    [SerializeField]
    private NavMeshAgent agent;

    [SerializeField]
    private Transform target;
    #endregion

    protected void Update( )
    {
        this.agent.SetDestination( this.target.position );
    }

    protected void OnDrawGizmosSelected( )
    {
        Vector3 up = new Vector3( 0.0f, 1.0f, 0.0f );
        Vector3 up2 = new Vector3( 0.0f, 1.1f, 0.0f );
        Gizmos.color = Color.red;
        Gizmos.DrawLine( this.transform.position + up, this.agent.steeringTarget + up );

        Gizmos.color = Color.blue;
        Vector3[] corners = this.agent.path.corners;
        // Starting at 1 pairs each corner with the one before it, so a path with fewer than two
        // corners draws nothing.
        for( int i = 1; i < corners.Length; i++ )
        {
            Gizmos.DrawLine( corners[i - 1] + up2, corners[i] + up2 );
        }
    }
}
