/*
 * Rebuilds the buy list whenever a show-items event arrives. Old rows and separators are
 * destroyed, and the items are sorted by ascending price. A row cloned from the hidden prefab is
 * then filled for each item, with a separator cloned between neighbours.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZS_ShopSystemBuyInventoryUI : ZS_UIElement
{
	[UnityEngine.SerializeField]
	private ZS_ShopSystemBuyInventoryElementUI prefabElement;

	[UnityEngine.SerializeField]
	private RectTransform prefabSeperator;

	List<ZS_ShopSystemBuyInventoryElementUI> itemIconElements = new List<ZS_ShopSystemBuyInventoryElementUI>();
	List<RectTransform> seperatorElements = new List<RectTransform>();
	
	protected override void OnInitialse()
	{
		base.OnInitialse();

		// Disable the prefabs by default
		prefabElement.gameObject.SetActive(false);
		// The prefabs stay in the hierarchy as hidden templates; clones go under the same parent
		// and are switched on.
		prefabSeperator.gameObject.SetActive(false);

		ListenForEvent<ZS_UIEvent_ShowShopItems>(Process_ShowShopItems);
	}

	private void Process_ShowShopItems(ZS_UIEvent_ShowShopItems uiEvent)
	{
		ClearIcons();

		ListComparer comparer = new ListComparer(false);
		// The sort happens in place on the event's array, so the event's own order changes too.
		Array.Sort(uiEvent.itemList, comparer);

		for (int i = 0; i < uiEvent.itemList.Length; i++)
		{
			ZS_IItem item = uiEvent.itemList[i].item;

			ZS_ShopSystemBuyInventoryElementUI itemElement = GameObject.Instantiate(prefabElement, prefabElement.transform.parent);
			itemElement.gameObject.SetActive(true);

			itemElement.SetItem(item, uiEvent.typeString, uiEvent.buyTextAvailable, uiEvent.buyTextNotAvailable);
			itemIconElements.Add(itemElement);

			// Three items give two separators, and a single item gives none.
			if (i < uiEvent.itemList.Length - 1) // dont add seperators if its the last item
			{ 
				RectTransform seperatorElement = GameObject.Instantiate(prefabSeperator, prefabSeperator.transform.parent);
				seperatorElement.gameObject.SetActive(true);
				seperatorElements.Add(seperatorElement);
			}
		}


		UpdateChildElementList();
	}

	void ClearIcons()
	{
		// Detach us from our parent and add to destroy list
		foreach (ZS_ShopSystemBuyInventoryElementUI element in itemIconElements)
		{
			Component c = element;

			// Destroy only removes the object at the end of the frame, so detaching first keeps
			// old rows from sitting beside the new ones meanwhile.
			c.transform.SetParent(null);
			Destroy(c.gameObject);
		}

		itemIconElements.Clear();

		foreach (RectTransform seperatorElement in seperatorElements)
		{
			Destroy(seperatorElement.gameObject);
		}

		seperatorElements.Clear();
	}



	class ListComparer : IComparer<ZS_ShopSystemTabsUI.ShopItem>
	{
		bool reverse;

		public ListComparer(bool reverse = false)
		{
			this.reverse = reverse;
		}

		public int Compare(ZS_ShopSystemTabsUI.ShopItem lhs, ZS_ShopSystemTabsUI.ShopItem rhs)
		{
			if (reverse)
			{
				return CompareInternal(rhs, lhs);
			}
			else
			{
				return CompareInternal(lhs, rhs);
			}
		}

		int CompareInternal(ZS_ShopSystemTabsUI.ShopItem lhs, ZS_ShopSystemTabsUI.ShopItem rhs)
		{
			// Ascending by price, using the difference of the two ints: 300 − 150 is positive, so
			// the 150 item comes first.
			return lhs.price - rhs.price;
		}
	}












}
