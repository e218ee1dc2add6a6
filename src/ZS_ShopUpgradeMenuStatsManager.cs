/*
 * Fills a list of stat rows, one per configured stat container, with the shown weapon's values:
 * the left side shows its current level and the right side the next. The rows are redrawn on each
 * ZS_UIEvent_AssignUpgradeWeapon and ZS_UIEvent_WeaponLevelChanged. Hover and selection handlers
 * can also put a weapon on one side at its current level.
 */
using UnityEngine;

public class ZS_ShopUpgradeMenuStatsManager : ZS_UIElement
{
	[SerializeField] ZS_StatsContainer[] statContainers;
	[SerializeField] ZS_ShopSystemStatsUI prefabParent;

	ZS_ShopSystemStatsUI[] statsElements;
	ZS_WeaponBase selectedWeapon;


	#region Base Overrides
	protected override void OnInitialse()
	{
		base.OnInitialse();

		// Each clone copies the template while it is still active, and the template is hidden only
		// after the loop, so the clones stay visible.
		statsElements = new ZS_ShopSystemStatsUI[statContainers.Length];
		for (int a = 0; a < statContainers.Length; a++)
		{
			var instance = Instantiate(prefabParent, prefabParent.transform.parent);
			instance.gameObject.name = prefabParent.gameObject.name;
			instance.AssignStat(statContainers[a]);

			statsElements[a] = instance;
		}

		UpdateChildElementList();
		prefabParent.gameObject.SetActive(false);

		ListenForEvent<ZS_UIEvent_AssignUpgradeWeapon>(OnAssignUpgradeWeapon);
		ListenForEvent<ZS_UIEvent_WeaponLevelChanged>(OnWeaponLevelChanged);
	}
	#endregion Base Overrides

	private void OnAssignUpgradeWeapon(ZS_UIEvent_AssignUpgradeWeapon assignUpgradeWeapon)
	{
		Set(assignUpgradeWeapon.weapon);
	}

	private void OnWeaponLevelChanged(ZS_UIEvent_WeaponLevelChanged weaponLevelChanged)
	{
		Set(weaponLevelChanged.weapon);
	}

	private void Set(ZS_WeaponBase weapon)
	{
		int tierIndex = weapon.CurrentLevel;

		foreach (var r in statsElements)
		{
			r.UpdateStat(weapon, ZS_ShopSystemStatsUI.EStatSide.Left, tierIndex);
		}

		// With MaxLevels 5, level 3 is below 4, so the right side shows level 4. At level 4 both
		// sides show level 4.
		if (tierIndex < (weapon.MaxLevels - 1))
		{
			foreach (var r in statsElements)
			{
				r.UpdateStat(weapon, ZS_ShopSystemStatsUI.EStatSide.Right, tierIndex + 1);
			}
		}
		else
		{
			foreach (var r in statsElements)
			{
				r.UpdateStat(weapon, ZS_ShopSystemStatsUI.EStatSide.Right, tierIndex);
			}
		}
	}

	private void ProcessEventShopItemSelected(ZS_UIEvent_ShopItemSelected uiEvent)
	{
		// Remembers the selection so that ending a hover can restore it.
		UpdateStat(selectedWeapon = uiEvent.item as ZS_WeaponBase, true);
	}

	private void ProcessEventInventoryItemSelected(ZS_UIEvent_ShowEquippedItem uiEvent)
	{
		UpdateStat(uiEvent.item as ZS_WeaponBase, false);
	}

	private void ProcessEventShopItemHovered(ZS_UIEvent_ShopItemHovered uiEvent)
	{
		if (uiEvent.hovered)
		{
			UpdateStat(uiEvent.item as ZS_WeaponBase, true);
		}
		else
		{
			UpdateStat(selectedWeapon, true);
		}
	}

	/// <summary>
	/// A selected weapon goes on the right side and any other on the left, each at that weapon's
	/// current level.
	/// </summary>
	private void UpdateStat(ZS_WeaponBase weapon, bool selected)
	{
		foreach (var r in statsElements)
		{
			r.UpdateStat(weapon, selected ? ZS_ShopSystemStatsUI.EStatSide.Right : ZS_ShopSystemStatsUI.EStatSide.Left, weapon.CurrentLevel);
		}
	}
}
