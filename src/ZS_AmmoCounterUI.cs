/*
 * Shows the ammunition of the active player's current weapon, either as current and stored counts
 * or as a percentage of the magazine size. OnEnable registers for equip, unequip, shot, reload,
 * replenish and usable-item events, and OnDisable removes them. Each handler filters for the
 * active player or the weapon on show, then calls UpdateLabel. UpdateLabel sets currentWeapon
 * through Enable and copies the magazine values into target fields, setting dirty when one
 * changes. LateUpdate writes those targets into the display elements. A separate grenade counter
 * is shown only while the active player has a usable item.
 */
using System;
using UnityEngine;

public class ZS_AmmoCounterUI : ZS_UIElementBase, ZS_IOnWeaponEquipped, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface, ZS_IOnUsableItemChanged, ZS_IOnWeaponUnequipped, ZS_IOnShotGun, ZS_IOnGunReloadStarted, ZS_IOnGunReloadEnded, ZS_IOnGunReloaded, ZS_IOnMagazineReplenished
{
    [SerializeField]
    private RectTransform minMaxTransform;

    [SerializeField]
    private ZS_DisplayNumbers currentAmmoElement;

    [SerializeField]
    private ZS_DisplayNumbers maxAmmoElement;

    [SerializeField]
    private RectTransform percentTransform;

    [SerializeField]
    private ZS_DisplayNumbers percentageElement;

	[SerializeField]
	private ZS_DisplayNumbers grenadeCountElement;

    private ZS_WeaponBase currentWeapon;
    /// <summary>
    /// Layout that LateUpdate draws, copied from the magazine of the last non-null weapon. It keeps
    /// its value when the weapon is cleared.
    /// </summary>
    private ZS_WeaponMagazine.EDisplayType displayType;

    /// <summary>
    /// Starts true so the first LateUpdate writes the display.
    /// </summary>
    private bool dirty = true;

    /// <summary>
    /// Target values for the display. A value of -1 marks the fields that the other layout does not
    /// use, so switching layouts always counts as a change.
    /// </summary>
    private int targetCurrentAmmo;
    private int targetMaxAmmo;
    private float targetPercentageAmmo;
	
    protected void Awake()
    {
		// The grenade counter stays hidden until OnUsableItemChanged reports a non-null item.
		grenadeCountElement.gameObject.SetActive(false);
        // Clears currentWeapon. OnEnable then fills it from the player's weapon.
        UpdateLabel(null);
    }

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnWeaponEquipped>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnWeaponUnequipped>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnShotGun>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnGunReloadStarted>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnGunReloadEnded>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnUsableItemChanged>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnGunReloaded>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnMagazineReplenished>(this);

        // Catches up with the weapon held now, since events raised while this was disabled were
        // not received.
        UpdateLabel(ActivePlayer.ItemSelection.GetCurrentWeapon());
	}

    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnWeaponEquipped>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnWeaponUnequipped>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnShotGun>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnGunReloadStarted>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnGunReloadEnded>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnUsableItemChanged>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnGunReloaded>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnMagazineReplenished>(this);
	}

    protected void LateUpdate()
    {
        if (dirty)
        {
            // The counts and the percentage are pushed to the elements only in this method; the
            // handlers only change the target fields.
            switch (this.displayType)
            {
                case ZS_WeaponMagazine.EDisplayType.MinMax:
                    minMaxTransform.gameObject.SetActive(true);
                    percentTransform.gameObject.SetActive(false);
                    {
                        currentAmmoElement.SetNumbers(this.targetCurrentAmmo);
                        // int.MaxValue is the marker UpdateLabel sets for an infinite magazine.
                        if (this.targetMaxAmmo == int.MaxValue)
                        {
                            maxAmmoElement.SetInfinity();
                        }
                        else
                        {
                            maxAmmoElement.SetNumbers(this.targetMaxAmmo);
                        }
                    }
                    break;
                case ZS_WeaponMagazine.EDisplayType.Percentage:
                    minMaxTransform.gameObject.SetActive(false);
                    percentTransform.gameObject.SetActive(true);
                    {
                        percentageElement.SetNumbers(this.targetPercentageAmmo);
                    }
                    break;
                default:
                    // An unknown layout throws, naming the current weapon's display type.
                    throw new System.NotImplementedException(currentWeapon.Magazine.DisplayType.ToString());
            }
        }
    }

    private void Enable(ZS_WeaponBase newWeapon)
    {
        if (newWeapon == null)
        {
            Disable();
            return;
        }

        currentWeapon = newWeapon;
    }

    private void Disable()
    {
        this.currentWeapon = null;
    }

    private void UpdateLabel(ZS_WeaponBase newWeapon)
    {
        // A null weapon clears currentWeapon, and nothing below runs in that case.
        Enable(newWeapon);

        if (this.currentWeapon != null)
        {
            ZS_WeaponMagazine.EDisplayType displayType;
            // Stores the layout both in the field that LateUpdate reads and in a local used by the
            // switch.
            displayType = this.displayType = this.currentWeapon.Magazine.DisplayType;
            switch (displayType)
            {
                case ZS_WeaponMagazine.EDisplayType.MinMax:
                    {
                        ZS_WeaponMagazine magazine = currentWeapon.Magazine;
                        int compareCurrentAmmo = magazine.CurrentAmmo;
                        // The field is written and dirty is set only when the count differs from
                        // the current target.
                        if (compareCurrentAmmo != this.targetCurrentAmmo)
                        {
                            this.targetCurrentAmmo = compareCurrentAmmo;
                            // Marks the percentage as stale, so a later switch to the percentage
                            // layout counts as a change even at 0%.
                            this.targetPercentageAmmo = -1;
                            this.dirty = true;
                        }
                        if (currentWeapon.Magazine.IsInfinite)
                        {
                            if (this.targetMaxAmmo != int.MaxValue)
                            {
                                this.targetMaxAmmo = int.MaxValue;
                                this.dirty = true;
                            }
                        }
                        else
                        {
                            // When the magazine is finite, the second number shows StoredAmmo, not
                            // the magazine size.
                            int compareStoredAmmo = magazine.StoredAmmo;
                            if (this.targetMaxAmmo != compareStoredAmmo)
                            {
                                this.targetMaxAmmo = compareStoredAmmo;
                                this.dirty = true;
                            }
                        }
                    }
                break;
                case ZS_WeaponMagazine.EDisplayType.Percentage:
                    {
                        ZS_WeaponMagazine magazine = currentWeapon.Magazine;
                        float currentAmmo = magazine.CurrentAmmo;
                        float magazineSize = magazine.MagazineSize;
                        // Marks the counts as stale, so returning to the counts layout with any
                        // count of 0 or more sets dirty.
                        this.targetCurrentAmmo = -1;
                        this.targetMaxAmmo = -1;
                        // Both values are floats, so 7 of 30 gives 23.33 rather than 0 from
                        // integer division, and 15 of 30 gives 50.
                        float percentageAmmo = (currentAmmo / magazineSize) * 100;
                        if (percentageAmmo != this.targetPercentageAmmo)
                        {
                            this.targetPercentageAmmo = percentageAmmo;
                            this.dirty = true;
                        }
                    }
                    break;
                default:
                    displayType = currentWeapon.Magazine.DisplayType;
                    throw new NotImplementedException(displayType.ToString());
            }
        }
    }

    void ZS_IOnWeaponEquipped.OnWeaponEquipped(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot weaponSlot, ZS_WeaponBase weapon)
    {
        // Compares against the active player's item selector; the unequip handlers compare game
        // objects instead.
        if (owner == ActivePlayer.ItemSelection)
        {
			// Equipping the weapon that is already shown does nothing.
			if ((this.currentWeapon != weapon))
			{
				this.UpdateLabel(weapon);
			}
        }
    }

    void ZS_IOnWeaponUnequipped.OnWeaponUnequipped(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot weaponSlot, ZS_WeaponBase weapon)
    {
        if (owner.gameObject != ActivePlayer.gameObject)
        {
            return;
        }

        // The display is cleared only when the unequipped weapon is the one shown.
        if (this.currentWeapon == weapon)
        {
            UpdateLabel(null);
        }
	}
    public void OnItemEquipped(ZS_ItemSelector owner, int itemIndex, ZS_Holdableitem item)
    {
        if (owner.gameObject != ActivePlayer.gameObject)
        {
            return;
        }

        // A held item that is not a ZS_WeaponBase casts to null, which clears the display.
        this.UpdateLabel((item as ZS_WeaponBase));
    }

    public void OnItemUnequipped(ZS_ItemSelector owner, int itemIndex, ZS_Holdableitem item)
    {
        if (owner.gameObject != ActivePlayer.gameObject)
        {
            return;
        }

        if (item == this.currentWeapon)
        {
            UpdateLabel(null);
        }
    }

    public void OnShotGun(ZS_WeaponBase newWeapon)
    {
        // Shot and reload events for any other weapon are ignored; this and the next three
        // handlers all re-read the shown weapon's magazine.
        if (newWeapon != this.currentWeapon)
        {
            return;
        }

        UpdateLabel(newWeapon);
    }

    public void OnGunReloadStarted(ZS_WeaponBase newWeapon)
    {
        if (newWeapon != this.currentWeapon)
        {
            return;
        }

        UpdateLabel(newWeapon);
    }

    public void OnGunReloadEnded(ZS_WeaponBase newWeapon)
    {
        if (newWeapon != this.currentWeapon)
        {
            return;
        }

        UpdateLabel(newWeapon);
    }

    public void OnGunReloaded(ZS_WeaponBase weapon)
    {
        if (weapon != this.currentWeapon)
        {
            return;
        }

        UpdateLabel(weapon);
    }

    void ZS_IOnUsableItemChanged.OnUsableItemChanged(ZS_ItemSelector owner, ZS_UsableItem item)
    {
        if (owner == ActivePlayer.ItemSelection)
        {
			// Visibility follows whether an item is held. The counter always shows infinity, never
			// a count.
			grenadeCountElement.gameObject.SetActive(item != null);
			grenadeCountElement.SetInfinity();
		}
    }

	void ZS_IOnMagazineReplenished.OnMagazineReplenished(ZS_WeaponBase weapon, bool equipped)
	{
		// Refreshes only when the replenished weapon is the one shown and is reported as equipped.
		if ((this.currentWeapon == weapon) && equipped)
		{
			this.UpdateLabel(weapon);
		}
	}
}
