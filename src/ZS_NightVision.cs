/*
 * Turns the night-vision effect on or off for the local view and plays a sound each time it ends
 * up on. The effect shows only while night vision is enabled and build mode is off, and
 * UpdateState applies that rule after every change. Night-vision events from other characters
 * count only while spectating, and build-mode events only from the local player. Switching
 * spectator target or spawning locally reloads the state from that player's equipment.
 */
using UnityEngine;

public class ZS_NightVision :	ZS_MonoBehaviour,	ZS_IOnEnableNightvision,
									ZS_IOnBuildModeEntered,
									ZS_IOnSwitchSpectator,
									ZS_IOnPlayerSpawned
{
	[SerializeField] private DeferredNightVisionEffect	nightVision;
	[SerializeField] private AudioCollection			nightVisionOn;
	[SerializeField] private UnityEngine.Audio.AudioMixerGroup audioGroup;

	private bool										nvEnabled;
	private bool										isBuildMode;

	private bool										isSpectating;
	private ZS_PlayerControl							spectatingPlayer;

	protected override void OnValidate()
	{
		base.OnValidate();

		ObjectAssigned(nightVision, "nightVision");
		ObjectAssigned(nightVisionOn, "nightVisionOn");
		ObjectAssigned(audioGroup, "audioGroup");
	}

	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnEnableNightvision>(this);
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnSwitchSpectator>.Register(this);
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildModeEntered>.Register(this);
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerSpawned>.Register(this);

		// Reserves one sound instance for the activation sound before UpdateState may play it.
		ZS_UISoundManager.ReserveInstances(nightVisionOn, audioGroup, 1);

		// Reapplies the stored state on enable, which also plays the sound if the effect comes
		// back on.
		UpdateState();
	}
	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnEnableNightvision>(this);
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnSwitchSpectator>.Unregister(this);
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildModeEntered>.Unregister(this);
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerSpawned>.Unregister(this);
	}

	private void UpdateState()
	{
		bool value = nvEnabled && !isBuildMode;
		nightVision.enabled = value;
		if (value)
		{
			ZS_UISoundManager.Play(nightVisionOn, this);
		}
	}

	void ZS_IOnEnableNightvision.OnEnableNightvision(ZS_CharacterControl characterControl, bool isEnabled)
	{
		if (nvEnabled == isEnabled)
		{
			return;
		}

		// A null character is treated as the local one.
		if (characterControl != null)
		{
			if (!characterControl.Owner.IsCurrent)
			{
				// Non-local changes count only while spectating, and only for the spectated
				// character when one is known.
				if (!isSpectating || ((spectatingPlayer != null) && (spectatingPlayer.CharacterControl != characterControl)))
				{
					return;
				}
			}
		}

		nvEnabled = isEnabled;
		UpdateState();
	}
	void ZS_IOnBuildModeEntered.OnBuildModeEntered(ZS_PlayerControl player, bool entered)
	{
		if (isBuildMode == entered)
		{
			return;
		}

		// A null player is treated as the local one.
		if (player != null)
		{
			if (!player.CharacterControl.Owner.IsCurrent)
			{
				return;
			}
		}

		isBuildMode = entered;
		UpdateState();
	}

	void ZS_IOnSwitchSpectator.OnSwitchSpectator(ZS_PlayerControl nextPlayer)
	{
		if (spectatingPlayer == nextPlayer) { return; }
		spectatingPlayer = nextPlayer;

		if (nextPlayer != null)
		{
			isSpectating = true;
			// Spectating clears build mode and takes the spectated player's night-vision state.
			isBuildMode = false;
			nvEnabled = nextPlayer.EquipmentSelector.NightVisionState;
		}
		else
		{
			isSpectating = false;
			nvEnabled = false;
		}

		UpdateState();
	}
	void ZS_IOnPlayerSpawned.OnPlayerSpawned(ZS_PlayerControl player, bool isLocal)
	{
		if (!isLocal)
		{
			return;
		}

		// A local spawn ends spectating and takes the new player's night-vision state.
		isSpectating = false;
		nvEnabled = false;

		nvEnabled = player.EquipmentSelector.NightVisionState;
		UpdateState();
	}
}
