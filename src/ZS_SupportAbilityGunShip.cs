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
			plane.Activate(owningPlayer);
		}
		else
		{
			Debug.LogWarning($"Failed to find a {nameof(ZS_SupportPlane)}", this);
		}
	}
}
