/*
 * Support menu that creates one item per support ability of the active player, cloning a hidden
 * template under the same parent. On activation it adds items for abilities not yet shown, and it
 * listens for newly added abilities while active.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_SupportMenuUI : ZS_UIElement, ZS_IOnNewSupportAbilityAdded
{
	[SerializeField]
	private ZS_SupportMenuItemUI itemPrefab;

	private List<ZS_SupportMenuItemUI> initialisedItems = new List<ZS_SupportMenuItemUI>();

	protected override void OnInitialse()
	{
		base.OnInitialse();

		// The template stays hidden; only its clones are shown.
		itemPrefab.gameObject.SetActive(false);
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		
		GlobalCallbackSystem.RegisterCallback<ZS_IOnNewSupportAbilityAdded>(this);

		ZS_PlayerControl currentPlayer = ActivePlayer;

		foreach(ZS_SupportAbility supportAbility in currentPlayer.SupportAbilities)
		{
			// check if it has been created
			bool created = false;
			// Matched by reference so reactivating doesn't duplicate existing items.
			foreach(ZS_SupportMenuItemUI item in initialisedItems)
			{
				if(item.supportAbility == supportAbility)
				{
					created = true;
					break;
				}
			}

			if(created == false)
			{
				OnNewSupportAbilityAdded(currentPlayer, supportAbility);
			}
		}
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnNewSupportAbilityAdded>(this);
	}

	/// <summary>
	/// Each call clones a new item; the player argument is not read.
	/// </summary>
	public void OnNewSupportAbilityAdded(ZS_PlayerControl player, ZS_SupportAbility supportAbility)
	{
		ZS_SupportMenuItemUI item = Instantiate(itemPrefab, itemPrefab.transform.parent);

		item.SetSupportAbility(supportAbility);

		item.gameObject.SetActive(true);

		initialisedItems.Add(item);
	}
}
