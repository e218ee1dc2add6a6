/*
 * Shows the description of the hovered item, falling back to the selected item when the pointer
 * leaves, or to an empty string if nothing is selected. Deactivation resets the text and forgets
 * the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using Slate;

public class ZS_ShopSystemCurrentInventoryDescriptionUI : ZS_UIElement
{
	[UnityEngine.SerializeField]
	Text					descriptionElement;

	ZS_IItem				selectedItem;


	protected override void OnInitialse ()
	{
		base.OnInitialse ();

		ListenForEvent<ZS_UIEvent_ShopItemSelected>(Process_ShowItemSelected);
		ListenForEvent<ZS_UIEvent_ShopItemHovered>(Process_ShowItemHovered);
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();

		// Deactivation writes the literal "Empty", unlike the empty string used when the pointer
		// leaves with nothing selected.
		descriptionElement.text = "Empty";

		selectedItem = null;
	}

	void Process_ShowItemSelected(ZS_UIEvent_ShopItemSelected uiEvent)
	{
		selectedItem = uiEvent.item;

		descriptionElement.text = selectedItem.ItemDescription();
	}

	void Process_ShowItemHovered(ZS_UIEvent_ShopItemHovered uiEvent)
	{
		if(uiEvent.hovered)
		{
			descriptionElement.text = uiEvent.item.ItemDescription();
		}
		else
		{
			if (selectedItem != null)
			{
				descriptionElement.text = selectedItem.ItemDescription();
			}
			else
			{
				descriptionElement.text = "";
			}
		}
	}


}
