/*
 * Handles the ready toggle. While the linked player requester reports being in an elevator it
 * claims nothing. During the build phase, a ReadyPlayer press toggles the ready state for the
 * connected player, and only that control's bit is returned.
 */
using UnityEngine;

public class ZS_NewInputSystemRequesterReadyPlayer : ZS_NewInputSystemRequester
{
	[SerializeField] private ZS_NewInputSystemRequesterPlayer playerInput;

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	public override long UpdateRequester(ZS_NewInputSystemContainer container)
	{
		if (playerInput != null)
		{
			if (playerInput.IsInElevator)
			{
				return 0;
			}
		}

		if (SingletonBase<ZS_WaveSystemClient>.Instance.CurrentWaveState == EWaveState.BuildPhase)
		{
			if (container.GetButtonDown(ControlsSettings.ControlType.ReadyPlayer))
			{
				SingletonBase<ZS_GameManagerClient>.Instance.ToggleReady(GetConnectedPlayer);
			}

			return ControlsSettings.ControlType.ReadyPlayer.BitShift();
		}

		return 0;
	}
}
