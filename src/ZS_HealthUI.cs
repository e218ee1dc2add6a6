using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sizes a scrollbar to the health of the ZS_Health found in a parent.
/// </summary>
public class ZS_HealthUI : ZS_MonoBehaviour, ZS_IOnChangeHealth
{
	// Local player instance.
	private ZS_Health health;
	public ZS_Health Health { get { return health; } set { health = value; } }

	// A reference to the scrollable bar to update.
	private Scrollbar healthBar;

	// On awake find the scrollbar.
	protected void Awake()
	{
		this.GetComponentInParent(out health);
		this.GetComponentInChildren(out healthBar, true);
		// Starts empty until the first health change arrives.
		healthBar.value = 0;
	}

	// Register for health change events.
	protected void OnEnable()
	{
		health.OnHealthChanged.Register(this);
	}

	// When we die and are re-created we need to register to the new player.
	protected void OnDisable()
	{
		// Unregisters from whatever health is held now, so assigning Health while enabled leaves
		// the old one registered.
		health.OnHealthChanged.Unregister(this);
	}

	// Simply update our scrollable bar.
	void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead,
		ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
	{
		OnChangeHealth(player, targetHealth, isDead, direction, damage, healthFrom, healthTo, damageType, ownerObject, info);
	}

	// As it's now inheritable.
	protected virtual void OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead,
		ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
	{
		// Only update for our own health; events for an old player may still arrive
		// after we get a new player.
		if(health == targetHealth)
		{
			healthBar.size = targetHealth.HealthPerc;
		}
	}
}
