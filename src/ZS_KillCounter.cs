using UnityEngine;
using UnityEngine.UI;

// This will count up on each zombie killed -
// each game mode will dictate when it is visible ~ this will be controlled via a UIManager.
[System.Obsolete]
public class ZS_KillCounter : ZS_MonoBehaviour, ZS_IOnZombieDied
{
	// The text used in the counter.
	private Text killText;

	// Current kill count.
	private int killed;

	// Required text as supplied by the localisation pack.
	private string startingString;

	// Retrieves the localised text from the text element.
	protected void Awake()
	{
		killText = GetComponent<Text>();
		// The label's text at Awake becomes a suffix kept for every update.
		startingString = killText.text;
		UpdateLabel();
	}

	// Register for events.
	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnZombieDied>(this);
	}

	// Release our event.
	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnZombieDied>(this);
	}

	// Update the label text.
	private void UpdateLabel()
	{
		killText.text = killed.ToString() + startingString;
	}

	// IZS_OnZombieDied.
	void ZS_IOnZombieDied.OnZombieDied(ZS_ZombieController zombie, DeathCircumstance death)
	{
		// Zombies marked as removed are not counted as kills.
		if(!death.removed)
		{
			killed ++;
			UpdateLabel();
		}
	}
}
