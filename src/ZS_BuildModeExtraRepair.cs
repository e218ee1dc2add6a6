/*
 * Repair counterpart of the destroy extra. It broadcasts repair presses and, when it affects all
 * buildings, puts the local player's total repair cost into its tooltip. It stays selected only
 * after a single-target repair press, and clears on a destroy press or a repair-deselected event.
 */
using UnityEngine;

public class ZS_BuildModeExtraRepair : ZS_BuildModeExtra, ZS_IOnBuildModeExtraRepairDeselected, ZS_IOnBuildModeExtraPressed
{
	[SerializeField]
	private bool affectAll;

	protected override void OnEnable()
	{
		base.OnEnable();

		GlobalCallbackSystem.RegisterCallback<ZS_IOnBuildModeExtraRepairDeselected>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnBuildModeExtraPressed>(this);
	}

	protected void OnDisable()
	{
		SetSelected(false);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnBuildModeExtraRepairDeselected>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnBuildModeExtraPressed>(this);

		// Also hides any tooltip shown for this button when it is disabled.
		ZS_TooltipManager.ShowTooltip(this, false, null);
	}

	protected override int Cost()
	{
		// Only the affect-all button prices its tooltip; -1 tells the base to show the tooltip
		// text as it is.
		if(affectAll)
		{
			return ZS_BuildingManager.TotalRepairCost(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity);
		}
		else
		{
			return -1;
		}
	}

	protected override void ButtonPressed()
	{
		base.ButtonPressed();

		if (GlobalCallbackSystem.ShouldCall<ZS_IOnBuildModeExtraPressed>())
		{
			GlobalCallbackSystem.CallCallback<ZS_IOnBuildModeExtraPressed>((callback) =>
			{
				callback.OnBuildModeExtraPressedRepair(affectAll);
			});
		}
	}

	void ZS_IOnBuildModeExtraRepairDeselected.OnBuildModeExtraRepairDeselected()
	{
		SetSelected(false);
	}

	void ZS_IOnBuildModeExtraPressed.OnBuildModeExtraPressedRepair(bool forAll)
	{
		// Same rule as the destroy button: lit only for a single-target repair.
		SetSelected(forAll == false && affectAll == false);
	}

	void ZS_IOnBuildModeExtraPressed.OnBuildModeExtraPressedDestroy(bool forAll)
	{
		SetSelected(false);
	}
}
