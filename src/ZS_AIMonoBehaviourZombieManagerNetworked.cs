/*
 * Adapts the zombie AI manager for multiplayer. The AI logic runs only when offline or when this
 * machine is the host (ShouldUpdate). Attack start and end events and ranged target changes are
 * sent as reliable, ordered instanced messages through the character control. Receiving machines
 * handle them by calling the same overridden attack methods. Movement arrives through
 * OnMessageZombieMovement, which stores a "last" and a "next" pose; Update blends between these on
 * machines that do not own the character. While enabled, the instance is registered with
 * ZS_ZombieManagerServer.
 */
using UnityEngine;

public class ZS_AIMonoBehaviourZombieManagerNetworked : ZS_AIMonoBehaviourZombieManager
{
    /// <summary>
    /// The last* fields hold the pose at the moment a movement message arrived, and the next*
    /// fields hold the received pose. MovementNetworkTickOtherUpdate blends from one to the other
    /// between lastUpdate and nextUpdate.
    /// </summary>
    private float lastUpdate;
    private ZS_Vector3 lastPosition;
    private ZS_Vector2 lastAnimation;
    private float lastRotation;
    private float nextUpdate;
    private ZS_Vector3 nextPosition;
    private ZS_Vector2 nextAnimation;
    private float nextRotation;

    /// <summary>
    /// Carries no payload; the message id alone tells the receiver that a melee attack started, and
    /// Set stores nothing.
    /// </summary>
    public class MeleeAttackStartMessage : InstancedGameMessage
    {
        public MeleeAttackStartMessage( ) : base( EInstancedGameMessages.NetworkedAIZombie_MeleeAttackStart )
        {
        }

        public void Set( )
        {
        }
    }

    public class MeleeAttackEndMessage : InstancedGameMessage
    {
        public MeleeAttackEndMessage( ) : base( EInstancedGameMessages.NetworkedAIZombie_MeleeAttackEnd )
        {
        }

        public void Set( )
        {
        }
    }

    public class RangedAttackStartMessage : InstancedGameMessage
    {
        public RangedAttackStartMessage( ) : base( EInstancedGameMessages.NetworkedAIZombie_RangedAttackStart )
        {
        }

        public void Set( )
        {
        }
    }

    public class RangedAttackEndMessage : InstancedGameMessage
    {
        public RangedAttackEndMessage( ) : base( EInstancedGameMessages.NetworkedAIZombie_RangedAttackEnd )
        {
        }

        public void Set( )
        {
        }
    }

    /// <summary>
    /// Carries the network instance id of the character the ranged attack is aimed at.
    /// </summary>
    public class RangedAttackSetTargetMessage : InstancedGameMessage
    {
        public ZS_InstanceID Target;

        public RangedAttackSetTargetMessage( ) : base( EInstancedGameMessages.NetworkedAIZombie_RangedAttackSetTarget )
        {
        }

        public void Set( ZS_InstanceID target )
        {
            this.Target = target;
        }

        /// <summary>
        /// Target is read after the base class has parsed its own fields.
        /// </summary>
        protected override void OnParse( IMessageInterface parser )
        {
            base.OnParse( parser );
            this.Target.Parse( parser );
        }
    }
    /// <summary>
    /// True when offline or when this machine hosts the match, so only one machine drives each
    /// zombie's decisions.
    /// </summary>
    protected override bool ShouldUpdate
    {
        get
        {
            PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;
            return !matchmaking.IsConnected || matchmaking.AreWeHost;
        }
    }

    protected override void OnInitialise( )
    {
        base.OnInitialise( );

        ZS_CharacterControl characterControl = this.CharacterControl;

        // Each message id is bound to the OnMessage overload that matches its message type.
        characterControl.Register<MeleeAttackStartMessage>( EInstancedGameMessages.NetworkedAIZombie_MeleeAttackStart, this.OnMessage );
        characterControl.Register<MeleeAttackEndMessage>( EInstancedGameMessages.NetworkedAIZombie_MeleeAttackEnd, this.OnMessage );

        characterControl.Register<RangedAttackStartMessage>( EInstancedGameMessages.NetworkedAIZombie_RangedAttackStart, this.OnMessage );
        characterControl.Register<RangedAttackEndMessage>( EInstancedGameMessages.NetworkedAIZombie_RangedAttackEnd, this.OnMessage );
        characterControl.Register<RangedAttackSetTargetMessage>( EInstancedGameMessages.NetworkedAIZombie_RangedAttackSetTarget, this.OnMessage );

        // The interpolation state is seeded once the network side of the character has
        // initialised.
        characterControl.OnInitialiseCallback.AddListener( this.OnNetworkInitialise );
    }

    protected override void OnEnable( )
    {
        base.OnEnable( );

        // On disable the instance is unregistered. The null check there covers the case where the
        // server singleton no longer exists.
        ZS_ZombieManagerServer.Instance.RegisterNetworked( this );
    }

    protected override void OnDisable( )
    {
        base.OnDisable( );

        ZS_ZombieManagerServer zombieManagerServer = ZS_ZombieManagerServer.Instance;
        if( zombieManagerServer != null )
            zombieManagerServer.UnregisterNetworked( this );
    }

    protected void Update( )
    {
        // Interpolation runs only while connected and only for characters owned by another
        // machine. The owner moves its zombies through the AI instead.
        if( PlatformIntegrationBase.Matchmaking.IsConnected )
        {
            if( !this.CharacterControl.Owner.IsCurrent )
                this.NetworkTickOtherUpdate( );
        }
    }

    private void OnNetworkInitialise( )
    {
        // Setting last and next to the same pose and time makes the first blends hold the current
        // pose instead of jumping.
        this.lastUpdate = this.nextUpdate = Time.time;
        this.lastPosition = this.nextPosition = this.transform.position;
        this.lastRotation = this.nextRotation = this.transform.eulerAngles.y;
    }

    #region General
    private void NetworkTickOtherUpdate( )
    {
        this.MovementNetworkTickOtherUpdate( );
        this.RangedAttackNetworkTickOtherUpdate( );
    }
    #endregion

    #region Movement
    public void OnMessageZombieMovement( ZS_Vector2 position, float rotation, ZS_Vector2 animationVector )
    {
        float updateTime = Time.time;
        Transform transform = this.transform;
        transform.EnsureWorldSpaceIsLocalSpace( );

        this.lastPosition = transform.localPosition;
        // If the last frame took 0.1 s or longer, lastUpdate is backdated by 0.1 s. The blend
        // window then starts in the past and spans 0.3 s instead of 0.2 s. For example, a message
        // at t=10.0 after a 0.15 s frame gives last=9.9 and next=10.2.
        if( Time.deltaTime >= 0.1f )
            this.lastUpdate = updateTime - 0.1f;
        else
            this.lastUpdate = updateTime;
        this.lastAnimation = this.CharacterControl.GetMovementAnimationValues( );
        this.lastRotation = transform.localEulerAngles.y;


        ZS_Vector2 position2D = position;
        // Only a 2D position is received, so the height comes from the smoothed terrain height at
        // that point.
        this.nextPosition = position2D.XZY( SingletonBase<ZS_HeightInformation>.Instance.GetTerrainHeightSmooth( position2D.x, position2D.y ) );
        // The received pose is reached 0.2 s after the message arrived.
        this.nextUpdate = updateTime + 0.2f;
        this.nextAnimation = animationVector;
        this.nextRotation = rotation;
    }

    private void MovementNetworkTickOtherUpdate( )
    {
        // This single blend fraction drives position, animation and rotation together, so all
        // three reach the received pose at the same time.
        float time = UnityUtilities.CalculatePercentage( Time.time, this.lastUpdate, this.nextUpdate, true );
        ZS_Vector3 position = ZS_Vector3.Lerp( this.lastPosition, this.nextPosition, time );
        ZS_Vector2 animation = ZS_Vector2.Lerp( this.lastAnimation, this.nextAnimation, time );
        // LerpAngle takes the short way round, so blending from 350 to 10 degrees passes through 0
        // rather than 180.
        float rotation = Mathf.LerpAngle( this.lastRotation, this.nextRotation, time );

        this.transform.localPosition = position;
        // Only the yaw is replaced; the x and z angles are kept.
        Vector3 eulerAngles = this.transform.eulerAngles;
        eulerAngles.y = rotation;
        this.transform.eulerAngles = eulerAngles;

        this.CharacterControl.SetMovementAnimationValues( animation, 0.0f, 0.0f );
    }
    #endregion

    #region Melee Attack
    protected override void MeleeAttackStart( )
    {
        base.MeleeAttackStart( );

        PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;

        // Melee events are sent only by the host. Ranged events below are sent by the character's
        // owner instead.
        if( matchmaking.ShouldSendMessages && matchmaking.AreWeHost )
        {
            MeleeAttackStartMessage message = ObjectPoolingSystem.GetInstance<MeleeAttackStartMessage>( );
            message.Set( );
            this.CharacterControl.SendNetworkMessage( message, true, EMessageReliability.ReliableOrdered );
        }
    }

    protected override void MeleeAttackEnd( )
    {
        base.MeleeAttackEnd( );

        PlatformIntegration_Matchmaking matchmaking = PlatformIntegrationBase.Matchmaking;

        if( matchmaking.ShouldSendMessages && matchmaking.AreWeHost )
        {
            MeleeAttackEndMessage message = ObjectPoolingSystem.GetInstance<MeleeAttackEndMessage>( );
            message.Set( );
            this.CharacterControl.SendNetworkMessage( message, true, EMessageReliability.ReliableOrdered );
        }
    }

    /// <summary>
    /// A receiving machine replays the attack locally. It is not the host there, so the check in
    /// MeleeAttackStart stops the event from being sent again.
    /// </summary>
    private void OnMessage( MeleeAttackStartMessage message )
    {
        this.MeleeAttackStart( );
    }

    private void OnMessage( MeleeAttackEndMessage message )
    {
        this.MeleeAttackEnd( );
    }
    #endregion

    #region Ranged Attack
    protected override void RangedAttackStart( System.Action doneCallback )
    {
        base.RangedAttackStart( doneCallback );

        ZS_CharacterControl characterControl = this.CharacterControl;

        // Only the owning machine sends. A machine that replays a received message does not own
        // the character, so it does not send it back.
        if( PlatformIntegrationBase.Matchmaking.ShouldSendMessages )
        {
            if( characterControl.Owner.IsCurrent )
            {
                RangedAttackStartMessage message = ObjectPoolingSystem.GetInstance<RangedAttackStartMessage>( );
                message.Set( );
                characterControl.SendNetworkMessage( message, true, EMessageReliability.ReliableOrdered );
            }
        }
    }

    protected override void RangedAttackEnd( )
    {
        base.RangedAttackEnd( );

        // Clearing the target means a later RangedSetTarget with the same character counts as a
        // change and is sent again. It also stops RangedAttackNetworkTickOtherUpdate from
        // reapplying the old target.
        this.currentRangedTarget = null;

        ZS_CharacterControl characterControl = this.CharacterControl;

        if( PlatformIntegrationBase.Matchmaking.ShouldSendMessages )
        {
            if( characterControl.Owner.IsCurrent )
            {
                RangedAttackEndMessage message = ObjectPoolingSystem.GetInstance<RangedAttackEndMessage>( );
                message.Set( );
                characterControl.SendNetworkMessage( message, true, EMessageReliability.ReliableOrdered );
            }
        }
    }

    private ZS_CharacterControl currentRangedTarget;
    /// <summary>
    /// A message is sent only when the target changes to a non-null character. Setting null clears
    /// the local field without sending anything.
    /// </summary>
    protected override void RangedSetTarget( ZS_CharacterControl target )
    {
        base.RangedSetTarget( target );

        if( this.currentRangedTarget != target )
        {
            this.currentRangedTarget = target;
            if( target != null )
            {
                ZS_CharacterControl characterControl = this.CharacterControl;
                if( PlatformIntegrationBase.Matchmaking.ShouldSendMessages )
                {
                    if( characterControl.Owner.IsCurrent )
                    {
                        RangedAttackSetTargetMessage message = ObjectPoolingSystem.GetInstance<RangedAttackSetTargetMessage>( );
                        message.Set( target.InstanceID );
                        characterControl.SendNetworkMessage( message, true, EMessageReliability.ReliableOrdered );
                    }
                }
            }
        }
    }

    /// <summary>
    /// On non-owning machines, this reapplies the target received by message to the ranged attack
    /// every frame.
    /// </summary>
    private void RangedAttackNetworkTickOtherUpdate( )
    {
        if( this.currentRangedTarget != null && this.HasRanged )
        {
            this.RangedAttack.SetTarget( this.currentRangedTarget );
        }
    }

    /// <summary>
    /// Ranged messages for a zombie without a ranged attack are ignored. The replayed start passes
    /// no done callback.
    /// </summary>
    private void OnMessage( RangedAttackStartMessage message )
    {
        if( this.HasRanged )
            this.RangedAttackStart( null );
    }

    private void OnMessage( RangedAttackEndMessage message )
    {
        if( this.HasRanged )
            this.RangedAttackEnd( );
    }

    private void OnMessage( RangedAttackSetTargetMessage message )
    {
        // The instance id is resolved to a local object. If that fails, or the object is not a
        // character, an error is logged and the current target is left unchanged.
        ZS_NetworkedMonoBehaviour networkedObject = ZS_NetworkComponentContainer.GetNetworkedObject( message.Target );

        if( networkedObject == null )
        {
            UnityEngine.Debug.LogError( "Failed to find a valid network instance" );
            return;
        }

        ZS_CharacterControl characterControl = networkedObject.GetComponent<ZS_CharacterControl>( );
        if( characterControl == null )
        {
            UnityEngine.Debug.LogError( "The given network instance is not of ZS_CharacterControl" );
            return;
        }

        this.currentRangedTarget = characterControl;
    }
    #endregion
}
