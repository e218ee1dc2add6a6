/// <summary>
/// Drives shop input during the build phase. A ShowShop release toggles the shop through the
/// show-shop broadcast, and inShop, which only that broadcast sets, makes the requester active.
/// While the shop is open, CancelUI first closes an open upgrade menu and otherwise closes the
/// shop. If the shop becomes unavailable while open, the OnCanShowShop handler broadcasts a close.
/// </summary>
public class ZS_NewInputSystemRequesterShop : ZS_NewInputSystemRequester, ZS_IOnShowShop, ZS_IOnCanShowShop
{
	public override bool IsRequesterActive
	{
		get
		{
			return inShop;
		}
	}

	private bool inShop;

	protected override void OnEnable()
	{
		base.OnEnable();
		GlobalCallbackSystem.RegisterCallback<ZS_IOnShowShop>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnCanShowShop>(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnShowShop>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnCanShowShop>(this);
	}

	public override void OnEnter()
	{
		base.OnEnter();
	}

	public override long UpdateRequester(ZS_NewInputSystemContainer container)
	{
		long returnVal = base.UpdateRequester(container);

		// Outside the build phase, only the base mask is returned and an open shop is left as it
		// is.
		if (ZS_PlayerControl.IsBuildPhase())
		{
			returnVal |= ControlsSettings.ControlType.ShowShop.BitShift();

			if (container.GetButtonUp(ControlsSettings.ControlType.ShowShop))
			{
				if (ZS_IOnShowShopHelper.ShouldCall())
				{
					ZS_IOnShowShopHelper.Call(GetPlayerControl, !inShop);
				}
			}
			else
			{
				if (inShop)
				{
					// Replaces the whole mask instead of ORing into it, so the open shop claims
					// every control bit.
					returnVal = ControlsSettings.MaxControlBits();

					if (container.GetButtonUp(ControlsSettings.ControlType.CancelUI))
					{
						if (ZS_ShopSystemManagerUI.sInstance != null && ZS_ShopSystemManagerUI.sInstance.IsUpgradeOpen())
						{
							ZS_ShopSystemManagerUI.sInstance.CloseUpgradeMenu();
						}
						else
						{
							if (ZS_IOnShowShopHelper.ShouldCall())
							{
								ZS_IOnShowShopHelper.Call(GetPlayerControl, false);
							}
						}
					}
				}
			}
		}

		return returnVal;
	}

	void ZS_IOnShowShop.OnShowShop(ZS_PlayerControl player, bool show)
	{
		inShop = show;
	}

	void ZS_IOnCanShowShop.OnCanShowShop(bool canShow)
	{
		// Only an open shop reacts, and only to losing availability.
		if (inShop)
		{
			if (!canShow)
			{
				if (GlobalCallbackSystem.ShouldCall<ZS_IOnShowShop>())
				{
					GlobalCallbackSystem.CallCallback<ZS_IOnShowShop>(callback => callback.OnShowShop(GetPlayerControl, false));
				}
			}
		}
	}
}
