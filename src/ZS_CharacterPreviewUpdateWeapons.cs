/*
 * Copies the real player's equipped weapon onto a separate dummy inventory so a preview shows the
 * same gun. It syncs once when enabled, then follows the global weapon-equipped callback while
 * enabled.
 */
using UnityEngine;

public class ZS_CharacterPreviewUpdateWeapons : ZS_MonoBehaviour, ZS_IOnWeaponEquipped, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface
{
	protected void Awake()
	{
	}

	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnWeaponEquipped>(this);
		// Syncs right away, so a weapon equipped while this was disabled still shows up in the
		// preview.
		this.SetWeapon(this.playerInventory.GetCurrentWeaponSlot(), this.playerInventory.GetCurrentWeapon());
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnWeaponEquipped>(this);
	}

	public void OnWeaponEquipped(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemIndex, ZS_WeaponBase weapon)
	{
		// The callback is global, so equips in any other inventory are ignored.
		if (this.playerInventory == owner)
		{
			this.SetWeapon(itemIndex, weapon);
		}
	}

	private void SetWeapon(ZS_ItemSelector.WeaponSlot itemIndex, ZS_WeaponBase weapon)
	{
		// Uses the weapon's original prefab, so the dummy gets its own copy instead of sharing the
		// player's instance.
		this.dummyInventory.SetWeaponPrefab(itemIndex, weapon.OrigPrefab);
		this.dummyInventory.EquipWeaponIndex(itemIndex, true);
	}

	[SerializeField]
	private ZS_ItemSelector playerInventory;

	[SerializeField]
	private ZS_ItemSelector dummyInventory;
}
