using UnityEngine;

public class ZS_SupportAbilityGunShip : ZS_SupportAbility
{
	protected override void OnActivate()
	{
		base.OnActivate();

		// Uses the first support plane found in the scene; with none present only a warning is
		// logged and nothing happens.
		var plane = FindObjectOfType<ZS_SupportPlane>();
		if (plane != null)
		{
			// Read now: the player's Awake adds its abilities before its owning player is set.
			plane.Activate(player.CharacterControl.OwningPlayer);
		}
		else
		{
			Debug.LogWarning($"Failed to find a {nameof(ZS_SupportPlane)}", this);
		}
	}
}
