/*
 * Turns each frame's input into actions for the player this requester drives: camera-relative
 * movement, aiming, shooting, weapon switching, item and equipment toggles, and interaction with
 * nearby interactables. UpdateRequester is the entry point. It first re-syncs currentPlayer with
 * GetPlayerControl through OnExit and OnEnter, then runs the movement, shooting and interaction
 * steps, and returns the base mask ORed with the bit of each control it reads. OnEnter binds the
 * cameras and crosshair to the player. OnExit releases them, stops the player and ends any open
 * interaction. Global spawn, death and elevator callbacks, registered only while enabled, move the
 * audio listener and choose between the player camera and the elevator camera.
 */
using System;
using UnityEngine;

public class ZS_NewInputSystemRequesterPlayer : ZS_NewInputSystemRequester, ZS_IOnPlayerSpawned, ZS_IOnPlayerDied, ZS_IOnPlayerEnterElevator, ZS_IOnPlayerExitElevator
{
	[SerializeField] private float interactionDistance = 5f;
	/// <summary>
	/// Maximum distance in world units between the player's position and the interactable's
	/// position for an aimed-at interactable to count. It is measured in 3D, so height differences
	/// count too.
	/// </summary>
	[SerializeField] private float interactibleRange = 2.5f;

	[SerializeField] private ZS_CameraController cameraController;
	[SerializeField] private ZS_CameraController elevatorCamera;
	[SerializeField] private ZS_NewInputSystemAimingHelper aimingHelper;

	/// <summary>
	/// Player this requester currently drives. It is set in OnEnter, cleared in OnExitPlayer, and
	/// compared with GetPlayerControl on every update to detect a switch.
	/// </summary>
	private ZS_PlayerControl currentPlayer;

	[SerializeField] private LocalisedString localisedPromptString;
	[SerializeField] private ZS_PromptDisplay promptDisplay;

	/// <summary>
	/// Interactable that last received OnInteractStart. It receives OnInteractEnd when aim leaves
	/// it, when the requester exits, or when the local player dies.
	/// </summary>
	private ZS_Interactable lastInteractable;

	/// <summary>
	/// The angle thresholds, in degrees, and the speed values cap the movement length when the
	/// input direction strays from the player's facing; see MovementLogic.
	/// </summary>
	[SerializeField] private DatabaseValueFloat angleFullSpeed;
	[SerializeField] private DatabaseValueFloat angleSlowSpeed;
	[SerializeField] private DatabaseValueFloat fullSpeed;
	[SerializeField] private DatabaseValueFloat slowSpeed;

	public override bool IsRequesterActive
	{
		get
		{
			// Inactive when there is no player control, or once that player's health reports dead.
			ZS_PlayerControl player = GetPlayerControl;

			if (player == null)
			{
				return false;
			}

			if (player.Health.IsDead)
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Set only by the local player's spawn event, and used only to match the later death event to
	/// that player.
	/// </summary>
	private ZS_PlayerControl currentAliveLocalPlayer;

	private enum ETargetCamera
	{
		Elevator,
		Player,
		None
	}

	/// <summary>
	/// Camera chosen by the last LockCamera call and passed to the aiming helper; it is null after
	/// ETargetCamera.None.
	/// </summary>
	private ZS_CameraController activeCamera;


	/// <summary>
	/// Set by elevator enter and exit events for the current player, and cleared on local spawn and
	/// death. OnEnter reads it to pick a camera, and the ready requester reads it to ignore input.
	/// </summary>
	private bool isInElevator;

	public bool IsInElevator
	{
		get
		{
			return isInElevator;
		}
	}

	protected void Awake()
	{
		// Both cameras start inactive; only LockCamera turns one on.
		cameraController.gameObject.SetActive(false);
		elevatorCamera.gameObject.SetActive(false);
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// These registrations mirror the unregistrations in OnDisable, so events stop reaching
		// this component while it is disabled.
		GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerSpawned>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerDied>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerEnterElevator>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerExitElevator>(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerSpawned>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerDied>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerEnterElevator>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerExitElevator>(this);
	}

	public override void OnEnter()
	{
		var playerUI = SingletonBase<ZS_ServerManagment>.Instance.GetCurrentPlayer().playerUI;
		playerUI.Activate(true);

		base.OnEnter();

		// Later steps here and in every update dereference this. UpdateRequester re-enters only
		// when GetPlayerControl returned a player.
		currentPlayer = GetPlayerControl;
		aimingHelper.EnableCrosshair(true);


		// Both cameras follow the same player, so switching between them later needs no
		// retargeting.
		if (elevatorCamera != null)
		{
			elevatorCamera.TargetTransform = currentPlayer.transform;
		}

		if (cameraController != null)
		{
			cameraController.TargetTransform = currentPlayer.transform;
		}

		// Entering while inside an elevator keeps the elevator camera instead of the player
		// camera.
		if (isInElevator)
		{
			LockCamera(ETargetCamera.Elevator, true);
		}
		else
		{
			LockCamera(ETargetCamera.Player, true);
		}

		// Clears the stop that OnExitPlayer set. It also forgets the previous interactable, whose
		// end was already sent on exit.
		currentPlayer.Stopped = false;
		lastInteractable = null;
	}

	public override void OnExit()
	{
		base.OnExit();
		// Deactivates both cameras and clears activeCamera.
		LockCamera(ETargetCamera.None, false);
		aimingHelper.EnableCrosshair(false);
		// Stops the player, ends the open interaction and clears currentPlayer before the prompt
		// is hidden.
		OnExitPlayer();
		promptDisplay.SetActive(false);
	}

	private void OnExitPlayer()
	{
		// Also called when the local player dies. With no player held it does nothing, so a second
		// call has no effect.
		if (currentPlayer != null)
		{
			currentPlayer.CharacterControl.SetMovementAnimationValues(0, 0, 0.5f);
			currentPlayer.Stopped = true;

			// lastInteractable is not cleared here; OnEnter resets it.
			if (lastInteractable)
			{
				lastInteractable.OnInteractEnd(currentPlayer);
			}

			currentPlayer = null;
		}
	}

	public override long UpdateRequester(ZS_NewInputSystemContainer container)
	{
		long returnValue;

		// A change of controlled player is handled as exit then enter, so the cameras, crosshair
		// and interaction state move to the new player. If the new control is null, only the exit
		// runs.
		if (currentPlayer)
		{
			ZS_PlayerControl gotControl = GetPlayerControl;

			if (currentPlayer != gotControl)
			{
				OnExit();

				if (gotControl != null)
				{
					OnEnter();
				}
			}

		}

		// Without a player nothing is claimed, and the base requester is not updated.
		if (currentPlayer == null)
		{
			return 0;
		}

		returnValue = base.UpdateRequester(container);

		// While a disabler is active, only the base mask is returned and none of the controls
		// below are read.
		if (!currentPlayer.HasActiveDisabler())
		{
			aimingHelper.UpdateWorldCollision(currentPlayer.ItemSelection.GunBarrelConstraint.transform.position);

			ZS_ItemSelector itemSelectionSystem = currentPlayer.ItemSelection;

			// Movement
			returnValue |= ControlsSettings.ControlType.MoveLeft.BitShift()
			               | ControlsSettings.ControlType.MoveRight.BitShift()
			               | ControlsSettings.ControlType.MoveDown.BitShift()
			               | ControlsSettings.ControlType.MoveUp.BitShift();


			ZS_Vector2 horizontalVerticalInput =
				new ZS_Vector2(container.GetAxis(ControlsSettings.ControlType.MoveLeft, ControlsSettings.ControlType.MoveRight),
				               container.GetAxis(ControlsSettings.ControlType.MoveDown, ControlsSettings.ControlType.MoveUp));

			// Clamped to length 1, so a full diagonal is no longer than a straight push. It is
			// then rotated by the camera's Y rotation, so the input is relative to the camera's
			// heading.
			horizontalVerticalInput.ClampMagnitude(0f, 1f);
			horizontalVerticalInput.RotateByDeg(cameraController.CameraAbsoluteRotationDegreeY);

			returnValue |= ControlsSettings.ControlType.UseItem.BitShift();

			returnValue |= ControlsSettings.ControlType.UseLaser.BitShift();
			returnValue |= ControlsSettings.ControlType.UseNightvision.BitShift();
			returnValue |= ControlsSettings.ControlType.UseFlashlight.BitShift();

			// Using an item takes the frame. When UseItem is pressed, laser, night vision and
			// flashlight presses in the same frame are ignored.
			if (container.GetButtonDown(ControlsSettings.ControlType.UseItem))
			{
				itemSelectionSystem.UseUsableItem(aimingHelper.GetAboveGround().position);
			}
			else
			{
				if (container.GetButtonDown(ControlsSettings.ControlType.UseLaser))
				{
					ToggleLaser();
				}

				if (container.GetButtonDown(ControlsSettings.ControlType.UseNightvision))
				{
					ToggleNightvision();
				}

				if (container.GetButtonDown(ControlsSettings.ControlType.UseFlashlight))
				{
					ToggleFlashLight();
				}
			}

			// Jetpack

			int jetpackAxisState = 0;

			// Sprint and dive
			returnValue |= ControlsSettings.ControlType.Sprint.BitShift();

			bool isSprinting = container.GetButton(ControlsSettings.ControlType.Sprint);

			if (jetpackAxisState != 0)
			{
				currentPlayer.Dive();
			}
			else
			{
				// Sprinting needs movement input; holding Sprint while standing still counts as
				// walking.
				if (isSprinting && horizontalVerticalInput.sqrMagnitude == 0f)
				{
					isSprinting = false;
				}

				// Horizontal Vertical movement - Process movement
				MovementLogic(horizontalVerticalInput.x, horizontalVerticalInput.y, isSprinting);


				ShootingLogic(container);

				InteractionLogic(container);

				// Read from Unity's legacy Input rather than the container, so scrolling switches
				// weapons whatever the key bindings; a positive value steps forward.
				float mouseWheel = Input.mouseScrollDelta.y;

				returnValue |= ControlsSettings.ControlType.PreviousWeapon.BitShift();
				returnValue |= ControlsSettings.ControlType.NextWeapon.BitShift();
				returnValue |= ControlsSettings.ControlType.EquipPistol.BitShift();
				returnValue |= ControlsSettings.ControlType.EquipPrimary.BitShift();
				returnValue |= ControlsSettings.ControlType.EquipSecondary.BitShift();

				// Only one weapon change is applied per frame, in this order.
				if (container.GetButtonDown(ControlsSettings.ControlType.NextWeapon) || mouseWheel > 0)
				{
					itemSelectionSystem.EquipNextWeapon();
				}
				else if (container.GetButtonDown(ControlsSettings.ControlType.PreviousWeapon) || mouseWheel < 0)
				{
					itemSelectionSystem.EquipPreviousWeapon();
				}
				else if (container.GetButtonDown(ControlsSettings.ControlType.EquipPistol))
				{
					// Pistol maps to Slot_3, primary to Slot_1 and secondary to Slot_2.
					itemSelectionSystem.EquipWeaponIndex(ZS_ItemSelector.WeaponSlot.Slot_3, false);
				}
				else if (container.GetButtonDown(ControlsSettings.ControlType.EquipPrimary))
				{
					itemSelectionSystem.EquipWeaponIndex(ZS_ItemSelector.WeaponSlot.Slot_1, false);
				}
				else if (container.GetButtonDown(ControlsSettings.ControlType.EquipSecondary))
				{
					itemSelectionSystem.EquipWeaponIndex(ZS_ItemSelector.WeaponSlot.Slot_2, false);
				}

				returnValue |= ControlsSettings.ControlType.Reload.BitShift();

				// Reload only applies with an equipped weapon; otherwise the press is dropped.
				if (currentPlayer.CharacterControl.IsCurrentWeaponEquipped() && container.GetButtonDown(ControlsSettings.ControlType.Reload))
				{
					currentPlayer.CharacterControl.Reload();
				}

				Transform transform = itemSelectionSystem.GunBarrelConstraint.transform;

				// Aims from the gun barrel with the camera picked by LockCamera.
				aimingHelper.Aim(currentPlayer, transform.position, activeCamera);
			}
		}

		return returnValue;
	}

	/// <summary>
	/// Only the local player's spawn matters. It resets the elevator flag and moves the audio
	/// listener onto that player.
	/// </summary>
	void ZS_IOnPlayerSpawned.OnPlayerSpawned(ZS_PlayerControl player, bool isLocal)
	{
		if (isLocal)
		{
			isInElevator = false;
			currentAliveLocalPlayer = player;
			SingletonBase<ZS_PlayerCamera>.Instance.SetAudioListenerTo(currentAliveLocalPlayer.transform);
		}
	}

	void ZS_IOnPlayerDied.OnPlayerDied(ZS_PlayerControl player, EDamageType damageType)
	{
		// Deaths of other players are ignored. For the tracked local player, control is dropped,
		// so later updates return 0 until OnEnter runs again.
		if (currentAliveLocalPlayer == player)
		{
			isInElevator = false;
			SingletonBase<ZS_PlayerCamera>.Instance.ResetAudioListener();
			currentAliveLocalPlayer = null;
			OnExitPlayer();
		}
	}

	void ZS_IOnPlayerEnterElevator.OnPlayerEnterElevator(ZS_PlayerControl player, ZS_ElevatorSystemLift lift)
	{
		// Only the player this requester drives switches camera.
		if (currentPlayer == player)
		{
			isInElevator = true;
			LockCamera(ETargetCamera.Elevator, true);
		}
	}

	void ZS_IOnPlayerExitElevator.OnPlayerExitElevator(ZS_PlayerControl player, ZS_ElevatorSystemLift lift)
	{
		if (currentPlayer == player)
		{
			isInElevator = false;
			// Unlocking the elevator target switches back to the player camera; see LockCamera.
			LockCamera(ETargetCamera.Elevator, false);
		}
	}

	/// <summary>
	/// Locks and activates the target camera when shouldLock is true, and the other camera when it
	/// is false, so (Elevator, false) behaves like (Player, true). Each switch locks the chosen
	/// camera with 0.25 and unlocks and deactivates the other; None releases both. A null camera is
	/// skipped, but it is still stored in activeCamera.
	/// </summary>
	private void LockCamera(ETargetCamera targetCamera, bool shouldLock)
	{
		switch (targetCamera)
		{
			case ETargetCamera.Elevator:
				if (shouldLock)
				{
					activeCamera = elevatorCamera;

					if (elevatorCamera != null)
					{
						elevatorCamera.LockCamera(0.25f);
						elevatorCamera.gameObject.SetActive(true);
					}

					if (cameraController != null)
					{
						cameraController.UnlockCamera();
						cameraController.gameObject.SetActive(false);
					}
				}
				else
				{
					activeCamera = cameraController;

					if (cameraController != null)
					{
						cameraController.LockCamera(0.25f);
						cameraController.gameObject.SetActive(true);
					}

					if (elevatorCamera != null)
					{
						elevatorCamera.UnlockCamera();
						elevatorCamera.gameObject.SetActive(false);
					}
				}
				break;

			case ETargetCamera.Player:
				if (shouldLock)
				{
					activeCamera = cameraController;

					if (cameraController != null)
					{
						cameraController.LockCamera(0.25f);
						cameraController.gameObject.SetActive(true);
					}

					if (elevatorCamera != null)
					{
						elevatorCamera.UnlockCamera();
						elevatorCamera.gameObject.SetActive(false);
					}
				}
				else
				{
					activeCamera = elevatorCamera;

					if (elevatorCamera != null)
					{
						elevatorCamera.LockCamera(0.25f);
						elevatorCamera.gameObject.SetActive(true);
					}

					if (cameraController != null)
					{
						cameraController.UnlockCamera();
						cameraController.gameObject.SetActive(false);
					}
				}
				break;
			case ETargetCamera.None:
				activeCamera = null;

				if (elevatorCamera != null)
				{
					elevatorCamera.UnlockCamera();
					elevatorCamera.gameObject.SetActive(false);
				}

				if (cameraController != null)
				{
					cameraController.UnlockCamera();
					cameraController.gameObject.SetActive(false);
				}
				break;
			default:
				// Reached only for a value outside the three enum members, such as a cast integer.
				throw new ArgumentException();
		}
	}

	/// <summary>
	/// Expects camera-relative input of length at most 1. It compares the input direction with the
	/// player's facing, caps the length for large turns, refuses sprint past 45 degrees, turns the
	/// player toward the aim point if there is one, and then moves.
	/// </summary>
	private void MovementLogic(float horizontal, float vertical, bool sprint)
	{
		ZS_Vector2 movement = new ZS_Vector2(horizontal, vertical);

		// The negated test also logs when the magnitude is NaN.
		if (!(movement.magnitude <= 1f))
		{
			Debug.LogError($"movement's length is bigger than 1, it's current vale is '{movement}'", this);
		}

		// Taken before the angle cap; the walking speed below scales with this value.
		float targetMagnitude = movement.magnitude;

		if (targetMagnitude != 0f)
		{
			float calculatedAngleDegAdjusted = movement.CalculateAngleDegAdjusted();

			Transform playerTransform = currentPlayer.transform;

			Vector3 playerForward = playerTransform.forward;

			// Adjust the coordinates to make the calculations work for us rather than some weird system.
			float playerAngle = new ZS_Vector2(playerForward.x, playerForward.z).CalculateAngleDegAdjusted();

			// DeltaAngle returns the signed shortest difference, so this value runs from 0 to 180.
			// For example, angles of 350 and 10 differ by 20, not 340.
			float deltaAngle = Mathf.Abs(Mathf.DeltaAngle(calculatedAngleDegAdjusted, playerAngle));

			if (sprint && deltaAngle > 45f)
			{
				sprint = false;
			}

			// Past angleFullSpeed, the length is capped by a value that CalculatePercentage and
			// ApplyPercentage derive from the angle and the speed settings. Shorter input is left
			// as it is.
			if (deltaAngle > angleFullSpeed)
			{
				float finalPercentage = deltaAngle.CalculatePercentage(angleFullSpeed, angleSlowSpeed).ApplyPercentage(fullSpeed, slowSpeed);

				if (movement.magnitude > finalPercentage)
				{
					movement.SetLength(finalPercentage);
				}
			}
			
			// Taken after the angle cap and before the sprint branch resets the length of
			// movement.
			ZS_Vector2 realisticMovement = movement;

			float playerSpeed = currentPlayer.MovementSpeed;

			// Walking scales speed by the uncapped input length: MovementSpeed 4 with a
			// half-pushed stick (0.5) gives 2. Sprinting keeps full speed and sets the length of
			// movement to SprintingModifier instead.
			if (!(sprint))
			{
				playerSpeed *= targetMagnitude;
			}
			else
			{
				movement.SetLength(currentPlayer.SprintingModifier);
			}

			WorldCollisionContainer.WorldCollision worldCollision = aimingHelper.GetWorldPoint();

			// With an aim point, the player turns to face it on the XZ plane before moving. The
			// last MovePlayer argument is false here and true when there is no aim point.
			if (worldCollision != null)
			{
				Vector3 mousePositionXZ = worldCollision.position;
				Vector3 vectorCameraMouse = mousePositionXZ - currentPlayer.transform.position;

				Vector3 lookAt = vectorCameraMouse.normalized;

				currentPlayer.CharacterControl.RotateTowards(new Vector2(lookAt.x, lookAt.z));

				currentPlayer.CharacterControl.MovePlayer(realisticMovement, movement, playerSpeed, false);
			}
			else
			{
				currentPlayer.CharacterControl.MovePlayer(realisticMovement, movement, playerSpeed, true);
			}
		}
		else
		{
			WorldCollisionContainer.WorldCollision worldCollision = aimingHelper.GetWorldPoint();

			if (worldCollision != null)
			{
				Vector3 mousePositionXZ = worldCollision.position;

				Vector3 vectorCameraMouse = mousePositionXZ - currentPlayer.transform.position;

				Vector3 lookAt = vectorCameraMouse.normalized;

				currentPlayer.CharacterControl.RotateTowards(new Vector2(lookAt.x, lookAt.z));
			}

			// With zero input the player still turns toward the aim point, and MovePlayer is
			// called with zero speed.
			currentPlayer.CharacterControl.MovePlayer(movement, 0, false);
		}
	}

	/// <summary>
	/// Takes the aimed interactable, keeps it only within range and when its OnVerify passes, and
	/// sends OnInteractStart when aim reaches a target, OnInteractContinue while aim stays on it,
	/// and OnInteractEnd when aim leaves it.
	/// </summary>
	private void InteractionLogic(ZS_NewInputSystemContainer container)
	{
		ZS_Interactable interactible = null;

		interactible = aimingHelper.GetInteractible();

		if (interactible != null)
		{
			// A target that is too far is treated as no target, which also ends an open
			// interaction.
			if ((GetPlayerControl.transform.position - interactible.transform.position).magnitude > interactibleRange)
			{
				interactible = null;
			}
		}

		if (interactible != null)
		{
			// A target with no OnVerify delegate passes.
			if (interactible.OnVerify != null)
			{
				if (!interactible.OnVerify.Invoke(currentPlayer))
				{
					interactible = null;
				}
			}
		}

		// Set when no target is aimed at this frame, so the block below ends the interaction and
		// clears lastInteractable.
		bool newwww = false;

		if (interactible != null)
		{
			// For a new target, the prompt text is built once here, with the Interact key's
			// display name only if the target can be interacted with. The previous target gets its
			// end before the new one gets its start.
			if (lastInteractable != interactible)
			{
				ZS_Interactable.Information info = interactible.GetInformation();

				if (info.canBeInteracted)
				{
					string prompt = string.Format(localisedPromptString, container.GetKeyStruct(ControlsSettings.ControlType.Interact).Fancy());
					promptDisplay.SetInformation(info.icon, info.primary, info.secondary, prompt);
				}
				else
				{
					promptDisplay.SetInformation(info.icon, info.primary, info.secondary);
				}

				if (lastInteractable != null)
				{
					lastInteractable.OnInteractEnd(currentPlayer);
					lastInteractable = null;
				}

				interactible.OnInteractStart(currentPlayer);
				lastInteractable = interactible;
			}
			else if (lastInteractable == interactible)
			{
				interactible.OnInteractContinue(currentPlayer);
			}

		}
		else
		{
			interactible = null;
			newwww = true;
		}

		// After a switch, lastInteractable already equals the new target, so this only fires when
		// the target was lost.
		if (lastInteractable != null)
		{
			if (newwww || lastInteractable != interactible)
			{
				lastInteractable.OnInteractEnd(currentPlayer);
				lastInteractable = interactible;
			}
		}

		promptDisplay.SetActive(interactible != null);
		// CanBeInteracted is read on every frame here, while the prompt text is set only when the
		// interaction starts.
		promptDisplay.SetCanBeInteracted(interactible != null && interactible.CanBeInteracted);

		if (interactible != null)
		{
			if (interactible.CanBeInteracted)
			{
				// Interact fires on a press, and only if the target still allows it.
				if (container.GetButtonDown(ControlsSettings.ControlType.Interact))
				{
					interactible.Interact(currentPlayer);
				}
			}
		}
	}

	/// <summary>
	/// Aims at the furthest hit and falls back to the above-ground point. With neither, it logs and
	/// skips the whole step, so no trigger state changes that frame. Without an equipped weapon,
	/// nothing is updated or fired.
	/// </summary>
	private void ShootingLogic(ZS_NewInputSystemContainer container)
	{
		WorldCollisionContainer.WorldCollision worldCollision = aimingHelper.GetFurthest(true);

		if (worldCollision == null)
		{
			worldCollision = aimingHelper.AboveGround;
		}

		if (worldCollision == null)
		{
			Debug.LogWarning("Can't shoot, nothing to aim at", this);
			return;
		}

		ZS_Vector3 damagePoint = worldCollision.position;

		ZS_CharacterControl characterControl = currentPlayer.CharacterControl;

		if (characterControl.IsCurrentWeaponEquipped())
		{
			currentPlayer.UpdateCurrentItem(damagePoint);
			characterControl.SetGunTarget(damagePoint);

			// Shooting
			if (container.GetButtonDown(ControlsSettings.ControlType.UsePrimary))
			{
				characterControl.FirePrimary(ZS_WeaponTrigger.TriggerState.Pressed);
			}
			else if (container.GetButtonUp(ControlsSettings.ControlType.UsePrimary))
			{
				characterControl.FirePrimary(ZS_WeaponTrigger.TriggerState.Released);
			}

			// As with the primary trigger, a press takes precedence over a release reported in the
			// same frame.
			if (container.GetButtonDown(ControlsSettings.ControlType.UseSecondary))
			{
				characterControl.FireSecondary(ZS_WeaponTrigger.TriggerState.Pressed);
			}
			else if (container.GetButtonUp(ControlsSettings.ControlType.UseSecondary))
			{
				characterControl.FireSecondary(ZS_WeaponTrigger.TriggerState.Released);
			}
		}
	}

	/// <summary>
	/// The context menu entries let these toggles run from the component's menu in the editor. Each
	/// forwards to the current player's equipment selector.
	/// </summary>
	[ContextMenu("Toggle Nightvision")]
	public void ToggleNightvision()
	{
		currentPlayer.EquipmentSelector.ToggleNightvision();
	}

	[ContextMenu("Toggle FlashLight")]
	public void ToggleFlashLight()
	{
		currentPlayer.EquipmentSelector.ToggleFlashLight();
	}

	[ContextMenu("Toggle Laser")]
	public void ToggleLaser()
	{
		currentPlayer.EquipmentSelector.ToggleLaser();
	}
}
