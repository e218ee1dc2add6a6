using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tints an icon along a curve in time with the player's healing sound, and finishes the cycle
/// after the sound stops.
/// </summary>
public class ZS_HealthIconPulse : ZS_UIElement
{
	// We will represent the total playback of the audio with this.
	[SerializeField]
	private AnimationCurve alphaCurve;

	[SerializeField]
	private Color colourHight = new Color(1, 1, 1, 1);

	[SerializeField]
	private Color colourLow = new Color(1, 1, 1, 1);

	// The image that we are going to be painting.
	private Image targetImage;

	// How far through this is right now.
	private float progress;

	// Look for the image.
	protected override void OnActivate ()
	{
		base.OnActivate ();
		targetImage = GetComponent<Image>();
	}

	// Each frame we pulse the colour along with the healing sound.
	protected void Update()
	{
		ZS_PlayerControl player = ActivePlayer;
		if(player != null)
		{
			bool isSoundBeingPlayer = player.IsHealingSoundBeingPlayed;
			if(progress > 0 || isSoundBeingPlayer)
			{
				if(isSoundBeingPlayer)
				{
					// While the sound plays its own position drives the pulse, keeping it in step
					// with the audio.
					progress = player.CurrentHealingSoundPosition;
				}
				else
				{
					// After the sound stops progress runs on until one full sound length, then
					// resets to 0 and stops updating.
					progress += Time.deltaTime;
					if(progress >= player.CurrentHealingSoundLength)
					{
						progress = 0;
					}
				}

				// This will be a value between 0 and 1.
				float dt = progress / player.CurrentHealingSoundLength;
				float perc = alphaCurve.Evaluate(dt);
				Color col = Color.Lerp(colourHight, colourLow, perc);
				targetImage.color = col;
			}
		}
	}
}
