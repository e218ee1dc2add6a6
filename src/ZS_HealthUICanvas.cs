using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the local player's health and armour as digit displays, kept in step by change events.
/// </summary>
public class ZS_HealthUICanvas : ZS_UIElementBase, ZS_IOnChangeHealth, ZS_IOnChangeArmour
{
	// The reference.
	[SerializeField]
	private ZS_DisplayNumbers healthDigits, armourDigits;

	protected void Start()
	{
	}
	
	// Register the events - request and update health.
	protected void OnEnable()
	{
		// Simply grab once - save the extra 2 lookups for each frame.
		ZS_PlayerControl player = ActivePlayer;
		if(!player)
		{
			return;
		}
		ZS_Health health = player.Health;

		// Register for health events.
		health.OnHealthChanged.Register(this);
		// Both events are registered on the same health object so they are dropped together in
		// OnDisable.
		health.OnArmourChanged.Register(this);

		// Update our numbers.
		UpdateNumbersHealth(health.Health);
		// The current values are drawn at once instead of waiting for the next change.
		UpdateNumbersArmour(health.Armour);
	}

	// Unregister when we are gone.
	protected void OnDisable()
	{
		ZS_PlayerControl player = ActivePlayer;
		if(player)
		{
			// Simply grab once - save the extra 2 lookups for each frame.
			ZS_Health health = player.Health;

			// If the object is destroyed - we may not have a reference.
			if(health)
			{
				health.OnHealthChanged.Unregister(this);
                health.OnArmourChanged.Unregister(this);
            }
        }
	}

	// IZS_OnChangeHealth impl.
	void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead,
		ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
	{
		// Health/Armour Number updates.
		ZS_PlayerControl localPlayer = ActivePlayer;
		// Events for other players are ignored, since one health event may reach several
		// listeners.
		if(localPlayer != null && localPlayer.gameObject == targetHealth.gameObject)
		{
			UpdateNumbersHealth(healthTo);
		}
	}

	// IZS_OnChangeArmour impl.
	void ZS_IOnChangeArmour.OnChangeArmour(ZS_Health targetHealth, float armourFrom, float armourTo)
	{
		ZS_PlayerControl localPlayer = ActivePlayer;
		if(localPlayer != null && localPlayer.gameObject == targetHealth.gameObject)
		{
			UpdateNumbersArmour(armourTo);
		}
	}

	// Update the health digits.
	private void UpdateNumbersHealth(float health)
	{
        // Rounds up so any fraction above zero still shows, such as 0.2 health drawn as 1.
        healthDigits.SetNumbers(Mathf.CeilToInt(health));
    }

    // Update the armour digits.
    private void UpdateNumbersArmour(float armour)
    {
        armourDigits.SetNumbers(Mathf.CeilToInt(armour));
    }
}
