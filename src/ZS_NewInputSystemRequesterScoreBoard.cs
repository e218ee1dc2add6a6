/// <summary>
/// Handles the scoreboard key. Each update adds the ShowScore bit to the base mask. A press
/// broadcasts a show request and a release broadcasts a hide request, each only when ShouldCall
/// allows it. This class also listens for that broadcast and stores the state it carries in
/// showingBoard.
/// </summary>
public class ZS_NewInputSystemRequesterScoreBoard : ZS_NewInputSystemRequester, ZS_IShowScoreTab
{
	private bool showingBoard;

	protected override void OnEnable()
	{
		base.OnEnable();
		GlobalCallbackSystem.RegisterCallback<ZS_IShowScoreTab>(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GlobalCallbackSystem.UnregisterCallback<ZS_IShowScoreTab>(this);
	}

	public override long UpdateRequester(ZS_NewInputSystemContainer container)
	{
		long returnVal = base.UpdateRequester(container) | ControlsSettings.ControlType.ShowScore.BitShift();

		if (container.GetButtonDown(ControlsSettings.ControlType.ShowScore))
		{
			if (ZS_IShowScoreTabHelper.ShouldCall())
			{
				ZS_IShowScoreTabHelper.Call(true);
			}
		}
		else if (container.GetButtonUp(ControlsSettings.ControlType.ShowScore))
		{
			if (ZS_IShowScoreTabHelper.ShouldCall())
			{
				ZS_IShowScoreTabHelper.Call(false);
			}
		}

		return returnVal;
	}

	void ZS_IShowScoreTab.ShowScoreTab(bool show)
	{
		showingBoard = show;
	}
}
