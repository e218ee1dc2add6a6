/*
 * Handles input while the local player is in a turret: the turret is set or cleared by the
 * ZS_IOnPlayerStateChangeTurret event for that player, and the requester is active only while both
 * exist. OnEnter freezes the player, shows the crosshair and follows them with the turret camera;
 * each UpdateRequester toggles night vision, exits on Interact, or aims the turret and drives its
 * trigger; OnExit undoes the setup.
 */
using UnityEngine;

public class ZS_NewInputSystemRequesterTurrent : ZS_NewInputSystemRequester,
    ZS_IOnPlayerStateChangeTurret
{
    [SerializeField]
    private ZS_CameraController cameraController;
    [SerializeField]
    private ZS_NewInputSystemAimingHelper aimingHelper;
    
    private ZS_PlayerControl currentPlayer;
    
    private ZS_BuildingUsableTurret activeTurret;
    public override bool IsRequesterActive => (GetPlayerControl != null && activeTurret != null);

    protected override void OnValidate()
    {
        base.OnValidate();
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerStateChangeTurret>(this);
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerStateChangeTurret>(this);
    }
    
    public override void OnEnter()
    {
        ZS_ServerManagment.Instance.GetCurrentPlayer(false).playerUI.Activate(true);
        base.OnEnter();
        currentPlayer = GetPlayerControl;
        aimingHelper.EnableCrosshair(true);
        cameraController.gameObject.SetActive(true);
        cameraController.TargetTransform = currentPlayer.transform;
        cameraController.LockCamera(0.25f);
        currentPlayer.Stopped = true;
    }
    
    public override void OnExit()
    {
        base.OnExit();

        // Releases the trigger before clearing the player, so the turret receives Released for a
        // trigger that may still be pressed.
        if (currentPlayer != null)
        {
            if (activeTurret != null)
            {
                activeTurret.Fire(currentPlayer.CharacterControl.OwningPlayer, ZS_WeaponTrigger.TriggerState.Released, currentPlayer.gameObject);
            }
            
            currentPlayer.Stopped = false;
            currentPlayer = null;
        }
        cameraController.UnlockCamera();
        cameraController.gameObject.SetActive(false);
        aimingHelper.EnableCrosshair(false);
    }
    
    public override long UpdateRequester(ZS_NewInputSystemContainer container)
    {
        long ret = base.UpdateRequester(container);
        if (activeTurret && currentPlayer != null)
        {
            ret |= ControlsSettings.ControlType.UseNightvision.BitShift();
            if (container.GetButtonDown(ControlsSettings.ControlType.UseNightvision))
            {
                currentPlayer.EquipmentSelector.ToggleNightvision();
            }
			
            aimingHelper.UpdateWorldCollision(activeTurret.GetCurrentBarrelEndPosition());
			bool shouldExitTurret = false;
			ret |= ControlsSettings.ControlType.Interact.BitShift();
			// Exiting skips aiming and firing for the rest of this update.
			if (container.GetButtonDown(ControlsSettings.ControlType.Interact))
            {
				shouldExitTurret = true;
                activeTurret.ExitTurret();
			}
			
			if (!shouldExitTurret)
			{
				ZS_Vector3 barrelEnd = activeTurret.BarrelEnd.position;
				ZS_Vector3 worldhit;
				// If aiming yields no hit point, the turret neither turns nor receives trigger
				// input this update.
				if (aimingHelper.Aim(out worldhit, this.currentPlayer, barrelEnd, cameraController))
				{
					activeTurret.LookAt(worldhit);
					
					ret |= ControlsSettings.ControlType.UsePrimary.BitShift();
					// Pressed is sent on every update the button is held, not only the first;
					// Released is sent once, on the update it comes up.
					if (container.GetButtonDown(ControlsSettings.ControlType.UsePrimary) || container.GetButton(ControlsSettings.ControlType.UsePrimary))
					{
						activeTurret.Fire(currentPlayer.CharacterControl.OwningPlayer, ZS_WeaponTrigger.TriggerState.Pressed, currentPlayer.gameObject);
					}
					else if (container.GetButtonUp(ControlsSettings.ControlType.UsePrimary))
					{
						activeTurret.Fire(currentPlayer.CharacterControl.OwningPlayer, ZS_WeaponTrigger.TriggerState.Released, currentPlayer.gameObject);
					}
				}
			}
			
        }
        return ret;
    }
    
    void ZS_IOnPlayerStateChangeTurret.OnPlayerStateChangeTurret(ZS_PlayerControl playerControl, ZS_BuildingUsableTurret turret, bool entered)
    {
        if (playerControl == GetPlayerControl)
        {
            // Release before clearing activeTurret, since the turret reference is needed for the
            // call.
            if (!entered && activeTurret != null)
            {
                activeTurret.Fire(playerControl.CharacterControl.OwningPlayer, ZS_WeaponTrigger.TriggerState.Released, playerControl.gameObject);
            }
            
            // Events for other players are ignored; leaving sets the turret to null, which makes
            // IsRequesterActive false.
            activeTurret = entered? turret: null;
        }
    }
}
