/*
 * Defines the shared damage and healing entry points and the small value types they carry. A
 * ZS_HealthDelegate either owns health itself, when it is a ZS_Health, or forwards damage and
 * healing to the ZS_Health it resolves through TargetHealth, so several sub-objects can share one
 * pool of health. TakeDamage scales damage by the receiver's element type and its own
 * DamageModifier. It then hands the hit to ZS_DamageManager when an online session is connected,
 * or applies it at once through OnTakeDamage, and Heal splits the same way. The Networked methods
 * apply a given result locally.
 */
using System;
using UnityEngine;


/// <summary>
/// Carries the attack type and whether the reward is distributed along with a health change.
/// </summary>
public struct OnHealthChangeInfo
{
	public EAttackType attackType;
	public bool distribute;

	public OnHealthChangeInfo(EAttackType attackType, bool distribute)
	{
		this.attackType = attackType;
		this.distribute	= distribute;
	}
}

public struct ZS_DamageModifiers
{
	public float modCharacters;
	public float modBuildings;
	public float modCharactersBosses;
	public float modCharactersSpecials;

	/// <summary>
	/// Gives every category the same multiplier; a call with a single float picks this constructor
	/// over the optional-parameter one, since C# prefers a candidate that needs no default
	/// arguments.
	/// </summary>
	public ZS_DamageModifiers(float modifier)
	{
		modCharacters			= modifier;
		modBuildings			= modifier;
		modCharactersBosses		= modifier;
		modCharactersSpecials	= modifier;
	}
	public ZS_DamageModifiers(float modCharacters = 1, float modBuildings = 1, float modCharactersBosses = 1, float modCharactersSpecials = 1)
	{
		this.modCharacters			= modCharacters;
		this.modBuildings			= modBuildings;
		this.modCharactersBosses	= modCharactersBosses;
		this.modCharactersSpecials	= modCharactersSpecials;
	}
}

public class ZS_HealthDelegate : ZS_MonoBehaviour
{
	public GameObject			TargetGameObject		{ get { return TargetHealth ? TargetHealth.gameObject : gameObject; } }
	/// <summary>
	/// Resolution order: an assigned targetHealth is followed through its own TargetHealth. Failing
	/// that, with findParentTarget set, the nearest ZS_HealthDelegate above the parent is found and
	/// cached in targetHealth. Otherwise this object is the target if it is a ZS_Health, or null if
	/// not.
	/// </summary>
	public ZS_Health			TargetHealth			{ get { return (targetHealth != null) ? targetHealth.TargetHealth : (findParentTarget && transform.parent != null) ? (targetHealth = transform.parent.GetComponentInParent<ZS_HealthDelegate>()) ? targetHealth.TargetHealth : null : this as ZS_Health; } }
	/// <summary>
	/// A missing target counts as dead, and the exception is logged only while the object is active
	/// in the hierarchy.
	/// </summary>
	public bool					IsDeadBase				{ get { if (TargetHealth == null) { if(gameObject.activeInHierarchy) DebugWrapper.LogException("TargetHealth is null on this object " + UnityUtilities.GetFullName(this), this); return true; } return TargetHealth.IsDead; } }

	private float				damageModifier			= 1.0f;
	public float				DamageModifier			{ get { return damageModifier; } set { damageModifier = value; } }

	[Tooltip("This is used for objects that is made up of multiple sub objects, but all share the same health")]
	[ConditionalEnable("findParentTarget", false)]
	[SerializeField] private ZS_HealthDelegate	targetHealth;

	[SerializeField] private bool findParentTarget;

	protected virtual void		Awake()
	{
		// Clears a self-reference, since TargetHealth would otherwise follow targetHealth back to
		// itself without end.
		if(this == targetHealth)
		{
			Debug.LogWarning("targetHealth should not be assigned to itself");
			targetHealth = null;
		}
	}

	public bool		TakeDamage(			ZS_ConnectedPlayerObject	player,	float	damage,								ZS_Vector3 direction,	EDamageType	damageType,									GameObject ownerObject = null,	EAttackType	attackType = EAttackType.Direct,		bool distributeReward = false, float modifierCharacters = 1, float modifierBuildings = 1, float modifierBosses = 1)
	{
		// This overload leaves the special-character modifier at 1.
		return TakeDamage(player, damage, direction, damageType, new ZS_DamageModifiers(modifierCharacters, modifierBuildings, modifierBosses), ownerObject, attackType, distributeReward);
	}
	public bool		TakeDamage(			ZS_ConnectedPlayerObject	player, float	damage,												ZS_Vector3 direction,	EDamageType	damageType,				ZS_DamageModifiers	damageModifiers,	GameObject ownerObject = null,	EAttackType	attackType = EAttackType.Direct,	bool distributeReward = false)
	{
		// Zero or negative damage is dropped before any forwarding or network traffic.
		if(damage <= 0)
		{
			return false;
		}

		ZS_Health target = TargetHealth;
		if (target && target != this)
		{
			return target.TakeDamage(player, damage, direction, damageType, damageModifiers, ownerObject, attackType, distributeReward);
		}

		ZS_WorldElement characterControl = GetComponent<ZS_WorldElement>();
		if (characterControl != null)
		{
			switch (characterControl.ElementType())
			{
				case ZS_WorldElement.EElementType.Character:
					{
						// Characters take modCharacters, and specials or bosses take their own
						// modifier on top: 10 damage with modCharacters 2 and modCharactersBosses
						// 1.5 gives 30 against a boss. Objects without a ZS_WorldElement get no
						// type modifier; other element types throw.
						damage *= damageModifiers.	modCharacters;

						switch((characterControl as ZS_CharacterControl).CharacterType)
						{
							case ZS_CharacterControl.ECharacterType.Player:
								break;
							case ZS_CharacterControl.ECharacterType.ZombieNormal:
								break;
							case ZS_CharacterControl.ECharacterType.ZombieSpecial:
								damage *= damageModifiers.modCharactersSpecials;
								break;
							case ZS_CharacterControl.ECharacterType.ZombieBoss:
								damage *= damageModifiers.modCharactersBosses;
								break;
							default:
								DebugWrapper.LogException("Unknown character type");
								break;
						}
					}
					break;
				case ZS_WorldElement.EElementType.Building:
					{
						damage *= damageModifiers.modBuildings;
					}
					break;
				default:
					throw new NotImplementedException();
			}
		}


		PlatformIntegration_Matchmaking multi = PlatformIntegrationBase.Matchmaking;
		// The receiver's own DamageModifier is applied after the type modifiers, on both the
		// online and offline paths.
		damage *= DamageModifier;

		if (multi.IsConnected && multi.IsOnline)
		{
			// Online, only the host sends a hit that has no player; other peers return false for
			// it.
			if (player == null && multi.AreWeHost == false)
			{
				return false;
			}

			return ZS_DamageManager.Instance.TakeDamage(this as ZS_Health, player, damage, direction, damageType, ownerObject, attackType, distributeReward);
		}
		else
		{
			return OnTakeDamage(player, damage, direction, damageType, ownerObject, new OnHealthChangeInfo(attackType, distributeReward));
		}
	}
	public void		TakeDamageNetworked(ZS_ConnectedPlayerObject player, float damage,													ZS_Vector3 direction, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
	{
		ZS_Health target = TargetHealth;
		if (target != null)
		{
			// Applies damage straight to the target's OnTakeDamage, with no modifiers or network
			// routing.
			target.OnTakeDamage(player, damage, direction, damageType, ownerObject, info);
		}
		else
		{
			DebugWrapper.LogException("There is no TargetHealth");
		}
	}
	public void		TakeDamageNetworked(ZS_ConnectedPlayerObject player, float damage, float targetHealthPerc, bool affectArmour, float targetArmourPerc, ZS_Vector3 direction, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
	{
		// Only non-zero directions are normalised.
		if (direction.sqrMagnitude != 0)
		{
			direction.Normalize();
		}

		
		ZS_Health target = TargetHealth;
		if(target && target != this)
		{
			// A redirect is logged as unexpected, but the call is still forwarded.
			DebugWrapper.LogException("targetHealth should be null", this);
			target.TakeDamageNetworked(player, damage, targetHealthPerc, affectArmour, targetArmourPerc, direction, damageType, ownerObject, info);
		}
		else
		{
			OnTakeDamageNetworked(player, damage, targetHealthPerc, affectArmour, targetArmourPerc, direction, damageType, ownerObject, info);
		}
	}

	protected virtual void OnTakeDamageNetworked(ZS_ConnectedPlayerObject player, float damage, float targetHealthPerc, bool affectArmour, float targetArmourPerc, ZS_Vector3 direction, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)		{ }
	protected virtual bool		OnTakeDamage(		ZS_ConnectedPlayerObject player, float damage,


							ZS_Vector3 direction, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)		{ return false; }
	/// <summary>
	/// True when there is no separate target; otherwise the assigned targetHealth gives the answer.
	/// </summary>
	public virtual bool		CanTakeDamage(		ZS_CharacterControl character)			{ ZS_Health target = TargetHealth; return !target || target == this || targetHealth.CanTakeDamage(character); }

	public virtual void		Remove()				{ }

	public void		Heal(float healRate)
	{
		ZS_Health target = TargetHealth;
		if (target && target != this)
		{
			target.Heal(healRate);
		}
		else
		{
			PlatformIntegration_Matchmaking multi = PlatformIntegrationBase.Matchmaking;
			// Online healing goes through ZS_DamageManager; offline it is applied at once.
			if (multi.IsConnected && multi.IsOnline)
			{
				ZS_DamageManager.Instance.Heal(this as ZS_Health, healRate);
			}
			else
			{
				OnHeal(healRate);
			}
		}
	}
	public void		HealNetworked(float healRate)
	{
		ZS_Health target = TargetHealth;
		if (target && target != this)
		{
			// Logged as unexpected, but still forwarded to the target's Heal.
			Debug.LogError("targetHealth should be null", this);
			target.Heal(healRate);
		}
		else
		{
			OnHeal(healRate);
		}
	}

	protected virtual void OnHeal(float healRate)			{ }
}
