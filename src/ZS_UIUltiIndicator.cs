/*
 * Blinks a tinted image while the active player has berserk or invincibility mode on. The blink
 * fades in over kEnableTime when a mode turns on. It fades out over the same time when the mode
 * turns off or the local player dies. EnableBlink records the start and stop times and the colour,
 * and Update turns them into an image colour each frame. The three callbacks are registered only
 * while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;


public class ZS_UIUltiIndicator : ZS_UIElementBase, ZS_IOnInvincibilityModeChanged, ZS_IOnBerserkModeChanged, ZS_IOnPlayerDied
{
	[SerializeField]
	private float				maxAlpha					= 0.5f;

	[SerializeField]
	private Image				image						= null;


	private bool				isBlinkEnabled				= false;

	private Color				blinkColour					= new Color();
	private float				blinkTimeOn					= 0f;
	private float				blinkTimeOff				= 0f;

	private const float			kEnableTime					= 0.5f;
	private const float			kBlinkSpeed					= 0.25f;


	protected void				OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnInvincibilityModeChanged>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnBerserkModeChanged>(this);
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerDied>.Register(this);
	}

	protected void				OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnInvincibilityModeChanged>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnBerserkModeChanged>(this);
		GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnPlayerDied>.Unregister(this);
	}

	protected void				Update()
	{
		// A blinkTimeOn of zero means idle. The fade-out branch below resets it to zero once it
		// finishes.
		if (blinkTimeOn <= 0f)
		{
			return;
		}

		float timeElapsedOn		= Time.time - blinkTimeOn;
		bool doBlink			= true;
		float lerpValue;

		if (isBlinkEnabled)
		{
			lerpValue			= UnityUtilities.CalculatePercentage(timeElapsedOn, 0f, kEnableTime);
		}
		else
		{
			// The fade-out runs from blinkTimeOff. When its factor reaches zero, the else branch
			// clears the image and resets both times.
			lerpValue			= 1f - UnityUtilities.CalculatePercentage(Time.time - blinkTimeOff, 0f, kEnableTime);

			if (lerpValue <= 0f)
			{
				doBlink			= false;
			}
		}

		if (doBlink)
		{
			Color blinkClear	= blinkColour;
			blinkClear.a		= 0f;

			// The sine moves the blink between 0 and 1. With kBlinkSpeed 0.25 one full cycle takes
			// 2π×0.25 ≈ 1.57 seconds. The phase is measured from blinkTimeOn, so it continues
			// smoothly through the fade-out.
			float blink			= (Mathf.Sin(timeElapsedOn / kBlinkSpeed) + 1f) * 0.5f;
			Color lerpColour	= Color.Lerp(blinkClear, blinkColour, blink * lerpValue);

			// maxAlpha caps the result. For example, at full blink with maxAlpha 0.5 the image
			// shows half of the colour's alpha.
			lerpColour.a		*= maxAlpha;

			image.color		= lerpColour;
		}
		else
		{
			image.color		= new Color(1f, 1f, 1f, 0f);

			blinkTimeOn			= 0f;
			blinkTimeOff		= 0f;
		}
	}

	/// <summary>
	/// Turning a blink on records the time and colour. Turning it off starts a fade-out only if a
	/// blink was on; otherwise blinkTimeOff keeps its value.
	/// </summary>
	public void					EnableBlink(bool enable, Color colour)
	{
		if (enable)
		{
			blinkTimeOn			= Time.time;
			blinkColour			= colour;
		}
		else if (isBlinkEnabled)
		{
			blinkTimeOff		= Time.time;
		}

		isBlinkEnabled			= enable;

		// Sets enabled so Update runs and animates the change.
		enabled					= true;
	}

	#region ZS_IOnBerserkModeChanged

	void						ZS_IOnBerserkModeChanged.OnBerserkModeChanged(ZS_PlayerControl player, bool isEnabled)
	{
		if (player != ActivePlayer)
		{
			return;
		}

		EnableBlink(isEnabled, ZS_PlayerControl.kBerserkColour);
	}

	#endregion

	#region ZS_IOnInvincibilityModeChanged

	void						ZS_IOnInvincibilityModeChanged.OnInvincibilityModeChanged(ZS_PlayerControl player, bool isEnabled)
	{
		if (player != ActivePlayer)
		{
			return;
		}

		EnableBlink(isEnabled, ZS_PlayerControl.kInvincibilityColour);
	}

	#endregion

	#region ZS_IOnPlayerDied

	void						ZS_IOnPlayerDied.OnPlayerDied(ZS_PlayerControl player, EDamageType damageType)
	{
		// A null player is treated as the local player, and deaths of other players are ignored.
		// Any blink that is showing fades out.
		if (player != null && !player.CharacterControl.Owner.IsCurrent)
		{
			return;
		}

		EnableBlink(false, Color.white);
	}

	#endregion
}
