/*
 * Shows the full preview sprite of the weapon named by show-equipped-item events and exposes it
 * through Weapon. An item that isn't a ZS_WeaponBase arrives as null and hides the image.
 * Deactivation clears the sprite and the weapon but leaves the image's enabled state as it was.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_ShopSystemCurrentInventoryGunEquippedUI : ZS_UIElement
{
	[UnityEngine.SerializeField]
	Image					previewElement;


	
	ZS_WeaponBase assignedWeapon;

	public ZS_WeaponBase Weapon { get { return assignedWeapon; } }


	protected override void OnInitialse ()
	{
		base.OnInitialse ();

		ListenForEvent<ZS_UIEvent_ShowEquippedItem>(OnEvent_ShowEquippedItem);

	}

	void OnEvent_ShowEquippedItem(ZS_UIEvent_ShowEquippedItem weaponSelectedEvent)
	{
		AssignPlayerWeapon(weaponSelectedEvent.item as ZS_WeaponBase);
	}



	protected override void OnDeactivate()
	{
		base.OnDeactivate();

		// Ensure we clear up the preview sprite
		previewElement.sprite = null;

		assignedWeapon = null;
	}

	void AssignPlayerWeapon(ZS_WeaponBase weapon)
	{
		assignedWeapon = weapon;

		if (assignedWeapon != null)
		{
			previewElement.enabled = true;

			previewElement.sprite = assignedWeapon.ItemPreviewFull();
		}
		else
		{
			previewElement.enabled = false;
			previewElement.sprite = null;
		}
	}

	

}
