/*
 * Shows one item in the shop's buy list and drives its buy button. SetItem fills in the name,
 * type, price and preview, then sets the buy button's text, sprite and interactable state from
 * GetItemStatus. GetItemStatus checks the client's current player cash and whether the item is
 * available to the active player. Clicking the element raises a selected event, and elements other
 * than the sender re-enable their select buttons. Clicking buy raises a buy or upgrade event
 * depending on the status. Item-bought events refresh the button one frame later, and the event
 * classes at the end carry element and item between listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ZS_OnPointerEnter), typeof(ZS_OnPointerExit))]
public class ZS_ShopSystemBuyInventoryElementUI : ZS_UIElement
{
	/// <summary>
	/// Buy-button states chosen by GetItemStatus; UpdateItemAvailable maps each one to its own
	/// text, sprite and interactable flag.
	/// </summary>
	enum EItemStatus
	{
		Upgrade,
		Available,
		Unavailable,
		NoFunds
	}


	[UnityEngine.SerializeField]
	ZS_TextObjectUI		nameElement;

	[UnityEngine.SerializeField]
	ZS_TextObjectUI		priceElement;

	[UnityEngine.SerializeField]
	ZS_TextObjectUI		typeElement;

	[UnityEngine.SerializeField]
	Image				previewElement;

	[UnityEngine.SerializeField]
	LocalisedString priceFree; // we should also localise the "Free" price tag


	/// <summary>
	/// Button on this same object that selects the element; it is looked up in OnInitialse rather
	/// than assigned in the inspector.
	/// </summary>
	Button				selectButtonElement;
	/// <summary>
	/// Item shown by this row, set by SetItem; status checks and raised events dereference it.
	/// </summary>
	ZS_IItem			assignedItem;


	[UnityEngine.Header("Buy button")]
	[UnityEngine.SerializeField]
	Button				buyButtonElement;

	[UnityEngine.SerializeField]
	Sprite buyButtonActiveSprite;

	[UnityEngine.SerializeField]
	Sprite buyButtonInactiveSprite;

	[UnityEngine.SerializeField]
	Sprite buyButtonNoFundsSprite;

	[UnityEngine.SerializeField]
	Sprite buyButtonUpgrade;

	/// <summary>
	/// Label of the buy button, found among its children on initialisation; the available and
	/// not-available texts below it arrive with each SetItem call.
	/// </summary>
	Text				buyButtonTextElement;
	string				textAvailable;
	string				textNotAvailable;

	[UnityEngine.SerializeField]
	LocalisedString		textNoFunds;


	[UnityEngine.SerializeField]
	LocalisedString		textUpgrade;



	ZS_OnPointerEnter	pointerEnter;
	ZS_OnPointerExit	pointerExit;


	protected override void OnInitialse ()
	{
		base.OnInitialse ();

		nameElement.Start(this, 0);
		priceElement.Start(this, 0);
		typeElement.Start(this, 0);


		// Hook up our onclick events
		selectButtonElement = GetComponent<Button>();

		// The RequireComponent attribute on the class guarantees both components exist; their
		// callbacks raise hover events.
		GetComponent(out pointerEnter);
		GetComponent(out pointerExit);


		buyButtonElement.onClick.AddListener(OnBuyButtonClick);
		buyButtonTextElement = buyButtonElement.GetComponentInChildren<Text>();

		selectButtonElement.onClick.AddListener(OnSelectClick);

		// With false, neither call raises an event: SetSelected(false) only makes the select
		// button interactable again.
		SetSelected(false);
		SetHovered(false);

		ListenForEvent<ZS_UIEvent_ShopItemSelected>(OnEvent_ShopItemSelected);
		ListenForEvent<ZS_UIEvent_ShopItemHovered>(OnEvent_ShopItemHovered);
		ListenForEvent<ZS_UIEvent_ItemBought>(OnEvent_ItemBought);

		pointerEnter.Callback.AddListener(OnPointerEnter);
		pointerExit.Callback.AddListener(OnPointerExit);
	}

	protected override void OnValidate ()
	{
		base.OnValidate ();
		
	}

	public void SetItem(ZS_IItem item, string itemTypeString, string textAvailable, string textNotAvailable)
	{
		assignedItem = item;
		nameElement.UpdateText(assignedItem.ItemName());
		typeElement.UpdateText(itemTypeString);

		int itemPrice = assignedItem.ItemPrice();
		// A price of exactly zero shows the localised free text instead of the number.
		if (itemPrice == 0)
		{
			priceElement.UpdateTextDirect(priceFree);
		}
		else
		{ 
			priceElement.UpdateText(itemPrice);
		}
		

		previewElement.sprite = assignedItem.ItemPreviewSolid();

		this.textAvailable = textAvailable;
		this.textNotAvailable = textNotAvailable;

		UpdateItemAvailable();
	}

	void UpdateItemAvailable()
	{
		// update the buy button status
		EItemStatus itemStatus = GetItemStatus();

		string buyText;
		Sprite buyButtonTexture;
		bool buyButtonEnabled;

		switch (itemStatus)
		{
			case EItemStatus.Upgrade:
				buyButtonEnabled = true;
				buyText = textUpgrade;
				buyButtonTexture = buyButtonUpgrade;
				break;

			case EItemStatus.Available:
				buyText = textAvailable;
				buyButtonTexture = buyButtonActiveSprite;
				buyButtonEnabled = true;
				break;

			case EItemStatus.Unavailable:
				buyText = textNotAvailable;
				buyButtonTexture = buyButtonInactiveSprite;
				buyButtonEnabled = false;
				break;

			case EItemStatus.NoFunds:
				buyText = textNoFunds;
				buyButtonTexture = buyButtonNoFundsSprite;
				buyButtonEnabled = false;
				break;

			default:
				throw new NotImplementedException(itemStatus.ToString());
		}

		buyButtonElement.interactable = buyButtonEnabled;
		buyButtonTextElement.text = buyText;

		// The sprite is written to the Image found on the button's target graphic, so that graphic
		// needs an Image component.
		buyButtonElement.targetGraphic.GetComponent<Image>().sprite = buyButtonTexture;
	}

	EItemStatus GetItemStatus()
	{
		// Funds compare the client's current player cash against the price. Availability is
		// checked against ActivePlayer, and a null player makes the item not buyable.
		bool playerHasFunds = SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer.cash >= assignedItem.ItemPrice();


		ZS_PlayerControl player = ActivePlayer;

		// If we have player, see if we can buy it. we'll check that they
		// match the requirements
		bool canBuyItem =
			player != null &&
			assignedItem.IsAvailable(player);


		// we only want to proceed if we can afford it and we can buy it
		if (playerHasFunds && canBuyItem)
		{
			return EItemStatus.Available;
		}
		else if (canBuyItem)
		{
			return EItemStatus.NoFunds;
		}
		else
		{
			// If it is a weapon we can't buy, see if we are eligible for upgrade
			ZS_WeaponBase weapon = assignedItem as ZS_WeaponBase;
			// An item that fails the availability check but is a weapon below its max level
			// becomes an upgrade whatever the cash: level 1 of 3 gives Upgrade, while level 3 of 3
			// gives Unavailable.
			if (weapon != null && weapon.CurrentLevel < weapon.MaxLevels)
			{
				return EItemStatus.Upgrade;
			}

			return EItemStatus.Unavailable;
		}
	}

	void OnBuyButtonClick()
	{
		// Status is recomputed at click time instead of reusing the shown state, so cash changes
		// since the last refresh decide the action.
		EItemStatus itemStatus = GetItemStatus();

		switch (itemStatus)
		{
			case EItemStatus.Available:
				CallEvent(new ZS_UIEvent_BuyItem(assignedItem));
				break;

			case EItemStatus.Upgrade:
				CallEvent(new ZS_UIEvent_UpgradeWeapon(assignedItem as ZS_WeaponBase));
				break;

			case EItemStatus.Unavailable:
			case EItemStatus.NoFunds:
				Debug.LogWarning("The given state of this item is unhandled, we can't actually buy anything");
				break;

			default:
				throw new NotImplementedException(itemStatus.ToString());
		}
	}

	void OnSelectClick()
	{
		// Raises the selected event and disables this element's own select button, so it can't be
		// clicked again while selected.
		SetSelected(true);
	}

	void OnEvent_ShopItemSelected(ZS_UIEvent_ShopItemSelected shopSelectEvent)
	{
		// The sender is skipped so its own select button stays disabled; every other element
		// re-enables its button.
		if (shopSelectEvent.element != this)
		{
			SetSelected(false);
		}
	}

	void OnEvent_ShopItemHovered(ZS_UIEvent_ShopItemHovered shopHoverEvent)
	{
		if (shopHoverEvent.element != this)
		{
			SetHovered(false);
		}
	}

	void OnEvent_ItemBought(ZS_UIEvent_ItemBought buyItemEvent)
	{
		//@NOTE: We need to delay the call by one frame because when an item is bought, we can't determine immediately how
		// it has changed, because the call for it being bought on the server hasn't processed yet
		StartCoroutine(UpdateItemAvailableDelayed());
	}

	IEnumerator UpdateItemAvailableDelayed()
	{
		yield return null;

		UpdateItemAvailable();
	}



	void SetSelected(bool selected)
	{
		if (selected)
		{
			ZS_UIEvent_ShopItemSelected selectEvent = new ZS_UIEvent_ShopItemSelected(this, assignedItem);
			CallEvent(selectEvent);
		}

		selectButtonElement.interactable = !selected;
	}


	void OnPointerEnter()
	{
		ZS_UIEvent_ShopItemHovered hoverEvent = new ZS_UIEvent_ShopItemHovered(this, assignedItem, true);
		CallEvent(hoverEvent);
	}

	void OnPointerExit()
	{
		ZS_UIEvent_ShopItemHovered hoverEvent = new ZS_UIEvent_ShopItemHovered(this, assignedItem, false);
		CallEvent(hoverEvent);
	}

	void SetHovered(bool hovered)
	{
	}

	
}


/// <summary>
/// Raised when an element is clicked; element lets listeners tell the sender apart, and item feeds
/// the description panel.
/// </summary>
public class ZS_UIEvent_ShopItemSelected : ZS_UIEvent
{
	public		ZS_ShopSystemBuyInventoryElementUI element;
	public		ZS_IItem item;

	public ZS_UIEvent_ShopItemSelected(ZS_ShopSystemBuyInventoryElementUI _element, ZS_IItem _item)
	{
		element = _element;
		item = _item;
	}
}

/// <summary>
/// Raised with hovered true on pointer enter and false on pointer exit.
/// </summary>
public class ZS_UIEvent_ShopItemHovered : ZS_UIEvent
{
	public		ZS_ShopSystemBuyInventoryElementUI element;
	public		ZS_IItem item;
	public		bool hovered;

	public ZS_UIEvent_ShopItemHovered(ZS_ShopSystemBuyInventoryElementUI _element, ZS_IItem _item, bool hovered)
	{
		element = _element;
		item = _item;
		this.hovered = hovered;
	}
}

/// <summary>
/// Raised by the buy button when the item is available.
/// </summary>
public class ZS_UIEvent_BuyItem : ZS_UIEvent
{
	public		ZS_IItem item;
	
	public ZS_UIEvent_BuyItem(ZS_IItem _item)
	{
		item = _item;
	}
}

/// <summary>
/// Raised by the buy button when the status is Upgrade, carrying the item cast to a weapon.
/// </summary>
public class ZS_UIEvent_UpgradeWeapon : ZS_UIEvent
{
	public		ZS_WeaponBase weapon;

	public		ZS_UIEvent_UpgradeWeapon(ZS_WeaponBase weapon)
	{
		this.weapon = weapon;
	}
}

/// <summary>
/// Listened for by every row, which re-reads its buy status a frame later.
/// </summary>
public class ZS_UIEvent_ItemBought : ZS_UIEvent
{
	public		ZS_IItem item;

	public ZS_UIEvent_ItemBought(ZS_IItem _item)
	{
		item = _item;
	}
}
