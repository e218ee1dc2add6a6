/*
 * Spawns one pooled minimap blip for a building in Start, under the shared blip parent, sized from
 * the building's footprint and tinted, and kills it when the building is destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(ZS_BuildingBase))]
public class ZS_CreateMinimapBlipBuilding : ZS_CreateMinimapBlip
{
	[SerializeField]
	protected ZS_MinimapBlip prefab;
	private ZS_MinimapBlip instance;
	[SerializeField]
	private ZS_BuildingBase building;

	protected void Start()
	{
		// spawn mesh
		instance = ZS_GlobalPoolingSystem.SpawnPrefab(prefab, Vector3.zero, Quaternion.identity, ZS_MinimapBlip.CommonParent.transform);
		instance.Initialise(GetComponent<ZS_Health>(), building.FloorIndex, zOffset);
		instance.transform.localScale = CalculateBlipSize().XZY(1f);
		instance.gameObject.SetActive(true);

		instance.SetColour(colour);
	}

	protected void OnDestroy()
	{
		if (instance != null)
		{
			instance.Kill();
			instance = null;
		}
	}

	protected override void OnValidate()
	{
		base.OnValidate();

		var b = GetComponent<ZS_BuildingBase>();
		// Keeps the reference pointed at the required ZS_BuildingBase on this object.
		if (building != b)
		{
			building = b;
		}
	}
	private ZS_Vector2 CalculateBlipSize()
	{
		return building.BuildingSize;
	}
}
