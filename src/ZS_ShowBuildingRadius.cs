/*
 * Shows a radius mesh for the placement on the same object while this component is enabled.
 * OnEnable asks the building manager for a radius object under this transform and builds it from
 * the placement's minimum angle, maximum angle and distance. OnDisable kills that object and
 * clears the reference.
 */
using UnityEngine;

public class ZS_ShowBuildingRadius : ZS_MonoBehaviour {

	[SerializeField, HideInInspector]
	private CachedComponent<ZS_Placement> placement;
	private ZS_Placement Placement {
		get {
			return this.placement.GetComponent;
		}
	}

	private ZS_SphereMesh sphereMeshInstance = default;

	public ZS_ShowBuildingRadius () {
		this.placement = new CachedComponent<ZS_Placement> (
			owner: this
		);
	}

	protected void OnEnable () {
		// Nothing is created when no building manager instance exists or when the placement needs
		// no radius.
		if (ZS_BuildingManager.Instance == null) return;

		var placement = this.Placement;
		if (placement.RadiusShownNeeded) {
			this.sphereMeshInstance = ZS_BuildingManager.Instance.GetRadiusObject (this.transform);
			this.sphereMeshInstance.Create (placement.RadiusShownMinAngle, placement.RadiusShownMaxAngle, placement.RadiusShownDistance);
		}
	}
	protected void OnDisable () {
		// The check lets OnDisable skip the kill when OnEnable created nothing.
		if (this.sphereMeshInstance != null) {
			this.sphereMeshInstance.Kill ();
			this.sphereMeshInstance = null;
		}
	}
}
