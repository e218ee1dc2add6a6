using System;
using UnityEngine;

/// <summary>
/// The weapon a player starts with through the starting-weapon skill: the skill's level picks the
/// weapon, level 1 the first one.
/// </summary>
[Serializable]
public struct ZS_Skill_StartingWeaponHelper
{
	[SerializeField] private ZS_SkillBase skill;
	[SerializeField] private ZS_WeaponBase[] weaponPerLevel;

	bool isInitialised;

	/// <summary>
	/// The parameter only selects this constructor; the default struct is not initialised, which is
	/// logged on use.
	/// </summary>
	public ZS_Skill_StartingWeaponHelper(bool a)
	{
		isInitialised = true;
		skill = null;
		weaponPerLevel = null;
	}

	/// <summary>
	/// Null while the skill is not learnt; levels past the list give its last weapon.
	/// </summary>
	public ZS_WeaponBase Value(PlayerIdentity owner)
	{
		if (isInitialised == false)
		{
			DebugWrapper.LogException("Not initialised, call the proper constructor");
		}

		if (skill == null || weaponPerLevel == null || weaponPerLevel.Length == 0
			|| SingletonBase<ZS_ServerManagment>.Instance == null)
		{
			return null;
		}

		int level = SingletonBase<ZS_ServerManagment>.Instance.GetSkillContainer(owner).GetLevel(skill);
		if (level <= 0)
		{
			return null;
		}
		return weaponPerLevel[Mathf.Min(level, weaponPerLevel.Length) - 1];
	}
}
