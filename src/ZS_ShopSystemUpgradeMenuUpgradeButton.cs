/*
 * Drives the weapon upgrade button. An assign-weapon event stores the weapon and shows its max
 * level. Assign events, weapon-level changes and cash changes all refresh whether the button is
 * interactable and which cost it shows. The cash callback is registered only while the element is
 * active, and pressing the button just raises an event for other listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZS_ShopUpgradeMenuUpgradeButton : ZS_UIElement, ZS_IOnCashChanged
{
	[UnityEngine.SerializeField]
	ZS_TextObjectUI upgradeCost;

	[UnityEngine.SerializeField]
	ZS_TextObjectUI maxUpgrades;

	[UnityEngine.SerializeField]
	Button upgradeButton;



	ZS_WeaponBase weapon;



	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected override void OnInitialse()
	{
		base.OnInitialse();

		upgradeCost.Start(this, 0);
		maxUpgrades.Start(this, 0);


		upgradeButton.onClick.AddListener(OnUpgradeButtonPressed);

		ListenForEvent<ZS_UIEvent_AssignUpgradeWeapon>(OnAssignUpgradeWeapon);
		ListenForEvent<ZS_UIEvent_WeaponLevelChanged>(OnWeaponLevelChanged);
	}

	protected override void OnActivate()
	{
		base.OnActivate();

		GlobalCallbackSystem.RegisterCallback<ZS_IOnCashChanged>(this);
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();

		GlobalCallbackSystem.UnregisterCallback<ZS_IOnCashChanged>(this);
	}



	void OnUpgradeButtonPressed()
	{
		CallEvent(new ZS_UIEvent_OnUpgradeButtonPressed());
	}

	void OnAssignUpgradeWeapon(ZS_UIEvent_AssignUpgradeWeapon assignUpgradeWeapon)
	{
		// Kept for the later refreshes triggered by level or cash changes.
		weapon = assignUpgradeWeapon.weapon;

		// Display the max level
		maxUpgrades.UpdateText(assignUpgradeWeapon.weapon.MaxLevels);

		// Update our button status
		UpdateButtonStatus();
	}

	void OnWeaponLevelChanged(ZS_UIEvent_WeaponLevelChanged weaponLevelChanged)
	{
		// Update our button status
		UpdateButtonStatus();
	}

	void ZS_IOnCashChanged.OnCashChanged(ZS_GameManagerClient.ConnectedPlayer player, ZS_ResourceCash from, ZS_ResourceCash to)
	{
		// Update our button status
		UpdateButtonStatus();
	}

	void UpdateButtonStatus()
	{
		// Get our current level
		int currentLevel = weapon.CurrentLevel;

		// make sure we're not at the max level
		bool canUpgrade = currentLevel < weapon.MaxLevels - 1;

		upgradeButton.interactable =
			canUpgrade &&

			// make sure we can afford it
			ZS_ShopSystem.CanBuy(weapon.UpgradeCost(currentLevel));

		if (canUpgrade)
		{
			upgradeCost.UpdateText(weapon.UpgradeCost());
		}
		else
		{
			// A dash replaces the cost once no further level remains.
			upgradeCost.UpdateText("-");
		}
	}
}









public class ZS_UIEvent_OnUpgradeButtonPressed : ZS_UIEvent { }
