/*
 * Builds the build-mode list. Awake gathers every placeable the local player may place and sorts
 * them by tier, then by minimum cost. Start clones the hidden template element once per placeable,
 * beside the template. While enabled it listens for the current player's cash changes and for
 * buildings being registered or unregistered, and marks the list dirty. The next Update refreshes
 * each element's interactivity once, so several events in one frame cost a single refresh.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class ZS_BuildModeItemListUI : ZS_MonoBehaviour, ZS_IOnCashChanged, ZS_IOnBuildingRegistered, ZS_IOnBuildingUnregistered
{
	[SerializeField]
	private ZS_BuildModeItemListElementUI prefab;
	private List<ZS_BuildModeItemListElementUI> elements = new List<ZS_BuildModeItemListElementUI>();

	private ZS_Placement[] placeableList;

	private bool isDirty;

	protected void Awake()
	{
		// The template stays hidden; only its clones are shown.
		prefab.gameObject.SetActive(false);

		PlayerIdentity localIdentity = PlatformIntegration.Instance.GetPlayerID();
		List<ZS_Placement> found = new List<ZS_Placement>(ZS_GlobalList.GetAllPlaceables());
		for(int i = 0; i < found.Count; i++)
		{
			if(found[i].IsPlacementAllowed(localIdentity) == false)
			{
				found.RemoveAt(i);
				// Steps back after RemoveAt so the item shifted into index i is checked too.
				i--;
			}
		}
		found.Sort((x, y) =>
		{
			if(x.PlacementTier == y.PlacementTier)
			{
				// Within a tier the cheaper item comes first; the difference is rounded, so costs
				// under half a unit apart count as a tie.
				return Mathf.RoundToInt(x.CostToBuildMinimum(localIdentity) - y.CostToBuildMinimum(localIdentity));
			}
			else
			{
				// Lower tier values sort first.
				return (int)x.PlacementTier - (int)y.PlacementTier;
			}
		});
		placeableList = found.ToArray();
	}

	protected void Start()
	{
		for(int i = 0; i < placeableList.Length; i++)
		{
			ZS_BuildModeItemListElementUI element = Instantiate(prefab);
			element.transform.SetParent(prefab.transform.parent);
			element.gameObject.SetActive(true);
			element.transform.localScale = Vector3.one;
			element.name = prefab.gameObject.name + "_" + placeableList[i].PlacementName;

			element.AssignPlaceable(placeableList[i]);

			elements.Add(element);
		}
	}

	protected void OnEnable()
	{
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnCashChanged>.Register(this);
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildingRegistered>.Register(this);
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildingUnregistered>.Register(this);

		// Dirty on enable so changes made while disabled show on the next Update.
		isDirty = true;
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnCashChanged>.Unregister(this);
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildingRegistered>.Unregister(this);
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildingUnregistered>.Unregister(this);
	}

	protected void Update()
	{
		if (isDirty)
		{
			isDirty = false;

			foreach (ZS_BuildModeItemListElementUI element in elements)
			{
				element.UpdateInteractivity();
			}
		}
	}

	void ZS_IOnCashChanged.OnCashChanged(ZS_GameManagerClient.ConnectedPlayer player, ZS_ResourceCash from, ZS_ResourceCash to)
	{
		// Only the local player's cash matters; compared by reference.
		if ((object) player == SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer)
		{
			isDirty = true;
		}
	}

	void ZS_IOnBuildingRegistered.OnBuildingRegistered(ZS_BuildingBase building, int floor)
	{
		isDirty = true;
	}

	void ZS_IOnBuildingUnregistered.OnBuildingUnregistered(ZS_BuildingBase building, int floor)
	{
		isDirty = true;
	}
}
