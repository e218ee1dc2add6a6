/*
 * Destroy button of the build-mode extras. Clicking broadcasts a destroy press carrying affectAll,
 * and every registered extra reacts to it. So this button stays selected only after a
 * single-target destroy press, and it clears on a repair press or a destroy-deselected event.
 */
using UnityEngine;

public class ZS_BuildModeExtraDestroy : ZS_BuildModeExtra, ZS_IOnBuildModeExtraDestroyDeselected, ZS_IOnBuildModeExtraPressed
{
	[SerializeField]
	private bool affectAll;

	protected override void OnEnable()
	{
		base.OnEnable();

		GlobalCallbackSystem.RegisterCallback<ZS_IOnBuildModeExtraDestroyDeselected>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnBuildModeExtraPressed>(this);
	}

	protected void OnDisable()
	{
		// Clearing selection here means re-enabling starts with the images unlit.
		SetSelected(false);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnBuildModeExtraDestroyDeselected>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnBuildModeExtraPressed>(this);
	}

	protected override void ButtonPressed()
	{
		base.ButtonPressed();

		if(GlobalCallbackSystem.ShouldCall<ZS_IOnBuildModeExtraPressed>())
		{
			GlobalCallbackSystem.CallCallback<ZS_IOnBuildModeExtraPressed>((callback) =>
			{
				callback.OnBuildModeExtraPressedDestroy(affectAll);
			});
		}
	}

	void ZS_IOnBuildModeExtraDestroyDeselected.OnBuildModeExtraDestroyDeselected()
	{
		SetSelected(false);
	}

	void ZS_IOnBuildModeExtraPressed.OnBuildModeExtraPressedRepair(bool forAll)
	{
		SetSelected(false);
	}

	void ZS_IOnBuildModeExtraPressed.OnBuildModeExtraPressedDestroy(bool forAll)
	{
		// Stays lit only when neither the press nor this button targets all, so a press from an
		// affect-all destroy button deselects it.
		SetSelected(forAll == false && affectAll == false);
	}
}
