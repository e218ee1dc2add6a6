/*
 * Keeps a character's or building's health and armour, applies hits, heals and
 * network-synchronised updates to them, and reports each change through the OnHealthChanged and
 * OnArmourChanged callback lists. Damage comes in through the inherited TakeDamage path. That path
 * ends in OnTakeDamage offline, or in OnTakeDamageNetworked when a synchronised result is applied,
 * and effects reach it through the take-damage effect interface. Every notification follows one
 * order: check ShouldCall, take a pooled helper, fill it, call the listeners, then Release it. The
 * Health setter clamps health between zero and the maximum, and subclasses hear of health actually
 * lost through OnDamageDone.
 */
using UnityEngine;

public class ZS_Health : ZS_HealthDelegate, ZS_EffectsManager.ZS_IEffect, Effects.ZS_IEffect_TakeDamage, ZS_IEnemyHealthModifier
{
	[SerializeField] private DatabaseValueFloat		maxHealth;
	/// <summary>
	/// Current health; the Health property clamps writes, but the percentage branch of SetMaxHealth
	/// and the two-argument SetCurrentHealth write this field directly.
	/// </summary>
	[SerializeField][ReadOnly] private float		health;
	private ZS_EffectsManager						effectManager;

	public CallbackSystem<ZS_IOnChangeHealth>		OnHealthChanged = new CallbackSystem<ZS_IOnChangeHealth>();
	public CallbackSystem<ZS_IOnChangeArmour>		OnArmourChanged = new CallbackSystem<ZS_IOnChangeArmour>();
	private bool									godMode;

	[Header("Armour")]
	[SerializeField] private float					maxArmour;
	[SerializeField] private float					armour;
	/// <summary>
	/// Called with current health and the incoming damage while armour is above zero; its result
	/// replaces the damage before armour and health are applied.
	/// </summary>
	public System.Func<float, float, float>		ApplyDamageModifier;

	/// <summary>
	/// The multiplier last passed to ApplyHealthModifier, kept so the next call can divide it back
	/// out of the maximum.
	/// </summary>
	private float									healthModifier = 1.0f;
	/// <summary>
	/// Share of each hit that armour takes off health; at 0.75 armour soaks three quarters of a hit
	/// while it lasts.
	/// </summary>
	[SerializeField][Range(0, 1)] private float	damageReduction = 0.75f;
	/// <summary>
	/// Armour lost per point of damage absorbed; at 1.0 each absorbed point costs one point of
	/// armour.
	/// </summary>
	[SerializeField][Range(0, 1)] private float	damageDoneToArmour = 1.0f;

	public float	MaxHealth				{ get { return maxHealth; } }
	public float	HealthPerc				{ get { return health / maxHealth; } }
	public float	Health					{ get { return health; } private set { health = Mathf.Clamp(value, 0, maxHealth); } }
	public bool		GodMode					{ get { return godMode; } set { godMode = value; } }
	public void		SetCurrentHealth(float health)
	{
		float oldHealth = Health;
		Health = health;
		if (OnHealthChanged.ShouldCall())
		{
			ZS_OnChangeHealthHelper helper = ObjectPoolingSystem.GetInstance<ZS_OnChangeHealthHelper>();
			// Reported with no player, zero damage and an unknown damage type, since this is a
			// direct set rather than a hit.
			helper.Update(null, this, IsDead, ZS_Vector3.zero, 0, oldHealth, Health, EDamageType.Unknown, null, new OnHealthChangeInfo(EAttackType.Direct, false));
			OnHealthChanged.Call(helper);
			helper.Release();
		}
	}
	public bool		IsDead					{ get { return health <= 0; } }

	public float	ArmourPerc				{ get { return armour / maxArmour;  } }
	public float	Armour					{ get { return armour;  } }
	public float	MaxArmour				{ get { return maxArmour;  } }
	public void		ReplenishArmour()
	{
		float oldArmour = armour;
		armour = maxArmour;
		if (OnArmourChanged.ShouldCall())
		{
			ZS_OnChangeArmourHelper helper = ObjectPoolingSystem.GetInstance<ZS_OnChangeArmourHelper>();
			helper.Update(this, oldArmour, armour);
			OnArmourChanged.Call(helper);
			helper.Release();
		}

		ZS_DamageManager.Instance.ReplenishArmour(this);
	}

	protected override void	Awake()
	{
		base.Awake();

		// Start at full health; Awake runs before OnEnable, so effectManager is found before the
		// registration there.
		Health = maxHealth;

		effectManager = GetComponent<ZS_EffectsManager>();
	}
	protected void OnEnable()
	{
		if(effectManager != null)
		{
			effectManager.RegisterReceiver<Effects.ZS_IEffect_TakeDamage>(this);
		}
	}
	protected void OnDisable()
	{
		if (effectManager != null)
		{
			effectManager.UnregisterReceiver<Effects.ZS_IEffect_TakeDamage>(this);
		}
	}


	public void ApplyHealthModifier(float modifier)
	{
		// Divides out the old modifier to recover the base maximum before applying the new one:
		// base 100 with modifier 1.5 gives 150, and a later modifier 2 gives (150 / 1.5) * 2 =
		// 200. Current health keeps its percentage because SetMaxHealth gets no current value. A
		// later call divides by the stored modifier, so it is expected to be non-zero.
		SetMaxHealth((maxHealth / healthModifier) * modifier);
		healthModifier = modifier;
	}	
	protected override bool OnTakeDamage(ZS_ConnectedPlayerObject player, float damage, ZS_Vector3 direction, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
	{
		if(godMode)
		{
			return false;
		}

		// While armour remains and a modifier is set, the hit is handed to the modifier and the
		// modified damage is taken.
		if (armour > 0 && ApplyDamageModifier != null)
		{
			damage = ApplyDamageModifier(Health, damage);
		}

		// The base implementation does nothing; a target already dead at this point takes no
		// further change and reports no kill.
		base.OnTakeDamage(player, damage, direction, damageType, ownerObject, info);

		if (IsDead)
		{
			return false;
		}

		// Armour takes damageReduction of the hit off health, and loses damageDoneToArmour of what it takes, until it is gone.
		if (armour > 0 && damage > 0)
		{
			float oldArmour = armour;
			// With the defaults, a 40 hit on 20 armour absorbs min(30, 20) = 20, leaving 0 armour
			// and 20 damage for health; on 100 armour it absorbs 30, leaving 70 armour and 10
			// damage.
			float absorbed = Mathf.Min(damage * damageReduction, armour / damageDoneToArmour);
			armour = Mathf.Max(armour - absorbed * damageDoneToArmour, 0);
			damage -= absorbed;
			if (OnArmourChanged.ShouldCall())
			{
				ZS_OnChangeArmourHelper helper = ObjectPoolingSystem.GetInstance<ZS_OnChangeArmourHelper>();
				helper.Update(this, oldArmour, armour);
				OnArmourChanged.Call(helper);
				helper.Release();
			}
		}

		float oldHealth = health;
		Health = health - damage;
		// Read before listeners run, so the return value reflects this hit alone.
		bool killed = IsDead;


		// Passes the health actually lost after clamping, so overkill is not counted: 30 damage on
		// 10 health reports 10.
		OnDamageDone(player, oldHealth - Health);


		if (OnHealthChanged.ShouldCall())
		{
			ZS_OnChangeHealthHelper helper = ObjectPoolingSystem.GetInstance<ZS_OnChangeHealthHelper>();
			// The damage reported here is the amount left after armour, not the clamped loss.
			helper.Update(player, this, IsDead, direction, damage, oldHealth, health, damageType, ownerObject, info);
			OnHealthChanged.Call(helper);
			helper.Release();
		}

		return killed;
	}

	/// <summary>
	/// Empties armour and then health, raising each change, and reports the removal as a hit equal
	/// to all remaining health.
	/// </summary>
	public override void Remove()
	{
		base.Remove();
		
		if(armour > 0)
		{
			float oldArmour = armour;
			armour = 0;
			if (OnArmourChanged.ShouldCall())
			{
				ZS_OnChangeArmourHelper helper = ObjectPoolingSystem.GetInstance<ZS_OnChangeArmourHelper>();
				helper.Update(this, oldArmour, 0);
				OnArmourChanged.Call(helper);
				helper.Release();
			}
		}

		{
			float oldHealth = Health;
			Health = 0;
			if (OnHealthChanged.ShouldCall())
			{
				ZS_OnChangeHealthHelper helper = ObjectPoolingSystem.GetInstance<ZS_OnChangeHealthHelper>();
				helper.Update(null, this, true, ZS_Vector3.zero, oldHealth, oldHealth, 0, EDamageType.Unknown, null, new OnHealthChangeInfo(EAttackType.Direct, false));
				OnHealthChanged.Call(helper);
				helper.Release();
			}
		}
	}
	protected override void		OnTakeDamageNetworked(ZS_ConnectedPlayerObject player, float damage, float targetHealthPerc, bool affectArmour, float targetArmourPerc, ZS_Vector3 direction, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
	{
		if (affectArmour && armour > 0)
		{
			float oldArmour = armour;
			// Armour is set from the percentage received rather than worked out from damage, and
			// only when this target still has armour.
			float targetedArmour = MaxArmour * targetArmourPerc;
			armour = Mathf.Clamp(targetedArmour, 0, MaxArmour);

			if (OnArmourChanged.ShouldCall())
			{
				ZS_OnChangeArmourHelper helper = ObjectPoolingSystem.GetInstance<ZS_OnChangeArmourHelper>();
				helper.Update(this, oldArmour, armour);
				OnArmourChanged.Call(helper);
				helper.Release();
			}
		}

		base.OnTakeDamageNetworked(player, damage, targetHealthPerc, affectArmour, targetArmourPerc, direction, damageType, ownerObject, info);

		if (IsDead)
		{
			return;
		}

		float oldHealth = health;
		float newHealth = MaxHealth * targetHealthPerc;
		// Health only ever drops here: with a maximum of 200 and a target of 0.25, health goes to
		// 50, and from 80 the 30 lost is reported; a target above current health is ignored.
		if (oldHealth > newHealth)
		{
			Health = newHealth;
			OnDamageDone(player, oldHealth - newHealth);

			if(OnHealthChanged.ShouldCall())
			{
				ZS_OnChangeHealthHelper helper = ObjectPoolingSystem.GetInstance<ZS_OnChangeHealthHelper>();
				helper.Update(player, this, IsDead, direction, damage, oldHealth, newHealth, damageType, ownerObject, info);
				OnHealthChanged.Call(helper);
				helper.Release();
			}
		}
	}

	protected virtual void		OnDamageDone(ZS_ConnectedPlayerObject player, float damage)		{}

	protected override void		OnHeal(float healRate)
	{
		base.OnHeal(healRate);

		// Zero or negative healing changes nothing and raises nothing.
		if (healRate < 0)
		{
			return;
		}
		if (healRate == 0)
		{
			return;
		}

		float healthBeforeHeal = Health;
		Health += healRate;
		// Replaced by the gain actually made after clamping: 25 healing at 90 of 100 reports 10.
		healRate = Health - healthBeforeHeal;

		if (OnHealthChanged.ShouldCall())
		{
			ZS_OnChangeHealthHelper helper = ObjectPoolingSystem.GetInstance<ZS_OnChangeHealthHelper>();
			helper.Update(null, this, IsDead, ZS_Vector3.up, healRate, healthBeforeHeal, health, EDamageType.Unknown, null, new OnHealthChangeInfo(EAttackType.Buffered, false));
			OnHealthChanged.Call(helper);
			helper.Release();
		}
	}
	public bool		Unheal(float unhealRate)
	{
		// Lowers health through the clamping setter without raising OnHealthChanged; returns true
		// once health reaches zero.
		Health -= unhealRate;
		return Health == 0;
	}
	public void		SetMaxHealth(float newHealth, float currentHealth = 0)
	{
		float oldHealth = health;

		// A current value of zero means keep the health percentage, so 50 of 100 becomes 100 of
		// 200; this overload therefore cannot set health to zero.
		if(currentHealth == 0)
		{
			float healthPerc = HealthPerc;
			maxHealth.value = newHealth;

			health = maxHealth * healthPerc;
		}
		else
		{
			maxHealth.value = newHealth;
			Health = currentHealth;
		}

		// Only a real change is reported, with the ChangeHealth damage type.
		if (oldHealth != health && OnHealthChanged.ShouldCall())
		{
			ZS_OnChangeHealthHelper helper = ObjectPoolingSystem.GetInstance<ZS_OnChangeHealthHelper>();
			helper.Update(null, this, IsDead, ZS_Vector3.up, 0, oldHealth, health, EDamageType.ChangeHealth, null, new OnHealthChangeInfo(EAttackType.Direct, false));
			OnHealthChanged.Call(helper);
			helper.Release();
		}
	}
	public bool		IsMaxHealthSet { get { return maxHealth.IsSet; } }

	public void		SetCurrentHealth(float currentHealth, float currentArmour)
	{
		// Writes both fields as given, with no clamping and no notification.
		health = currentHealth;
		armour = currentArmour;
	}

	void Effects.ZS_IEffect_TakeDamage.TakeDamageFromEffect(ZS_ConnectedPlayerObject	player, float damage, EDamageType damageType, EAttackType	attackType, bool distributeReward)
	{
		// Effects hit with no direction or owner and the default modifiers of 1, through the same
		// TakeDamage path as other damage.
		TakeDamage(player, damage, ZS_Vector3.zero, damageType, null, attackType, distributeReward);
	}
}
