/*
 * Drives the inventory strip for the active player: a row of slot widgets built from a hidden
 * template, plus a separate grenade slot, kept in step with that player's item selector through
 * global callbacks. On enable it registers for four callback interfaces, fills the slots from the
 * selector's weapon list and current slot, and shows the strip. Each callback first ignores
 * selectors other than the active player's. Every show restarts a timer, and Update fades the
 * strip to inactiveAlpha once hideIn seconds pass without another show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ZS_InventoryUI : ZS_UIElementBase, ZS_IOnItemEquippedChanged, ZS_IOnWeaponChanged, ZS_IOnUsableItemChanged, ZS_IOnItemEquipTryChanging
{
	protected void Awake()
	{
		// The template stays inactive so only its clones are seen; the clones are parented beside
		// it.
		this.prefab.gameObject.SetActive(false);
	}

	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnItemEquippedChanged>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnWeaponChanged>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnUsableItemChanged>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnItemEquipTryChanging>(this);
		// Slots are refreshed from the selector on every enable, because OnDisable unregisters the
		// callbacks and changes made while disabled are not received.
		this.AssignInitItems();
		this.ActivateUI();
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnItemEquippedChanged>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnWeaponChanged>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnUsableItemChanged>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnItemEquipTryChanging>(this);
	}

	protected void Update()
	{
		if (this.isActive)
		{
			// For example, shown at time 10 with hideIn 1, the fade starts on the first frame
			// after time 11.
			if (Time.time > this.activatedAt + this.hideIn)
			{
				this.DeactivateUI();
			}
		}
	}

	private void ActivateUI()
	{
		this.activatedAt = Time.time;
		this.transitions.SetTargetAlpha(this.activeAlpha);
		this.isActive = true;
	}

	private void DeactivateUI()
	{
		this.transitions.SetTargetAlpha(this.inactiveAlpha);
		this.isActive = false;
	}

	private void AssignInitItems()
	{
		ZS_ItemSelector itemSelection = base.ActivePlayer.ItemSelection;
		// The three slot clones are created on the first enable only and reused afterwards; each
		// gets its index appended to its name and a label numbered from 1.
		if (this.elements == null)
		{
			this.elements = new ZS_InventoryElementUI[3];
			for (int i = 0; i < this.elements.Length; i++)
			{
				this.elements[i] = UnityEngine.Object.Instantiate<ZS_InventoryElementUI>(this.prefab, this.prefab.transform.parent);
				this.elements[i].name = this.prefab.name + i;
				this.elements[i].SetIndex(i + 1);
				this.elements[i].gameObject.SetActive(true);
			}
		}
		ZS_WeaponBase[] weaponList = itemSelection.GetWeaponList();
		// A weapon list longer than three is cut to the slot count; with a shorter list the
		// remaining slots keep their previous contents.
		int num = Mathf.Min(weaponList.Length, this.elements.Length);
		for (int j = 0; j < num; j++)
		{
			ZS_Holdableitem assignedItem = weaponList[j];
			this.elements[j].gameObject.SetActive(true);
			this.elements[j].AssignItem(assignedItem);
			// Only the slot matching the selector's current weapon slot is focused; the others
			// fade to the unfocused tint.
			this.elements[j].SetFocus((int)itemSelection.GetCurrentWeaponSlot() == j);
		}
		this.grenadeSlot.AssignItem(itemSelection.GetUsableItem());
		// The grenade slot is kept in the focused tint whether or not an item is assigned.
		this.grenadeSlot.SetFocus(true);
	}

	public void OnItemEquippedChanged(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemIndexFrom, ZS_Holdableitem itemFrom, ZS_ItemSelector.WeaponSlot itemIndexTo, ZS_Holdableitem itemTo)
	{
		if (base.ActivePlayer.ItemSelection != owner)
		{
			return;
		}
		// Slot enum values index the three-element array directly, so they must fall in 0..2.
		this.elements[(int)itemIndexFrom].SetFocus(false);
		this.elements[(int)itemIndexTo].SetFocus(true);
		this.ActivateUI();
	}

	void ZS_IOnWeaponChanged.OnWeaponChanged(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemSlot, ZS_WeaponBase newWeapon)
	{
		if (base.ActivePlayer.ItemSelection != owner)
		{
			return;
		}
		this.elements[(int)itemSlot].AssignItem(newWeapon);
		this.ActivateUI();
	}

	public void OnUsableItemChanged(ZS_ItemSelector owner, ZS_UsableItem newItem)
	{
		if (base.ActivePlayer.ItemSelection != owner)
		{
			return;
		}
		// Changing the usable item updates the grenade slot without re-showing the strip.
		this.grenadeSlot.AssignItem(newItem);
	}

	void ZS_IOnItemEquipTryChanging.OnItemEquipTryChanging(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemIndexFrom, ZS_Holdableitem itemFrom, ZS_ItemSelector.WeaponSlot itemIndexTo, ZS_Holdableitem itemTo)
	{
		if (base.ActivePlayer.ItemSelection != owner)
		{
			return;
		}
		// An attempted change only re-shows the strip and restarts the hide timer; slot contents
		// and focus are left as they are.
		this.ActivateUI();
	}

	[SerializeField]
	private ZS_InventoryElementUI prefab;

	[SerializeField]
	private ZS_InventoryElementUI grenadeSlot;

	private ZS_InventoryElementUI[] elements;

	[SerializeField]
	private float inactiveAlpha = 0.2f;

	[SerializeField]
	private float activeAlpha = 1f;

	[SerializeField]
	private float hideIn = 1f;

	[SerializeField]
	private CanvasGroupTransition transitions;

	private bool isActive;

	private float activatedAt;
}
