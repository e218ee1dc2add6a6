/*
 * Fills the upgrade menu's type and name labels when ZS_UIEvent_AssignUpgradeWeapon arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_ShopUpgradeMenuTitle : ZS_UIElement
{
	[SerializeField] ZS_TextObjectUI itemType;
	[SerializeField] ZS_TextObjectUI itemName;

	protected override void OnInitialse()
	{
		base.OnInitialse();

		// Start stores each label's authored text as its format, so both labels can show the same
		// ItemName() value in their own way.
		itemType.Start(this);
		itemName.Start(this);
		ListenForEvent<ZS_UIEvent_AssignUpgradeWeapon>(OnEvent_AssignUpgradeWeapon);
	}

	private void OnEvent_AssignUpgradeWeapon(ZS_UIEvent_AssignUpgradeWeapon assignUpgradeWeapon)
	{
		itemType.UpdateText(assignUpgradeWeapon.weapon.ItemName());
		itemName.UpdateText(assignUpgradeWeapon.weapon.ItemName());
	}
}
