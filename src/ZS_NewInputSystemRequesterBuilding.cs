/*
 * Runs the build-mode input layer for the local player. When build mode is active it moves and
 * zooms a camera over the buildable area, shows a preview of the selected building under the
 * cursor, and lets the player place, drag out, rotate, repair and sell buildings. Global callbacks
 * set inBuildMode and canEnterBuildMode. UpdateRequester runs each frame: it reads input from the
 * container, moves the camera, and then calls Logic_Building, Logic_Repair or Logic_Destroy
 * depending on currentBuildingState. It returns a bitmask of the controls it read. The preview is
 * a pooled instance from SetSelectedBuilding, plus extra pooled copies for drags, and
 * CancelCurrentBuilding kills them all again.
 */
using UnityEngine;

using System.Collections.Generic;

using UnityEngine.Audio;
using System;

#pragma warning disable CS0618

/// <summary>
/// Registers itself for build-mode, icon and can-enter events while enabled. It registers for the
/// repair and sell extra-button events only between OnEnter and OnExit.
/// </summary>
public class ZS_NewInputSystemRequesterBuilding : ZS_NewInputSystemRequester, ZS_IOnBuildModeEntered, ZS_IOnBuildingIconPressed, ZS_IOnBuildModeExtraPressed, ZS_IOnCanEnterBuildMode {
#pragma warning restore CS0618

	/// <summary>
	/// Its AboveGround hit is the world point under the cursor. UpdateRequester refreshes it from
	/// the gun position before any mode logic reads it.
	/// </summary>
	[SerializeField]
	ZS_NewInputSystemAimingHelper aimingHelper;

	[SerializeField]
	ZS_BasicCameraController cameraController;

	[SerializeField]
	ZS_FloatingTooltip floatingTooltip;

	/// <summary>
	/// Captured in OnEnter and cleared in OnExit. The per-frame camera and placement logic only
	/// runs while it is non-null.
	/// </summary>
	ZS_PlayerControl currentPlayer;

	/// <summary>
	/// Written only by the OnBuildModeEntered handler, so EnterBuildMode and ExitBuildMode change
	/// it through the broadcast this object subscribes to in OnEnable.
	/// </summary>
	bool inBuildMode;

	/// <summary>
	/// Holds inspector tuning for camera speed and sounds, plus runtime drag and rotation state.
	/// The NonSerialized fields belong to the current session only.
	/// </summary>
	[Serializable]
	class BuildingMode {
		public float cameraMovementSpeed = 1f;
		public float cameraMovementSprintSpeed = 2f;
		public float cameraZoomSpeed = 1f;
		public float cameraZoomSpeedSprint = 2f;

		public AudioSource buildSound;
		public AudioSource rotateSound;

		/// <summary>
		/// Prefab chosen from the building icons. It is handed to the building manager when
		/// building.
		/// </summary>
		[ReadOnly]
		public ZS_Placement buildingPrefab;

		/// <summary>
		/// Pooled preview instance that follows the cursor. Null means nothing is selected, and
		/// then a click selects an existing building instead of placing one.
		/// </summary>
		[ReadOnly]
		public ZS_Placement placement;

		/// <summary>
		/// Degrees per second for the animated turn. At 60, a queued 90° turn takes 1.5 seconds.
		/// </summary>
		[SerializeField]
		public float rotationSpeed = 60;

		/// <summary>
		/// Snapped world position where the current drag began.
		/// </summary>
		[NonSerialized]
		public ZS_Vector3 draggableStartingBuildingCoordinate;

		/// <summary>
		/// Snapped, clamped end of the current drag. Special-draggable builds use it together with
		/// the start point.
		/// </summary>
		[NonSerialized]
		public ZS_Vector3 draggableEndingBuildingCoordinate;

		[NonSerialized]
		public bool draggingBuilding;

		/// <summary>
		/// Degrees of turn still waiting to be applied. RotateBuilding adds 90, UpdateRequester
		/// uses it up at rotationSpeed, and FinishRotation applies whatever is left at once.
		/// </summary>
		[NonSerialized]
		public float leftToRotate;
		/// <summary>
		/// Extra preview copies beyond the main placement. During a regular drag the count is kept
		/// at total - 1.
		/// </summary>
		[NonSerialized]
		public List<ZS_Placement> draggablePlacements = new List<ZS_Placement>();
	}

	[SerializeField]
	BuildingMode buildingMode = new BuildingMode();

	/// <summary>
	/// Scratch list reused each drag frame, holding the main placement and then the extras, so
	/// status checks walk them in one loop.
	/// </summary>
	List<ZS_Placement> fullPlacementList = new List<ZS_Placement>(1);

	/// <summary>
	/// Starts as Building, the first enum value. It changes only through ChangeBuildingMode.
	/// </summary>
	ECurrentBuildingState currentBuildingState;

	[SerializeField]
	UnityEngine.Audio.AudioMixerGroup audioMixerGroup;
	[SerializeField]
	AudioCollection sellSoundCollection;
	[SerializeField]
	AudioCollection repairSoundCollection;
	[SerializeField]
	AudioCollection repairAllSoundCollection;
	[SerializeField]
	AudioCollection notEnoughFundsCollection;

	/// <summary>
	/// Active only while the build-mode flag is set and a player control exists.
	/// </summary>
	public override bool IsRequesterActive => inBuildMode && GetPlayerControl != null;

	/// <summary>
	/// Last value received from OnCanEnterBuildMode. The build logic in UpdateRequester is skipped
	/// while it is false.
	/// </summary>
	bool canEnterBuildMode;

	protected void Awake() {
		// The build camera stays off until OnEnter turns it on.
		cameraController.gameObject.SetActive(false);
		floatingTooltip.Activate(false);
		ZS_UISoundManager.ReserveInstances(sellSoundCollection, audioMixerGroup);
		// The repair collection asks for 3 reserved instances. The other collections use the
		// default.
		ZS_UISoundManager.ReserveInstances(repairSoundCollection, audioMixerGroup, 3);
		ZS_UISoundManager.ReserveInstances(repairAllSoundCollection, audioMixerGroup);
		ZS_UISoundManager.ReserveInstances(notEnoughFundsCollection, audioMixerGroup);
	}

	protected override void OnValidate() {
		base.OnValidate();
	}

	protected override void OnEnable() {
		base.OnEnable();
		GlobalCallbackSystem.RegisterCallback<ZS_IOnBuildModeEntered>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnBuildingIconPressed>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnCanEnterBuildMode>(this);

		// InitialState reports the current player and build-mode flag to a ZS_IOnBuildModeEntered
		// callback. It is removed again in OnDisable.
		GlobalCallbackSystem.AddInitialState<ZS_IOnBuildModeEntered>(InitialState);
	}

	protected override void OnDisable() {
		base.OnDisable();
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnBuildModeEntered>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnBuildingIconPressed>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnCanEnterBuildMode>(this);

		GlobalCallbackSystem.RemoveInitialState<ZS_IOnBuildModeEntered>(InitialState);
	}

	void InitialState(ZS_IOnBuildModeEntered callback) {
		callback.OnBuildModeEntered(GetPlayerControl, inBuildMode);
	}

	void ZS_IOnBuildModeExtraPressed.OnBuildModeExtraPressedRepair(bool forAll) {
		// Any preview and drag copies are discarded before switching to repair or repairing
		// everything.
		CancelCurrentBuilding(true, true);
		if(forAll) {
			// The repair-all sound plays only when the manager reports success.
			if(SingletonBase<ZS_BuildingManager>.Instance.RepairAllBuildings(GetConnectedPlayer)) {
				ZS_UISoundManager.Play(repairAllSoundCollection, this);
			}
		} else {
			ChangeBuildingMode(ECurrentBuildingState.Repairing);
		}
	}

	void ZS_IOnBuildModeExtraPressed.OnBuildModeExtraPressedDestroy(bool forAll) {
		// As with repair, the preview is cleared before selling.
		CancelCurrentBuilding(true, true);
		if(forAll) {
			if(SingletonBase<ZS_BuildingManager>.Instance.SellAllBuildings(GetConnectedPlayer)) {
				ZS_UISoundManager.Play(sellSoundCollection, this);
			}
		} else {
			ChangeBuildingMode(ECurrentBuildingState.Destroying);
		}

	}
	/// <summary>
	/// Hides the tooltip and then stores the new state. When leaving Repairing or Destroying it
	/// first broadcasts the matching deselected event, and this happens even if nextState is the
	/// same state. The goto falls through to the Building case, which does the assignment. The
	/// inner switch only rejects values outside the three states.
	/// </summary>
	private void ChangeBuildingMode(ECurrentBuildingState nextState) {
		floatingTooltip.Activate(false);
		switch(currentBuildingState) {
			case ECurrentBuildingState.Repairing: {
					if(GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildModeExtraRepairDeselected>.ShouldCall()) {
						ZS_IOnBuildModeExtraRepairDeselectedHelper.Call();
					}
					goto case ECurrentBuildingState.Building;
				}
			case ECurrentBuildingState.Destroying: {
					if(GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildModeExtraDestroyDeselected>.ShouldCall()) {
						ZS_IOnBuildModeExtraDestroyDeselectedHelper.Call();
					}
					goto case ECurrentBuildingState.Building;
				}
			case ECurrentBuildingState.Building: {
					currentBuildingState = nextState;
					switch(currentBuildingState) {
						case ECurrentBuildingState.Building: {
								break;
							}
						case ECurrentBuildingState.Repairing: {
								break;
							}
						case ECurrentBuildingState.Destroying: {
								break;
							}
						default: {
								throw new NotImplementedException(currentBuildingState.ToString());
							}
					}
					break;
				}
			default: {
					throw new NotImplementedException(currentBuildingState.ToString());
				}
		}
	}

	//Base function for entering building mode, called the moment it's the active requester
	public override void OnEnter() {
		base.OnEnter();
		currentPlayer = GetPlayerControl;
		cameraController.gameObject.SetActive(true);
		cameraController.TargetTransform = currentPlayer.transform;
		// Locks the camera with 0.25 while build mode starts.
		cameraController.LockCamera(0.25f);

		// Repair and sell button events are received only while this requester is active.
		GlobalCallbackSystem.RegisterCallback<ZS_IOnBuildModeExtraPressed>(this);

		// Every entry starts in plain Building state. Leaving a repair or destroy state sends its
		// deselected event.
		ChangeBuildingMode(ECurrentBuildingState.Building);
	}

	//Base function for leaving building mode, called the moment it's no longer the active requester
	public override void OnExit() {
		base.OnExit();

		floatingTooltip.Activate(false);
		cameraController.UnlockCamera();
		cameraController.gameObject.SetActive(false);

		// Broadcasts that build mode ended and kills every preview instance.
		ExitBuildMode();

		GlobalCallbackSystem.UnregisterCallback<ZS_IOnBuildModeExtraPressed>(this);
		currentPlayer = null;
	}

	//Base function for requesters during building mode phase
	public override long UpdateRequester(ZS_NewInputSystemContainer container) {
		if(!SingletonBase<ZS_GameManagerClient>.Instance.IsGameStarted) {
			return 0;
		}

		long out_Relevant = base.UpdateRequester(container);
		//Only update building mode if in the correct state
		if(ZS_PlayerControl.IsBuildPhase() && canEnterBuildMode) {
			//Spin the building mode if needed
			if(buildingMode.leftToRotate != 0) {
				// Reduces the pending turn below 360. For example, 450 becomes 90.
				while(buildingMode.leftToRotate >= 360) {
					buildingMode.leftToRotate -= 360;
				}

				// This frame's step. At 60°/s and a 0.02 s frame the step is 1.2°, cut down to
				// what remains so the turn never overshoots.
				float leftToRotate = UnityEngine.Time.deltaTime * buildingMode.rotationSpeed;
				if(buildingMode.leftToRotate <= leftToRotate) {
					leftToRotate = buildingMode.leftToRotate;
				}

				if(buildingMode.placement) {
					var placementTransform = buildingMode.placement.transform;
					ZS_Vector3 rotation = placementTransform.localEulerAngles;
					rotation.y += leftToRotate;
					placementTransform.localEulerAngles = rotation;
				}
				buildingMode.leftToRotate -= leftToRotate;
			}

			// The toggle control is always claimed during the build phase, even outside build
			// mode.
			out_Relevant |= ControlsSettings.ControlType.ToggleBuildMode.BitShift();

			bool toggleMode = container.GetButtonUp(ControlsSettings.ControlType.ToggleBuildMode);

			var playerControl = GetPlayerControl;
			//Destroy build mode if player becomes invalid
			if(inBuildMode && playerControl == null) {
				EnterBuildMode(false);
			}

			//Build mode!
			if(toggleMode) {
				//Toggle build mode.
				if(playerControl != null || inBuildMode) {
					EnterBuildMode(!inBuildMode);
				}
			} else {
				if(inBuildMode && currentPlayer != null) {
					out_Relevant |= ControlsSettings.ControlType.CancelUI.BitShift();
					bool cancelBuildingMode = container.GetButtonUp(ControlsSettings.ControlType.CancelUI);
					if(cancelBuildingMode) {
						// Cancel claims every control bit for this frame and then leaves build
						// mode.
						out_Relevant = ControlsSettings.MaxControlBits();
						EnterBuildMode(false);
					} else {
						// Refreshes the cursor raycast before the mode logic reads AboveGround.
						aimingHelper.UpdateWorldCollision(currentPlayer.GunTransform.position);

						out_Relevant |= ControlsSettings.ControlType.MoveLeft.BitShift();
						out_Relevant |= ControlsSettings.ControlType.MoveRight.BitShift();
						out_Relevant |= ControlsSettings.ControlType.MoveDown.BitShift();
						out_Relevant |= ControlsSettings.ControlType.MoveUp.BitShift();
						out_Relevant |= ControlsSettings.ControlType.Sprint.BitShift();

						ZS_Vector2 axes = new ZS_Vector2(
								container.GetAxis(ControlsSettings.ControlType.MoveLeft, ControlsSettings.ControlType.MoveRight),
								container.GetAxis(ControlsSettings.ControlType.MoveDown, ControlsSettings.ControlType.MoveUp)
							);
						bool sprint = container.GetButton(ControlsSettings.ControlType.Sprint);

						// Limits stick input to length 1, then rotates it by the camera's yaw so
						// that up on the stick moves along the camera's facing.
						axes.ClampMagnitude(0f, 1f);
						axes.RotateByDeg(cameraController.CameraAbsoluteRotationDegreeY);

						out_Relevant |= ControlsSettings.ControlType.ZoomOut.BitShift();
						out_Relevant |= ControlsSettings.ControlType.ZoomIn.BitShift();

						float zoom = container.GetAxis(ControlsSettings.ControlType.ZoomIn, ControlsSettings.ControlType.ZoomOut);

						float speed;
						float zoomSpeed;
						// Sprint uses a fixed speed. Otherwise speed is scaled by stick
						// deflection, which Logic_Movement applies to the direction again. A
						// half-pushed stick therefore moves at 0.5 × 0.5 × cameraMovementSpeed per
						// second.
						if(sprint) {
							speed = buildingMode.cameraMovementSprintSpeed;
							zoomSpeed = buildingMode.cameraZoomSpeedSprint;
						} else {
							speed = axes.magnitude * buildingMode.cameraMovementSpeed;
							zoomSpeed = buildingMode.cameraZoomSpeed;
						}

						Logic_Movement(container, axes.x, axes.y, speed * UnityEngine.Time.deltaTime, zoom * zoomSpeed * UnityEngine.Time.deltaTime);

						// Clicks over UI never place, repair or sell.
						if(!container.isOverUi) {
							switch(currentBuildingState) {
								case ECurrentBuildingState.Building: {
										Logic_Building(container);
										break;
									}
								case ECurrentBuildingState.Repairing: {
										Logic_Repair(container);
										break;
									}
								case ECurrentBuildingState.Destroying: {
										Logic_Destroy(container);
										break;
									}
								default: {
										throw new NotImplementedException(currentBuildingState.ToString());
									}
							}
						}
					}
				}
			}
		}

		return out_Relevant;
	}

	void ZS_IOnBuildModeEntered.OnBuildModeEntered(ZS_PlayerControl player, bool entered) {
		// The only place that writes inBuildMode.
		inBuildMode = entered;
	}

	void ZS_IOnBuildingIconPressed.OnBuildingIconPressed(ZS_Placement placement) {
		// Pressing an icon during repair or destroy returns to Building state, and its deselected
		// event fires, before the new preview is spawned.
		if(currentBuildingState != ECurrentBuildingState.Building) {
			ChangeBuildingMode(ECurrentBuildingState.Building);
		}
		SetSelectedBuilding(placement);
	}

	void ZS_IOnCanEnterBuildMode.OnCanEnterBuildMode(bool canEnter) {
		canEnterBuildMode = canEnter;
		// Losing permission while in build mode forces an exit and clears previews.
		if(inBuildMode && !canEnter) {
			ExitBuildMode();
		}
	}

	private void Logic_Movement(ZS_NewInputSystemContainer container, float horizontal, float vertical, float speed, float zoomSpeed) {
		ZS_Vector2 direction = new ZS_Vector2(horizontal, vertical);
		// Only lengths above 1 are normalized, so diagonal keyboard input does not move faster.
		if(direction.magnitude > 1) {
			direction.Normalize();
		}

		direction *= speed;
		// The new camera offset is clamped into the buildable rect one axis at a time. For
		// example, (12, 3) with xMax 10 becomes (10, 3).
		ZS_Vector2 targetOffset = cameraController.TargetOffset + direction;

		//Clamp camera within a rect!
		UnityEngine.Rect lim = SingletonBase<ZS_BuildingManager>.Instance.BuildableLimits();

		targetOffset.x = UnityEngine.Mathf.Clamp(targetOffset.x, lim.xMin, lim.xMax);
		targetOffset.y = UnityEngine.Mathf.Clamp(targetOffset.y, lim.yMin, lim.yMax);

		cameraController.SetTargetOffset(targetOffset);
		// zoomSpeed already holds this frame's signed zoom amount.
		cameraController.ChangeDistance(zoomSpeed);
	}

	/// <summary>
	/// Shared by repair and sell. It finds the building under the cursor and gets the cost for the
	/// local player. A negative cost means the action does not apply, so there is no tooltip and
	/// perform is not called. The tooltip is hidden on any frame where perform does not run.
	/// </summary>
	private void Logic_ExtraCommon(ZS_NewInputSystemContainer container, Func<PlayerIdentity, ZS_BuildingBase, int> getCost, Action<int, ZS_BuildingBase> perform) {
		bool showTooltip = false;
		var building = ZS_BuildingManager.GetBuildingAtPosition(aimingHelper.AboveGround.position);
		if(building) {
			int cost = getCost(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity, building);
			if(cost >= 0) {
				showTooltip = true;
				perform(cost, building);
			}
		}

		//Exit the deconstruct and repair state when clicking escape
		else if(container.GetButtonUp(ControlsSettings.ControlType.CancelBuildingMode) || container.GetButtonUp(ControlsSettings.ControlType.CancelUI)) {
			ChangeBuildingMode(ECurrentBuildingState.Building);
		}
		floatingTooltip.Activate(showTooltip);
	}

	private void Logic_Repair(ZS_NewInputSystemContainer container) {
		Logic_ExtraCommon(container, ZS_BuildingManager.CalculateRepairCost, (cost, building) => {
			bool enoughMoney = SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer.cash >= cost;
			// The tooltip sits 15 units from the mouse on y. The text uses thousands separators,
			// so 1250 shows as "$1,250".
			floatingTooltip.SetPositionScreen(container.MousePosition + new ZS_Vector2(0, 15));
			floatingTooltip.SetText($"${cost:n0}");
			floatingTooltip.SetColour(enoughMoney ? Color.green : Color.red);

			// Repairs on release of the interact control, and only when the player has enough
			// cash. The sound plays only if the repair succeeds.
			if(enoughMoney && container.GetButtonUp(ControlsSettings.ControlType.InteractBuildingMode)) {
				var player = SingletonBase<ZS_ServerManagment>.Instance.GetCurrentPlayer(false);
				if(SingletonBase<ZS_BuildingManager>.Instance.RepairBuilding(player, building, 1f)) {
					ZS_UISoundManager.Play(repairSoundCollection, this);
				}
			}
		});
	}

	private void Logic_Destroy(ZS_NewInputSystemContainer container) {
		Logic_ExtraCommon(container, ZS_BuildingManager.CalculateSellCost, (cost, building) => {
			// The sell price is always shown in green because selling needs no funds.
			floatingTooltip.SetPositionScreen(container.MousePosition + new ZS_Vector2(0, 15));
			floatingTooltip.SetText($"${cost:n0}");
			floatingTooltip.SetColour(Color.green);

			if(container.GetButtonUp(ControlsSettings.ControlType.InteractBuildingMode)) {
				var player = SingletonBase<ZS_ServerManagment>.Instance.GetCurrentPlayer(false);
				// The sell sound plays after SellBuilding is called, with no result checked.
				SingletonBase<ZS_BuildingManager>.Instance.SellBuilding(player, building);
				ZS_UISoundManager.Play(sellSoundCollection, this);
			}
		});
	}

	/// <summary>
	/// Handles the placement state machine. Pressing interact either starts a drag or builds one
	/// piece. Holding it updates the drag preview. Releasing it builds everything that was dragged.
	/// With no preview, a click selects an existing building instead. A cancel key drops the
	/// preview or deselects. Otherwise the preview follows the cursor and is recoloured by
	/// buildability and cost.
	/// </summary>
	private void Logic_Building(ZS_NewInputSystemContainer container) {
		var hit = aimingHelper.AboveGround;
		if(container.GetButton(ControlsSettings.ControlType.InteractBuildingMode) ||
			container.GetButtonUp(ControlsSettings.ControlType.InteractBuildingMode)) {
			if(hit != null) {
				if(buildingMode.placement != null) {
					if(container.GetButtonDown(ControlsSettings.ControlType.InteractBuildingMode)) {
						if(!container.isOverUi) {
							// Draggable placements only record the snapped start on press.
							// Building waits for release.
							if(buildingMode.placement.CanDragToBuild || buildingMode.placement.IsSpecialDraggable) //Start dragging
							{
								buildingMode.draggableStartingBuildingCoordinate = ZS_BuildingManager.SnappedPosition(hit.position, buildingMode.placement, buildingMode.placement.transform.eulerAngles);
								buildingMode.draggableEndingBuildingCoordinate = buildingMode.draggableStartingBuildingCoordinate;
								buildingMode.draggingBuilding = true;
							} else {
								// Applies any turn still in progress and snaps the rotation, so
								// the build uses a final angle.
								FinishRotation();

								bool success = BuildBuilding(GetConnectedPlayer, buildingMode.buildingPrefab, buildingMode.placement);

								if(success) {
									buildingMode.buildSound.Play();
								} else {
									ZS_UISoundManager.Play(notEnoughFundsCollection, this);
								}
							}
						}
					} else {
						if(container.GetButtonUp(ControlsSettings.ControlType.InteractBuildingMode) && buildingMode.draggingBuilding) {
							// Ends the drag before building, so a failed build does not leave the
							// drag active.
							buildingMode.draggingBuilding = false;

							bool success;

							if(buildingMode.placement.IsSpecialDraggable) {
								success = BuildSpecialBuilding(GetConnectedPlayer, buildingMode.buildingPrefab, buildingMode.placement,
									buildingMode.draggableStartingBuildingCoordinate, buildingMode.draggableEndingBuildingCoordinate);
								// After a special build, the preview's two endpoints are reset.
								buildingMode.placement.ResetSpecialPositions(ZS_BuildingManager.SnapTo);
							} else {
								FinishRotation();

								success = BuildBuilding(GetConnectedPlayer, buildingMode.buildingPrefab, buildingMode.placement);

								var connectedPlayer = GetConnectedPlayer;
								for(int i = 0; i < buildingMode.draggablePlacements.Count; i++) {
									var draggablePlacement = buildingMode.draggablePlacements[i];
									// Success is combined with OR, so the build sound plays if at
									// least one piece was built.
									success |= BuildBuilding(connectedPlayer, buildingMode.buildingPrefab, draggablePlacement);
								}
							}

							if(success) {
								buildingMode.buildSound.Play();
							} else {
								ZS_UISoundManager.Play(notEnoughFundsCollection, this);
							}
							// Keeps the main preview for the next placement but kills the drag
							// copies.
							CancelCurrentBuilding(false, true);
						} else if(buildingMode.draggingBuilding) {
							bool pickOneAxis = false;
							bool SpecialDrag = buildingMode.placement.IsSpecialDraggable;

							// Holding LeftControl turns a regular drag into a rectangle of pieces
							// instead of a single row.
							if(SpecialDrag == false && ZS_Input.GetKey(InputCode.LeftControl)) {
								pickOneAxis = true;
							}
							var rotation = buildingMode.placement.transform.eulerAngles;
							buildingMode.draggableEndingBuildingCoordinate = ZS_BuildingManager.SnappedPosition(hit.position, buildingMode.placement, rotation);
							// Drag vector in world units between the snapped start and the current
							// snapped end.
							float dirX = buildingMode.draggableEndingBuildingCoordinate.x - buildingMode.draggableStartingBuildingCoordinate.x;
							float dirZ = buildingMode.draggableEndingBuildingCoordinate.z - buildingMode.draggableStartingBuildingCoordinate.z;
							float snp = ZS_BuildingManager.SnapTo;

							//Compute left, right, up, down of placements 
							int left, right, up, down;
							int total;
							if(pickOneAxis == false) {
								float dirXAbs = Mathf.Abs(dirX);
								float dirZAbs = Mathf.Abs(dirZ);

								// Single-row mode picks the longer axis, with ties going to x, and
								// zeroes the other one. Count = round(distance / SnapTo / size) +
								// 1. For example, with SnapTo 1, size 2 and a distance of 6, the
								// count is 4.
								if(dirXAbs < dirZAbs) {
									dirX = 0;

									left = right = 0;
									total = up = down = Mathf.RoundToInt(dirZAbs / snp / buildingMode.placement.PlacementSize.y) + 1;
								} else {
									dirZ = 0;

									up = down = 0;
									total = left = right = Mathf.RoundToInt(dirXAbs / snp / buildingMode.placement.PlacementSize.x) + 1;
								}
							} else {
								// Rectangle mode rounds each axis up. With SnapTo 1, a 1×1 size,
								// dirX 3 and dirZ 1, left is 4, up is 2 and total is 8.
								left = right = Mathf.CeilToInt(Mathf.Abs(dirX / snp / buildingMode.placement.PlacementSize.x)) + 1;
								up = down = Mathf.CeilToInt(Mathf.Abs(dirZ / snp / buildingMode.placement.PlacementSize.y)) + 1;
								total = left * up;
							}

							if(SpecialDrag) {
								//Range check
								total = Mathf.Min(total, buildingMode.placement.MaxSpecialDragDistance);
								left = Mathf.Min(left, total);
								down = Mathf.Min(down, total);
							} else {
								//Manage list
								int totalLimit = total - 1;
								while(totalLimit != buildingMode.draggablePlacements.Count) {
									int draggablePlacementsCount = buildingMode.draggablePlacements.Count;
									if(totalLimit < draggablePlacementsCount) {
										int idx = draggablePlacementsCount - 1;
										buildingMode.draggablePlacements[idx].Kill();
										buildingMode.draggablePlacements.RemoveAt(idx);
									} else if(totalLimit > draggablePlacementsCount) {
										var newPlacement = ZS_GlobalPoolingSystem.SpawnPrefab<ZS_Placement>(buildingMode.placement);
										buildingMode.draggablePlacements.Add(newPlacement);
									} else {
										DebugWrapper.LogException("This should not be reached");
										break;
									}
								}
							}

							//Clamp dragging

							buildingMode.draggableEndingBuildingCoordinate = buildingMode.draggableStartingBuildingCoordinate +
								new ZS_Vector3(buildingMode.placement.PlacementSize.x * Mathf.Max(0, left - 1) * Mathf.Sign(dirX), 0, buildingMode.placement.PlacementSize.y * Mathf.Max(0, down - 1) * Mathf.Sign(dirZ));

							// One piece's step along each moving axis, signed by the drag
							// direction. An axis that was zeroed stays 0.
							ZS_Vector3 select = new ZS_Vector3(0, 0, 0);

							if(dirX != 0) {
								if(dirX < 0) {
									select.x = Mathf.RoundToInt(-buildingMode.placement.PlacementSize.x);
								} else {
									select.x = Mathf.RoundToInt(buildingMode.placement.PlacementSize.x);
								}
							}

							if(dirZ != 0) {
								if(dirZ < 0) {
									select.z = Mathf.RoundToInt(-buildingMode.placement.PlacementSize.y);
								} else {
									select.z = Mathf.RoundToInt(buildingMode.placement.PlacementSize.y);
								}
							}

							// The x direction is checked first: +x faces 0°, -x 180°, +z 270° and
							// -z 90°. The same rotation is applied to every copy below.
							if(buildingMode.placement.CanRotateTowardsDragDirection) {
								if(select.x > 0) {
									rotation.y = 0;
								} else if(select.x < 0) {
									rotation.y = 180;
								} else if(select.z > 0) {
									rotation.y = 270;
								} else if(select.z < 0) {
									rotation.y = 90;
								}
								buildingMode.placement.transform.eulerAngles = rotation;
							}

							ZS_Vector3 from = buildingMode.draggableStartingBuildingCoordinate;

							if(SpecialDrag) {
								//Just update 2 points
								ZS_Vector3 first = ZS_BuildingManager.UpdateWithHeight(from, buildingMode.placement);
								// The second endpoint is total - 1 steps from the start, adjusted
								// for height.
								ZS_Vector3 second = ZS_BuildingManager.UpdateWithHeight(from + select * (total - 1), buildingMode.placement);

								buildingMode.placement.SetSpecialPositions(first, second);
							} else if(pickOneAxis) {
								buildingMode.placement.transform.position = from;
								int index = 0;

								// The (0,0) cell is the main placement. The other left × down - 1
								// cells use the extras in order, which matches the list size
								// because down equals up here.
								for(int x = 0; x < left; x++) {
									for(int y = 0; y < down; y++) {
										//Skip first
										if(x == 0 && y == 0) {
											continue;
										}

										var target = buildingMode.draggablePlacements[index++].transform;

										target.position = ZS_BuildingManager.UpdateWithHeight(new Vector3(from.x + (select.x * x), from.y + select.y, from.z + (select.z * y)), buildingMode.placement);

										target.eulerAngles = rotation;
									}
								}
							} else {
								buildingMode.placement.transform.position = from;

								// Each extra sits one step further along the drag than the
								// previous one.
								for(int i = 0; i < total - 1; i++) {
									//Update position
									var current = buildingMode.draggablePlacements[i];
									from += select;

									var currentTransform = current.transform;
									currentTransform.position = ZS_BuildingManager.UpdateWithHeight(from, buildingMode.placement);
									currentTransform.eulerAngles = rotation;
								}
							}

							//Recheck buildability
							var cash = SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer.cash;
							if(SpecialDrag) {
								// Too short a special drag is never buildable. Otherwise it needs
								// enough cash for total pieces, enough remaining limit, and a
								// valid special status.
								if(total < buildingMode.placement.MinSpecialDragDistance) {
									buildingMode.placement.CanBuild(EBuildableStatus.CantBuild);
								} else {
									int limit = buildingMode.placement.BuildingLimit == null ? int.MaxValue : SingletonBase<ZS_BuildingManager>.Instance.GetRemainingPlacementLimits(buildingMode.placement.BuildingLimit);
									float mult = SingletonBase<ZS_BuildingManager>.Instance.SkillBuildingsCheaperBuy(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity);
									var cost = buildingMode.placement.CostToBuildRaw * mult * total;

									cash -= cost;

									buildingMode.placement.CanBuild((cash.IsValid()
										&& limit >= total &&
										ZS_BuildingManager.GetPlacementSpecialStatus(buildingMode.placement, buildingMode.draggableStartingBuildingCoordinate, buildingMode.draggableEndingBuildingCoordinate, total) == EBuildableStatus.CanBuild)
										? EBuildableStatus.CanBuild : EBuildableStatus.CantBuild);
								}
							} else {
								// The main placement goes first, so it gets the first limit slot
								// and the first cash charge.
								fullPlacementList.Clear();
								fullPlacementList.Add(buildingMode.placement);
								fullPlacementList.AddRange(buildingMode.draggablePlacements);

								int limit = buildingMode.placement.BuildingLimit == null ? int.MaxValue : SingletonBase<ZS_BuildingManager>.Instance.GetRemainingPlacementLimits(buildingMode.placement.BuildingLimit);
								float mult = SingletonBase<ZS_BuildingManager>.Instance.SkillBuildingsCheaperBuy(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity);
								var cost = buildingMode.placement.CostToBuildRaw * mult;

								for(int i = 0, l = fullPlacementList.Count; i < l; i++) {
									var fullPlacement = fullPlacementList[i];
									var fullPlacementTransform = fullPlacement.transform;
									EBuildableStatus status = EBuildableStatus.CantBuild;
									// Each piece uses one slot of the remaining limit, so pieces
									// past the limit are marked unbuildable. Cash is charged only
									// for pieces that could be built, so later pieces turn red
									// once the running cash no longer passes IsValid.
									if(limit-- > 0) {
										status = ZS_BuildingManager.GetPlacementStatus(fullPlacement, fullPlacementTransform.position, rotation);
										if(status != EBuildableStatus.CantBuild) {
											cash -= cost;
											if(!cash.IsValid()) {
												status = EBuildableStatus.CantBuild;
											}
										}
									}
									fullPlacement.CanBuild(status);
								}
							}
						}
					}
				} else {
					// With no preview selected, clicking broadcasts the building under the cursor
					// as the selection.
					if(GlobalCallbackSystem.ShouldCall<ZS_IOnBuildingSelected>()) {
						var building = ZS_BuildingManager.GetBuildingAtPosition(hit.position);
						if(building != null) {
							if(GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildingSelected>.ShouldCall()) {
								ZS_IOnBuildingSelectedHelper.Call(currentPlayer, building);
							}
						}
					}
				}
			}
		}

		//Cancel the current placement or selection if escape was pressed
		else if(container.GetButtonDown(ControlsSettings.ControlType.CancelBuildingMode) || container.GetButtonDown(ControlsSettings.ControlType.CancelUI)) {
			if(buildingMode.placement != null) {
				// The first cancel drops the preview. With no preview, cancel broadcasts a null
				// selection instead.
				CancelCurrentBuilding(true, true);
			} else {
				if(GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildingSelected>.ShouldCall()) {
					ZS_IOnBuildingSelectedHelper.Call(currentPlayer, null);
				}
			}
		} else { //Update building placement
			if(hit != null && buildingMode.placement != null) //Since we didn't click yet, update the collision state!
			{
				//Attach the building to the mouse and rotate it
				if(container.GetButtonDown(ControlsSettings.ControlType.RotateBuilding)) {
					buildingMode.rotateSound.Play();
					// Queues a 90° turn, which UpdateRequester then animates.
					RotateBuilding();
				}

				ZS_Vector3 newPosition = hit.position;
				// Height is cleared before snapping, so the preview snaps from ground level.
				newPosition.y = 0;
				newPosition = ZS_BuildingManager.SnappedPosition(newPosition, buildingMode.placement, buildingMode.placement.transform.eulerAngles);

				buildingMode.placement.transform.position = newPosition;
				var transform = buildingMode.placement.transform;

				//Recheck buildability
				float mult = SingletonBase<ZS_BuildingManager>.Instance.SkillBuildingsCheaperBuy(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity);
				var cost = buildingMode.placement.CostToBuildRaw * mult;
				var cash = SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer.cash;

				cash -= cost;
				bool affordableAfterPurchase = cash.IsValid();

				var status = ZS_BuildingManager.GetPlacementStatus(buildingMode.placement, transform.position, transform.eulerAngles);
				// A spot that would be buildable is still marked CantBuild when the cost would
				// leave cash failing IsValid.
				if(status != EBuildableStatus.CantBuild && !affordableAfterPurchase) {
					status = EBuildableStatus.CantBuild;
				}
				buildingMode.placement.CanBuild(status);
			}
		}
	}

	/// <summary>
	/// Applies the whole pending turn at once and then snaps the final world rotation. This keeps a
	/// build from using a half-turned angle.
	/// </summary>
	private void FinishRotation() {
		var t = buildingMode.placement.transform;
		var r = t.localEulerAngles;
		r.y += buildingMode.leftToRotate;
		t.localEulerAngles = r;
		buildingMode.leftToRotate = 0;
		t.eulerAngles = ZS_BuildingBase.SnapRotation(t.eulerAngles);
	}

	/// <summary>
	/// Checks funds before the spot. The cost is the placement's raw cost times the skill
	/// multiplier. A CanUpgradeIntoCorner status goes through the corner build path. Both paths
	/// count a built building and pass the floor index and current wave. Any other status returns
	/// false.
	/// </summary>
	private static bool BuildBuilding(ZS_ConnectedPlayerObject player, ZS_Placement placementPrefab, ZS_Placement placement) {
		float mult = SingletonBase<ZS_BuildingManager>.Instance.SkillBuildingsCheaperBuy(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity);
		var cost = placement.CostToBuildRaw * mult;
		var cash = SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer.cash;

		cash -= cost;
		if(!cash.IsValid()) {
			return false;
		}

		var transform = placement.transform;
		EBuildableStatus status = ZS_BuildingManager.GetPlacementStatus(placement, transform.position, transform.eulerAngles);
		bool IsCornerBuild = status == EBuildableStatus.CanUpgradeIntoCorner;

		if(status == EBuildableStatus.CanBuild || IsCornerBuild) {
			ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.BuildingsBuilt);
			//Success, place it!
			if(IsCornerBuild) {
				SingletonBase<ZS_BuildingManager>.Instance.UserBuildBuildingCorner(player, placementPrefab,
					transform.position, transform.eulerAngles, SingletonBase<ZS_GameManagerClient>.Instance.LevelFloorIndex, SingletonBase<ZS_WaveSystemClient>.Instance.CurrentWave);
			} else {
				SingletonBase<ZS_BuildingManager>.Instance.UserBuildBuilding(player, placementPrefab,
					transform.position, transform.eulerAngles, SingletonBase<ZS_GameManagerClient>.Instance.LevelFloorIndex, SingletonBase<ZS_WaveSystemClient>.Instance.CurrentWave);
			}
			return true;
		}
		return false;
	}

	private static bool BuildSpecialBuilding(ZS_ConnectedPlayerObject player, ZS_Placement placementPrefab, ZS_Placement placement, ZS_Vector3 from, ZS_Vector3 to) {
		// Piece count from the endpoint distance plus one. For example, endpoints 3 units apart
		// give 4. Counts outside the placement's min and max range fail before any cost check.
		int total = Mathf.RoundToInt((to - from).magnitude) + 1;
		if(placement.MinSpecialDragDistance > total || placement.MaxSpecialDragDistance < total) {
			return false;
		}
		float mult = SingletonBase<ZS_BuildingManager>.Instance.SkillBuildingsCheaperBuy(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity);
		var cost = placement.CostToBuildRaw * mult * total;
		var cash = SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer.cash;

		cash -= cost;
		if(!cash.IsValid()) {
			return false;
		}

		var transform = placement.transform;
		if(ZS_BuildingManager.GetPlacementSpecialStatus(placement, from, to, total) == EBuildableStatus.CanBuild) {
			ZS_GlobalStatsManager.IncrementStat(ZS_GlobalStatsManager.EStat.BuildingsBuilt);
			SingletonBase<ZS_BuildingManager>.Instance.UserBuildSpecial(player, placementPrefab,
				placement.transform.eulerAngles, from, to, total, SingletonBase<ZS_GameManagerClient>.Instance.LevelFloorIndex, SingletonBase<ZS_WaveSystemClient>.Instance.CurrentWave);
			return true;
		}
		return false;
	}

	private void RotateBuilding() {
		if(buildingMode.placement) {
			// Queues a quarter turn only for placements that allow rotating.
			if(buildingMode.placement.CanRoate) {
				buildingMode.leftToRotate += 90;
			}
		}
	}

	/// <summary>
	/// Clears any previous preview first. The new instance spawns at y -1000 and stays there until
	/// the hover branch moves it under the cursor. Its yaw starts at the camera's yaw so it faces
	/// the same way as the view.
	/// </summary>
	public void SetSelectedBuilding(ZS_Placement prefab) {
		buildingMode.buildingPrefab = prefab;
		CancelCurrentBuilding(true, true);

		buildingMode.placement = ZS_GlobalPoolingSystem.SpawnPrefab(buildingMode.buildingPrefab, new ZS_Vector3(0, -1000, 0));
		var transform = buildingMode.placement.transform;
		var rotation = transform.localEulerAngles;
		rotation.y = cameraController.CameraAbsoluteRotationDegreeY;
		transform.localEulerAngles = rotation;

		if(buildingMode.placement != null) {
			if(buildingMode.placement.IsSpecialDraggable) {
				buildingMode.placement.ResetSpecialPositions(ZS_BuildingManager.SnapTo);
			}
		}
	}

	/// <summary>
	/// Kills the main preview and/or all drag copies. The list is cleared so counts start from zero
	/// on the next drag.
	/// </summary>
	private void CancelCurrentBuilding(bool clearPlacement, bool clearDragged) {
		if(clearPlacement && buildingMode.placement != null) {
			buildingMode.placement.Kill();
			buildingMode.placement = null;
		}
		if(clearDragged) {
			if(buildingMode.draggablePlacements.Count > 0) {
				for(int i = 0; i < buildingMode.draggablePlacements.Count; i++) {
					buildingMode.draggablePlacements[i].Kill();
				}
				buildingMode.draggablePlacements.Clear();
			}
		}
	}

	private void EnterBuildMode(bool enter) {
		if(enter) {
			EnterBuildMode();
		} else {
			ExitBuildMode();
		}
	}

	private void EnterBuildMode() {
		if(GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildModeEntered>.ShouldCall()) {
			ZS_IOnBuildModeEnteredHelper.Call(GetPlayerControl, true);
		}

		// Recentres the camera offset on entry.
		cameraController.SetTargetOffsetWorld(ZS_Vector2.zero);
	}

	private void ExitBuildMode() {
		if(GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildModeEntered>.ShouldCall()) {
			// Always paired with clearing the previews, so no preview outlives build mode.
			ZS_IOnBuildModeEnteredHelper.Call(GetPlayerControl, false);
		}
		CancelCurrentBuilding(true, true);
	}

	/// <summary>
	/// Building is the default value.
	/// </summary>
	enum ECurrentBuildingState {
		Building,
		Repairing,
		Destroying
	}
}
