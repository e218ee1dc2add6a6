/*
 * Offers a single prefab for placement. Its name, descriptions, cost and preview sprite come from
 * the inspector, and everything else is fixed: 1x1 size, height 1, tier 3, rotatable, no drag
 * building, no building limit, and restricted near players. It reports every position as valid,
 * never turns into a corner, and allows every player. Instantiate sets only the faction on the
 * spawned object.
 */
using UnityEngine;

public class ZS_PlacementOther : ZS_Placement {

	[SerializeField]
	private ZS_PlaceableObject prefab = default;
	[SerializeField]
	private string placementName = "default name";
	[SerializeField]
	private string placementDescription = "default description";
	[SerializeField]
	private string placementTooltipDescription = "default tooltip description";
	[SerializeField]
	private ZS_ResourceCash cost = default;
	[SerializeField]
	private Sprite previewSprite = default;

	protected override void Awake () {
		base.Awake ();
	}
	public override Sprite GetPreviewSprite {
		get {
			return previewSprite;
		}
	}
	public override float PlacementHeight {
		get {
			return 1f;
		}
	}
	public override Vector2 PlacementSize {
		get {
			return new Vector2 (1f, 1f);
		}
	}
	public override ZS_PlaceableObject.EPlaceableTier PlacementTier {
		get {
			return ZS_PlaceableObject.EPlaceableTier.Tier3;
		}
	}
	public override string PlacementName {
		get {
			return placementName;
		}
	}
	public override string PlacementDescription {
		get {
			return placementDescription;
		}
	}
	public override string PlacementTooltipDescription {
		get {
			return placementTooltipDescription;
		}
	}

	public override bool CanDragToBuild {
		get {
			return false;
		}
	}

	protected override ZS_ResourceCash CostToBuildInternal {
		get {
			return cost;
		}
	}

	public override bool CanRoate {
		get {
			return true;
		}
	}
	public override bool CanRotateTowardsDragDirection {
		get {
			return false;
		}
	}
	public override ZS_PlaceableObject PlaceableObjectPrefab {
		get {
			return prefab;
		}
	}
	public override bool RestrictNearPlayer {
		get {
			return true;
		}
	}
	public override ZS_BuildingLimit BuildingLimit {
		get {
			// Returns null rather than a limit object, so code reading BuildingLimit from this
			// placement receives no limit.
			return null;
		}
	}
	public override bool BuildingEnabled {
		get {
			return true;
		}
	}
	public override ZS_PlaceableObject Instantiate (ZS_EFaction owningFaction, ZS_Vector3 worldPosition, ZS_Vector3 eularAngles, int floorIndex) {
		var building = Instantiate (prefab, worldPosition, Quaternion.Euler (eularAngles.x, eularAngles.y, eularAngles.z));

		// The prefab needs a ZS_Faction component, or this assignment throws.
		building.GetComponent<ZS_Faction>().Faction = owningFaction;

		return building;
	}
	public override bool IsPlacementValid (ZS_Vector3 position, ZS_Vector3 eularAngles) {
		// No grid cells are checked, so overlap with existing buildings is never detected here.
		return true;
	}
	public override bool CanTurnIntoCorner (ZS_Vector3 position, ZS_Vector3 eularAngles) {
		return false;
	}
	public override bool IsPlacementAllowed (PlayerIdentity playerIdentity) {
		return true;
	}

}
