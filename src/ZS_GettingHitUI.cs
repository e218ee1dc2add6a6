using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a damage flash whose strength builds with each hit taken by the local player and fades
/// over time.
/// </summary>
public class ZS_GettingHitUI : ZS_UIElementBase, ZS_IOnChangeHealth
{
	// The maximum damage that you can be hit with, this can be used
	// to calculate the size of animations.
	[SerializeField]
	[Tooltip("This will make the hit 100% in terms of how hard it was hit")]
	private DatabaseValueFloatNew _maxDamage;

	// How fast you recover from being hit.
	[SerializeField]
	private DatabaseValueFloatNew _toRecoverTime;

	// The image shown while being hit.
	[SerializeField]
	private Image damageIndicator;

	// How many we are currently at.
	private float currentDamageHit;

	// Turn off our damage indicator first.
	protected void Awake()
	{
		damageIndicator.gameObject.SetActive(false);
	}

	// Each frame we are going to recover a bit of "hit count".
	protected void LateUpdate()
	{
		float dt = Time.deltaTime;
		if(currentDamageHit > 0.0f)
		{
			// The hit level drops by 1 over _toRecoverTime seconds; with 0.5 seconds, a full hit
			// of 1 clears in half a second.
			float duration = (1.0f / (float)_toRecoverTime) * dt;
			currentDamageHit -= duration;
			if(currentDamageHit <= 0.0f)
			{
				currentDamageHit = 0.0f;
				damageIndicator.gameObject.SetActive(false);
			}

			Color col = damageIndicator.color;
			// The hit level is used directly as alpha, so stacked hits above 1 hold full opacity
			// longer before fading.
			col.a = currentDamageHit;
			damageIndicator.color = col;
		}
	}

	// Register to the player - you health event.
	protected void OnEnable()
	{
		ActivePlayer.Health.OnHealthChanged.Register(this);
	}

	// Unregister the event.
	protected void OnDisable()
	{
		// Null checks allow for the player or its health being gone by the time this is disabled.
		ActivePlayer?.Health?.OnHealthChanged.Unregister(this);
	}

	// Adds to the hit amount and shows the indicator.
	private void ExecuteHit(float perc)
	{
		// A single hit adds at most 1, but repeated hits add up without a cap.
		currentDamageHit += Mathf.Clamp(perc, 0, 1);
		damageIndicator.gameObject.SetActive(true);
	}

	// IZS_OnHealthChanged
	void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead,
		ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
	{
		ZS_PlayerControl local = ActivePlayer;
		if(local != null && local.gameObject == targetHealth.gameObject)
		{
			// Only for loss of health.
			if(healthFrom > healthTo)
			{
				// A hit of damage equal to _maxDamage counts as 1; 25 damage against 100 adds
				// 0.25.
				this.ExecuteHit(damage / (float)_maxDamage);
			}
		}
	}
}
