/*
 * Offers a building prefab for placement, taking nearly every displayed and rule property from
 * that prefab. It can spawn the building in three ways: as a plain instance, as a corner piece
 * that first removes the buildings on the cells it covers, or as a dragged span centred between
 * two points. Placement is valid only when every grid coordinate covered by the footprint passes
 * the building manager's check. Turning into a corner is allowed only for a 1x1 footprint whose
 * cell holds a building with the same corner prefab at a non-parallel angle. SetSpecialPositions
 * and ResetSpecialPositions stretch the left, right and middle preview parts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZS_PlacementBuilding : ZS_Placement {

	[SerializeField]
	private ZS_BuildingBase prefabTargetBuilding = default;
	[SerializeField]
	private Transform leftSide = default;
	[SerializeField]
	private Transform rightSide = default;
	[SerializeField]
	private Transform middle = default;

	protected override void Awake () {
		base.Awake ();
	}
	public override Sprite GetPreviewSprite {
		get {
			return prefabTargetBuilding.GetPreviewSprite;
		}
	}
	public override float PlacementHeight {
		get {
			return prefabTargetBuilding.BuildingHeight;
		}
	}
	public override Vector2 PlacementSize {
		get {
			return prefabTargetBuilding.BuildingSize;
		}
	}
	public override ZS_PlaceableObject.EPlaceableTier PlacementTier {
		get {
			return prefabTargetBuilding.BuildingTier;
		}
	}
	public override string PlacementName {
		get {
			return prefabTargetBuilding.BuildingName;
		}
	}
	public override string PlacementDescription {
		get {
			return prefabTargetBuilding.BuildingTooltipDescription;
		}
	}
	public override string PlacementTooltipDescription {
		get {
			return prefabTargetBuilding.BuildingTooltipDescription;
		}
	}
	public override bool CanDragToBuild {
		get {
			return prefabTargetBuilding.CanDragToBuild;
		}
	}

	protected override ZS_ResourceCash CostToBuildInternal {
		get {
			return prefabTargetBuilding.CostToBuild;
		}
	}

	public override bool CanRoate {
		get {
			return prefabTargetBuilding.CanRoate;
		}
	}
	public override bool CanRotateTowardsDragDirection {
		get {
			return prefabTargetBuilding.FollowDragDirection;
		}
	}

	public override ZS_PlaceableObject PlaceableObjectPrefab {
		get {
			return prefabTargetBuilding;
		}
	}

	public override bool RestrictNearPlayer {
		get {
			return prefabTargetBuilding.RestrictBuildingNearPlayer;
		}
	}
	public override ZS_BuildingLimit BuildingLimit {
		get {
			return prefabTargetBuilding.BuildingLimit;
		}
	}
	public override bool BuildingEnabled {
		get {
			return prefabTargetBuilding.BuildingEnabled;
		}
	}
	public override bool RadiusShownNeeded {
		get {
			return prefabTargetBuilding.RadiusShownNeeded;
		}
	}
	public override float RadiusShownMinAngle {
		get {
			return prefabTargetBuilding.RadiusShownMinAngle;
		}
	}
	public override float RadiusShownMaxAngle {
		get {
			return prefabTargetBuilding.RadiusShownMaxAngle;
		}
	}
	public override float RadiusShownDistance {
		get {
			return prefabTargetBuilding.RadiusShownDistance;
		}
	}
	/// <summary>
	/// Sets the floor index and faction on the new instance. The prefab needs a ZS_Faction
	/// component, or the GetComponent call yields null and the assignment throws.
	/// </summary>
	public override ZS_PlaceableObject Instantiate (ZS_EFaction owningFaction, ZS_Vector3 worldPosition, ZS_Vector3 eularAngles, int floorIndex) {
		ZS_BuildingBase building = Instantiate (prefabTargetBuilding, worldPosition, Quaternion.Euler (eularAngles.x, eularAngles.y, eularAngles.z));
		building.FloorIndex = floorIndex;
        building.GetComponent<ZS_Faction>().Faction = owningFaction;
		return building;
	}

	public override ZS_PlaceableObject InstantiateCorner (ZS_EFaction owningFaction, ZS_Vector3 worldPosition, ZS_Vector3 eularAngles, int floorIndex) {

		// find the building we are replacing, if we are
		var toReplace = new List<ZS_BuildingBase> ();
		// Gets the cells covered by the corner's own footprint at the target position and
		// rotation.
		GetCoordinates (out ManagedStackArray<StackArray_11<ZS_BuildingCoordinate>, ZS_BuildingCoordinate> coordinates, worldPosition, eularAngles);
		for (int i = 0, iMax = coordinates.Length; i < iMax; i++) {
			var coordinate = coordinates[i];
			if (ZS_BuildingManager.DoesBuildingExist (coordinate)) {
				ZS_BuildingBase building = ZS_BuildingManager.GetBuildingAtCoordinates (coordinate);
				// A building covering several of these cells is found once per cell, so this check
				// makes sure it is listed, unplaced and destroyed only once.
				if (!toReplace.Contains (building)) {
					toReplace.Add (building);
				}
			}
		}

		// destroy the old ones
		foreach (var replace in toReplace) {
			// Unity delays Destroy until the end of the frame, so UnPlace is the step that acts on
			// the building right away, before the corner is created.
			replace.UnPlace ();
			UnityEngine.GameObject.Destroy (replace.gameObject);
		}

		// CanTurnIntoCorner returns false when CornerPrefab is null, so callers that check it
		// first reach this line with a corner prefab set.
		var building2 = Instantiate (prefabTargetBuilding.CornerPrefab as ZS_BuildingBase, worldPosition, Quaternion.Euler (eularAngles.x, eularAngles.y, eularAngles.z));
		building2.FloorIndex = floorIndex;
        building2.GetComponent<ZS_Faction>().Faction = owningFaction;

		return building2;
	}
	public override ZS_PlaceableObject InstantiateSpecial (ZS_EFaction owningFaction, ZS_Vector3 eularAngles, ZS_Vector3 worldPositionFrom, ZS_Vector3 worldPositionTo, int count, int floorIndex) {
		// The span sits at the midpoint of its ends. From (0,0,0) to (4,0,0), it is placed at
		// (2,0,0), and InitialiseSpecial receives both ends and the count.
		var worldPosition = (worldPositionFrom + worldPositionTo) * 0.5f;
		var building = Instantiate(prefabTargetBuilding, worldPosition, Quaternion.Euler (eularAngles.x, eularAngles.y, eularAngles.z));
		building.FloorIndex = floorIndex;
        building.GetComponent<ZS_Faction>().Faction = owningFaction;
		building.InitialiseSpecial (worldPositionFrom, worldPositionTo, count);
		return building;
	}
	public override bool IsPlacementValid (ZS_Vector3 position, ZS_Vector3 eularAngles) {
		// One cell that fails the manager's check rejects the whole footprint.
		GetCoordinates (out ManagedStackArray<StackArray_11<ZS_BuildingCoordinate>, ZS_BuildingCoordinate> coordinates, position, eularAngles);
		for (int i = 0, iMax = coordinates.Length; i < iMax; i++) {
			if (!ZS_BuildingManager.CheckIfCoordinatesOkay (coordinates[i])) {
				return false;
			}
		}
		return true;
	}
	public override bool IsPlacementAllowed (PlayerIdentity playerIdentity) {
		return prefabTargetBuilding.IsBuildingAllowed (playerIdentity);
	}

	protected void OnDrawGizmos () {
		Gizmos.color = Color.red;
		GetCoordinates (out ManagedStackArray<StackArray_11<ZS_BuildingCoordinate>, ZS_BuildingCoordinate> coordinates);
		for (int i = 0; i < coordinates.Length; i++) {
			var coordinate = coordinates[i];
			// Draws each cell on the ground plane, using coordinate.x as world x and coordinate.y
			// as world z.
			var vector3 = new ZS_Vector3(coordinate.x, 0, coordinate.y);
			Gizmos.DrawWireSphere (vector3, 0.1f);
		}
	}

	public void GetCoordinates(out ManagedStackArray<StackArray_11<ZS_BuildingCoordinate>, ZS_BuildingCoordinate> stackArray) {
        GetCoordinates(out stackArray, transform.position, transform.eulerAngles);
    }
	public void GetCoordinates (out ManagedStackArray<StackArray_11<ZS_BuildingCoordinate>, ZS_BuildingCoordinate> stackArray, ZS_Vector3 position, ZS_Vector3 rotation) {
		// Uses PlacementSize, which is the prefab's BuildingSize, so the footprint always matches
		// the building that would be spawned.
		ZS_BuildingBase.GetCoordinates (out stackArray, position, rotation, PlacementSize);
	}
	public override bool CanTurnIntoCorner (ZS_Vector3 position, ZS_Vector3 eularAngles) {
		if (prefabTargetBuilding.CornerPrefab == null) {
			return false;
		}
		// Corners are considered only for 1x1 footprints; any other size returns false below.
		if (PlacementSize == new ZS_Vector2 (1, 1)) {
			bool canTurnIntoCorner = true;
			GetCoordinates (out ManagedStackArray<StackArray_11<ZS_BuildingCoordinate>, ZS_BuildingCoordinate> coordinates, position, eularAngles);
			for (int i = 0, iMax = coordinates.Length; i < iMax; i++) {
				var building = ZS_BuildingManager.GetBuildingAtCoordinates(coordinates[i]);
				// An empty cell has nothing to merge with, so it blocks the corner.
				if (building == null) {
					canTurnIntoCorner = false;
					break;
				}
				// DeltaAngle gives the signed shortest difference, between -180 and 180. An
				// existing building at 90 and a new one at 0 give -90, which is allowed. Angles of
				// 0 and 180 give 180, which the check below rejects as parallel.
				int delta = Mathf.RoundToInt(Mathf.DeltaAngle(building.transform.eulerAngles.y, eularAngles.y));


				// Only buildings that share the same corner prefab can be merged into that corner.
				if (building.CornerPrefab != prefabTargetBuilding.CornerPrefab) {
					canTurnIntoCorner = false;
					break;
				}
				if (delta == 0 || delta == 180 || delta == -180) {
					canTurnIntoCorner = false;
					break;
				}
			}
			return canTurnIntoCorner;
		}

		return false;
	}

	public override void SetSpecialPositions (ZS_Vector3 from, ZS_Vector3 to) {

		base.SetSpecialPositions (from, to);

		// Centres this object between the two ends before the side parts are positioned.
		transform.position = (to + from) * 0.5f;

		// Each end is pushed half a snap step outward along local x. When both ends lie on the
		// local x axis, 4 units apart with SnapTo 1, the preview becomes 5 units long.
		var halfsnap = ZS_BuildingManager.SnapTo * 0.5f;

		leftSide.position = from;
		rightSide.position = to;

		var v = leftSide.localPosition;
		v.x -= halfsnap;
		leftSide.localPosition = v;

		v = rightSide.localPosition;
		v.x += halfsnap;
		rightSide.localPosition = v;

		// Reads the extended world positions back, so the middle's length includes both half-snap
		// extensions.
		from = leftSide.position;
		to = rightSide.position;

		var difference = to - from;
		var magnitude = difference.magnitude;

		var scale = middle.localScale;
		// The middle part's x scale is set to the world distance between the extended ends.
		scale.x = magnitude;
		middle.localScale = scale;
	}
	public override void ResetSpecialPositions (float displacement) {
		base.ResetSpecialPositions (displacement);

		// A displacement of 3 puts the sides at -1.5 and +1.5 and sets the middle's x scale to 3.
		// No half-snap extension is added here.
		leftSide.localPosition = new Vector3 (-displacement * 0.5f, 0, 0);
		rightSide.localPosition = new Vector3 (displacement * 0.5f, 0, 0);

		var scale = middle.localScale;
		scale.x = displacement;
		middle.localScale = scale;
	}
}
