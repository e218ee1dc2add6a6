using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Weapon and grenade bar. It brightens on any inventory activity and dims after hideIn seconds.
/// </summary>
public class ZS_InventoryUI : ZS_UIElementBase, ZS_IOnItemEquippedChanged, ZS_IOnWeaponChanged, ZS_IOnUsableItemChanged, ZS_IOnItemEquipTryChanging
{
	// Token: 0x06000A91 RID: 2705 RVA: 0x00038E14 File Offset: 0x00037014
	protected void Awake()
	{
		// The prefab is only a template for the slots; it is hidden so it never shows as an extra
		// slot.
		this.prefab.gameObject.SetActive(false);
	}

	// Token: 0x06000A92 RID: 2706 RVA: 0x00038E28 File Offset: 0x00037028
	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnItemEquippedChanged>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnWeaponChanged>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnUsableItemChanged>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnItemEquipTryChanging>(this);
		// Slots are filled and the bar is shown each time it is enabled, to match the player's
		// current loadout.
		this.AssignInitItems();
		this.ActivateUI();
	}

	// Token: 0x06000A93 RID: 2707 RVA: 0x00038E48 File Offset: 0x00037048
	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnItemEquippedChanged>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnWeaponChanged>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnUsableItemChanged>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnItemEquipTryChanging>(this);
	}

	// Token: 0x06000A94 RID: 2708 RVA: 0x00038E64 File Offset: 0x00037064
	protected void Update()
	{
		if (this.isActive)
		{
			// With hideIn 1, a bar activated at t=10 dims once time passes 11.
			if (Time.time > this.activatedAt + this.hideIn)
			{
				this.DeactivateUI();
			}
		}
	}

	// Token: 0x06000A95 RID: 2709 RVA: 0x00038E90 File Offset: 0x00037090
	private void ActivateUI()
	{
		this.activatedAt = Time.time;
		this.transitions.SetTargetAlpha(this.activeAlpha);
		this.isActive = true;
	}

	// Token: 0x06000A96 RID: 2710 RVA: 0x00038EB4 File Offset: 0x000370B4
	private void DeactivateUI()
	{
		this.transitions.SetTargetAlpha(this.inactiveAlpha);
		this.isActive = false;
	}

	// Token: 0x06000A97 RID: 2711 RVA: 0x00038ED0 File Offset: 0x000370D0
	private void AssignInitItems()
	{
		ZS_ItemSelector itemSelection = base.ActivePlayer.ItemSelection;
		// Slots are built only once; later enables reuse them.
		if (this.elements == null)
		{
			// Fixed at three weapon slots; slot numbering starts at 1.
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
		// Weapons beyond three are not shown, and fewer weapons leave the extra slots unchanged.
		int num = Mathf.Min(weaponList.Length, this.elements.Length);
		for (int j = 0; j < num; j++)
		{
			ZS_Holdableitem assignedItem = weaponList[j];
			this.elements[j].gameObject.SetActive(true);
			this.elements[j].AssignItem(assignedItem);
			this.elements[j].SetFocus((int)itemSelection.GetCurrentWeaponSlot() == j);
		}
		// The grenade slot is always focused.
		this.grenadeSlot.AssignItem(itemSelection.GetUsableItem());
		this.grenadeSlot.SetFocus(true);
	}

	// Token: 0x06000A98 RID: 2712 RVA: 0x00039028 File Offset: 0x00037228
	public void OnItemEquippedChanged(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemIndexFrom, ZS_Holdableitem itemFrom, ZS_ItemSelector.WeaponSlot itemIndexTo, ZS_Holdableitem itemTo)
	{
		// Events for other players' selectors are ignored.
		if (base.ActivePlayer.ItemSelection != owner)
		{
			return;
		}
		// Slot values are used directly as indices into the three-element array.
		this.elements[(int)itemIndexFrom].SetFocus(false);
		this.elements[(int)itemIndexTo].SetFocus(true);
		this.ActivateUI();
	}

	// Token: 0x06000A99 RID: 2713 RVA: 0x0003907B File Offset: 0x0003727B
	void ZS_IOnWeaponChanged.OnWeaponChanged(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemSlot, ZS_WeaponBase newWeapon)
	{
		if (base.ActivePlayer.ItemSelection != owner)
		{
			return;
		}
		this.elements[(int)itemSlot].AssignItem(newWeapon);
		this.ActivateUI();
	}

	// Token: 0x06000A9A RID: 2714 RVA: 0x000390AF File Offset: 0x000372AF
	public void OnUsableItemChanged(ZS_ItemSelector owner, ZS_UsableItem newItem)
	{
		if (base.ActivePlayer.ItemSelection != owner)
		{
			return;
		}
		// A grenade change updates the icon without waking the bar.
		this.grenadeSlot.AssignItem(newItem);
	}

	// Token: 0x06000A9B RID: 2715 RVA: 0x000390D0 File Offset: 0x000372D0
	void ZS_IOnItemEquipTryChanging.OnItemEquipTryChanging(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemIndexFrom, ZS_Holdableitem itemFrom, ZS_ItemSelector.WeaponSlot itemIndexTo, ZS_Holdableitem itemTo)
	{
		if (base.ActivePlayer.ItemSelection != owner)
		{
			return;
		}
		this.ActivateUI();
	}

	// Token: 0x04000B3E RID: 2878
	[SerializeField]
	private ZS_InventoryElementUI prefab;

	// Token: 0x04000B3F RID: 2879
	[SerializeField]
	private ZS_InventoryElementUI grenadeSlot;

	// Token: 0x04000B40 RID: 2880
	private ZS_InventoryElementUI[] elements;

	// Token: 0x04000B41 RID: 2881
	[SerializeField]
	private float inactiveAlpha = 0.2f;

	// Token: 0x04000B42 RID: 2882
	[SerializeField]
	private float activeAlpha = 1f;

	// Token: 0x04000B43 RID: 2883
	[SerializeField]
	private float hideIn = 1f;

	// Token: 0x04000B44 RID: 2884
	[SerializeField]
	private CanvasGroupTransition transitions;

	// Token: 0x04000B45 RID: 2885
	private bool isActive;

	// Token: 0x04000B46 RID: 2886
	private float activatedAt;
}
