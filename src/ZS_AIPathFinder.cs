/*
 * Moves a character along a path kept by a seeker agent found up the hierarchy. While enabled, the
 * component sits in ZS_NavMesh.list, and ZS_NavMesh calls PathFinderUpdate every frame. That
 * method turns the direction to the agent's steering target into a movement input for the
 * character control. It then moves the agent to the character's actual position, so the agent
 * follows wherever the character really went. GoTowards sets a destination and Stop halts the
 * agent.
 */
using UnityEngine;

public class ZS_AIPathFinder : ZS_MonoBehaviour, ZS_IDisableInterface
{
    #region Components
    private ZS_CharacterControl characterControl;

    [SerializeField]
    [HideInInspector]
    private CachedComponent<ZS_SeekerInterface> agent;

    private ZS_SeekerInterface Agent
    {
        get { return this.agent.GetComponent; }
    }

    public ZS_AIPathFinder( )
    {
        this.agent = new CachedComponent<ZS_SeekerInterface>( this, ESourceOfCachedComponent.UpwardsHierarchy, true, true, true, false );
    }
    #endregion

    #region Initialisation
    protected void Awake( )
    {
        this.GetComponent( out this.characterControl );
    }

    #endregion

    #region Enable/Disable
    protected void OnEnable( )
    {
        ZS_NavMesh.list.Add( this );
    }

    protected void OnDisable( )
    {
        ZS_NavMesh.list.Remove( this );
    }
    #endregion

    protected void OnDrawGizmosSelected( )
    {
    }

    public void PathFinderUpdate( )
    {
        ZS_SeekerInterface agent = this.Agent;
        if( agent != null )
        {
            if( agent.HasPath( ) && !agent.IsStopped )
            {
                Vector3 position = this.transform.position;

                //steering target is local co-ordinates, but EnsureLocalSpace doesn't work as the target is an offset not scale
                ZS_Vector3 dirToSteer = agent.SteeringTarget( ) - position;

                // Only the horizontal part of the direction is passed, so differences in height do
                // not affect movement.
                this.characterControl.MovePlayer( dirToSteer.XZ, 0.0f, true, true );

                agent.MoveTo( position );
            }
        }
    }

    public void GoTowards( ZS_Vector3 target )
    {
        ZS_SeekerInterface agent = this.Agent;

        // Stop leaves the agent stopped, so it is restarted here before the new target is set.
        if( agent.IsStopped )
            agent.IsStopped = false;
        agent.SetTarget( target );
    }

    public void Stop( )
    {
        //Stop gives wierd result on animator for one frame. Causing 0 - 180 - 0 blend.
        this.characterControl.SetMovementAnimationValues( 0.0f, 0.0f, Time.deltaTime, 0.0f );

        Agent.IsStopped = true;
    }

    public void SetStartPosition( Vector3 position )
    {
        Agent.MoveTo( position );
    }

    /// <summary>
    /// Toggling enabled fires OnEnable and OnDisable, which add this path finder to ZS_NavMesh.list
    /// or remove it.
    /// </summary>
    void ZS_IDisableInterface.OnDisable( bool shouldDisable )
    {
        this.enabled = !shouldDisable;
    }
}
