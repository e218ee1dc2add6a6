/*
 * Turns a click on the menu button into a ZS_UIEvent_ShopUpgradeClose, which
 * ZS_ShopUpgradeMenuManager handles by clearing its weapon and hiding the menu.
 */
using UnityEngine;

public class ZS_ShopUpgradeMenuBackButton : ZS_UIElement
{
	[SerializeField] private MainMenuButton button;

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	protected override void OnInitialse()
	{
		base.OnInitialse();

		button.ClickEvent.AddListener(OnButtonPressed);
	}

	private void OnButtonPressed()
	{
		CallEvent(new ZS_UIEvent_ShopUpgradeClose());
	}
}

public class ZS_UIEvent_ShopUpgradeClose : ZS_UIEvent { }
