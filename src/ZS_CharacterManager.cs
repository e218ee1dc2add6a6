/*
 * Keeps a registry of live characters grouped by faction, reached through static methods on the
 * singleton. Characters are added and removed explicitly, and queries return a copy of a faction's
 * list, the nearest member of a faction, or the nearest character of any faction hostile to a
 * given one. When no instance exists, every method does nothing and returns an empty or null
 * result.
 */
using System;
using System.Collections.Generic;

public class ZS_CharacterManager : Singleton<ZS_CharacterManager>
{
	public static void RegisterCharacter(ZS_CharacterControl character)
	{
		ZS_CharacterManager instance = ZS_CharacterManager.Instance;
		if (instance == null)
		{
			return;
		}
		ZS_EFaction getFaction = character.GetFaction;
		List<ZS_CharacterControl> list;
		// Lists are created the first time a faction registers; registering the same character
		// twice has no effect.
		if (!instance.characterList.TryGetValue(getFaction, out list))
		{
			list = new List<ZS_CharacterControl>();
			instance.characterList[getFaction] = list;
		}
		if (!list.Contains(character))
		{
			list.Add(character);
		}
	}

	public static void UnregisterCharacter(ZS_CharacterControl character)
	{
		ZS_CharacterManager instance = ZS_CharacterManager.Instance;
		if (instance == null)
		{
			return;
		}
		List<ZS_CharacterControl> list;
		// The list is found by the character's current faction, so only that faction's list is
		// searched.
		if (instance.characterList.TryGetValue(character.GetFaction, out list))
		{
			list.Remove(character);
		}
	}

	public static ZS_CharacterControl[] GetCharacters(ZS_EFaction faction)
	{
		ZS_CharacterManager instance = ZS_CharacterManager.Instance;
		if (instance == null)
		{
			return new ZS_CharacterControl[0];
		}
		List<ZS_CharacterControl> list;
		if (instance.characterList.TryGetValue(faction, out list))
		{
			// Returns a copy, so callers may keep or change it without touching the registry.
			return list.ToArray();
		}
		return new ZS_CharacterControl[0];
	}

	public static ZS_CharacterControl GetClosestCharacter(ZS_EFaction faction, ZS_Vector3 position, bool allowDead = false)
	{
		ZS_CharacterControl result = null;
		float closestSqrDistance = float.MaxValue;
		ZS_CharacterManager instance = ZS_CharacterManager.Instance;
		if (instance != null)
		{
			List<ZS_CharacterControl> list;
			if (instance.characterList.TryGetValue(faction, out list))
			{
				foreach (ZS_CharacterControl character in list)
				{
					// Rechecks the faction because the list was chosen by the faction each
					// character had when it registered.
					if (character.GetFaction == faction && (allowDead || !character.Health.IsDead))
					{
						// Squared distances rank characters the same way as real distances and
						// need no square root; on a tie the first one found wins.
						float sqrMagnitude = (character.transform.position - position).sqrMagnitude;
						if (sqrMagnitude < closestSqrDistance)
						{
							result = character;
							closestSqrDistance = sqrMagnitude;
						}
					}
				}
			}
		}
		return result;
	}

	public static ZS_CharacterControl GetClosestEnemy(ZS_EFaction faction, ZS_Vector3 position, bool allowDead = false)
	{
		ZS_CharacterControl result = null;
		float num = float.MaxValue;
		ZS_CharacterManager instance = ZS_CharacterManager.Instance;
		if (instance != null)
		{
			foreach (KeyValuePair<ZS_EFaction, List<ZS_CharacterControl>> keyValuePair in instance.characterList)
			{
				// Only lists whose faction is hostile to the given one are searched; the result is
				// null when none holds a suitable character.
				if (ZS_FactionManager.Attitude(keyValuePair.Key, faction) == ZS_EFactionAttitude.Hostile)
				{
					foreach (ZS_CharacterControl character in keyValuePair.Value)
					{
						if (allowDead || !character.Health.IsDead)
						{
							float magnitude = (character.transform.position - position).magnitude;
							if (magnitude < num)
							{
								result = character;
								num = magnitude;
							}
						}
					}
				}
			}
		}
		return result;
	}

	private Dictionary<ZS_EFaction, List<ZS_CharacterControl>> characterList = new Dictionary<ZS_EFaction, List<ZS_CharacterControl>>();
}
