/*
 * Runs the spectator camera: when the local player dies, or the watched player dies, it picks the
 * next living player and about two seconds later moves the camera to them, after which
 * SwitchSpectator cycles through living players. Targets pass two stages: NextPlayer sets
 * nextTargetPlayer, and ApplyTargetPlayer promotes it to targetPlayer, points the camera and
 * notifies ZS_IOnSwitchSpectator listeners. Respawn or game over clears all spectating state.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_NewInputSystemRequesterSpectator : ZS_NewInputSystemRequester,
    ZS_IOnPlayerDied, ZS_ISpawnDeadPlayers, ZS_IOnGameOver, ZS_IForcePlayerSpectator
{
    private bool isSpectating;
    [SerializeField]
    private ZS_BasicCameraController cameraController;
    private ZS_PlayerControl nextTargetPlayer;
	private ZS_PlayerControl targetPlayer;
    /// <summary>
    /// Time of the death that started a pending switch; 0 means none is pending.
    /// </summary>
    private float diedTime;

    public override bool IsRequesterActive => isSpectating;
	
	protected override void OnValidate()
    {
        base.OnValidate();
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        GlobalCallbackSystem.AddInitialState<ZS_IOnSwitchSpectator>(OnSwitchSpectatorInitial);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerDied>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_ISpawnDeadPlayers>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnGameOver>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IForcePlayerSpectator>(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GlobalCallbackSystem.RemoveInitialState<ZS_IOnSwitchSpectator>(OnSwitchSpectatorInitial);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerDied>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_ISpawnDeadPlayers>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnGameOver>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IForcePlayerSpectator>(this);
    }
    
    /// <summary>
    /// Given to the callback system as the initial state for ZS_IOnSwitchSpectator; it reports the
    /// applied target and does nothing before one exists.
    /// </summary>
    private void OnSwitchSpectatorInitial(ZS_IOnSwitchSpectator callback)
    {
        if (targetPlayer != null)
        {
            callback.OnSwitchSpectator(targetPlayer);
        }
    }
    
	public override void OnEnter()
    {
        base.OnEnter();
        if (cameraController != null)
        {
            cameraController.LockCamera(0.25f);
        }
        else
        {
            Debug.LogError("There should exist a cameraController");
        }
	}
	
	public override void OnExit()
    {
        base.OnExit();
        
        if (cameraController != null)
        {
            cameraController.UnlockCamera();
        }
        else
        {
            Debug.LogError("There should exist a cameraController");
        }
	}
	
	public override long UpdateRequester(ZS_NewInputSystemContainer container)
    {
        long ret = base.UpdateRequester(container);
        if (IsRequesterActive)
        {
            // The pending switch waits two seconds after the death and is checked only while
            // spectating; a death at 10s is applied on the first update at or after 12s.
            if (diedTime != 0 && Time.time >= diedTime + 2f)
            {
                diedTime = 0;
                ApplyTargetPlayer();
            }

        
            ret |= ControlsSettings.ControlType.SwitchSpectator.BitShift();
            if (container.GetButtonUp(ControlsSettings.ControlType.SwitchSpectator))
            {
                // Cycling starts from a chosen but not yet applied target when there is one, so
                // presses during the death delay still advance; this fails only when nobody is
                // alive and there is no target to keep.
                if (!NextPlayer(nextTargetPlayer != null? nextTargetPlayer: targetPlayer))
                {
                    isSpectating = false;
                }
                else
                {
                    ApplyTargetPlayer();
                }
            }
        }
        return ret;
    }
    
    private bool NextPlayer(ZS_PlayerControl currentPlayer)
    {
        List<ZS_PlayerControl> players = ZS_PlayerManagerClient.GetAllPlayers();
        int count = players.Count;
        ZS_PlayerControl foundPlayer = null;
        
        int i;
        // Locate the current player's index; if it is absent, i ends at count and the whole list
        // is searched below.
        if (currentPlayer != null)
        {
            for (i = 0; i < count; i++)
            {
                if (players[i] == currentPlayer)
                {
                    break;
                }
            }
            
            for (int j = i + 1; j < count; j++)
            {
                ZS_PlayerControl player = players[j];
                if (player.Health.IsDead)
                {
                    continue;
                }
                
                foundPlayer = player;
                break;
            }
        }
        else
        {
            i = count;
        }
            
        // Wrap around to the players before the current one; the current player is never picked
        // here, so with A, B, C, B watched and C dead, the result is A.
        if (foundPlayer == null)
        {
            for (int k = 0; k < i; k++)
            {
                ZS_PlayerControl player = players[k];
                if (player.Health.IsDead)
                {
                    continue;
                }
                
                foundPlayer = player;
                break;
            }
        }
        
        // When nobody else is alive the current player is kept, so the call succeeds whenever
        // currentPlayer was given.
        if (foundPlayer == null)
        {
            nextTargetPlayer = currentPlayer == null? null: currentPlayer;
        }
        else
        {
            nextTargetPlayer = foundPlayer;
        }

        return nextTargetPlayer != null;
    }
    
    private void ApplyTargetPlayer()
    {
        // Does nothing without a pending target, so repeated calls don't re-notify listeners.
        if (nextTargetPlayer != null)
        {
            targetPlayer = nextTargetPlayer;
            nextTargetPlayer = null;
            cameraController.TargetTransform = targetPlayer.transform;
            
            if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnSwitchSpectator>.ShouldCall())
            {
                ZS_IOnSwitchSpectatorHelper.Call(targetPlayer);
            }
        }
    }
    
    void ZS_IOnPlayerDied.OnPlayerDied(ZS_PlayerControl player, EDamageType damageType)
    {
        // The && binds tighter than ||: the local player's death always qualifies, other deaths
        // only while spectating that player or its pending replacement.
        if (isSpectating && (targetPlayer == player || nextTargetPlayer == player) || player.CharacterControl.OwningPlayer.PlayerIdentity.IsCurrent)
        {
            diedTime = Time.time;
            if (NextPlayer(null))
            {
                isSpectating = true;
            }
            
            // The camera stays on the local player's body until the delayed switch applies the new
            // target.
            if (player.CharacterControl.OwningPlayer.PlayerIdentity.IsCurrent)
            {
                cameraController.TargetTransform = player.transform;
            }
        }
    }
    
    void ZS_ISpawnDeadPlayers.SpawnDeadPlayers()
    {
        isSpectating = false;
        targetPlayer = null;
        diedTime = 0;
        nextTargetPlayer = null;
    }

    void ZS_IOnGameOver.OnGameOver(ZS_Vector3 position)
    {
        isSpectating = false;
        targetPlayer = null;
        diedTime = 0;
        nextTargetPlayer = null;
    }

    void ZS_IForcePlayerSpectator.ForcePlayerSpectator()
    {
        // Unlike a death, this applies the new target at once, without the two-second delay.
        if (NextPlayer(null))
        {
            ApplyTargetPlayer();
            isSpectating = true;
        }
    }
}
