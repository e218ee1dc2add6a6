/*
 * Tracks per-class experience and unlocked skill levels for the player, works out levels and skill
 * points from XP, and saves and loads this state. Experience lives in a dictionary of class
 * records keyed by class id, and unlocked skills live in a list of skill/level pairs. Point totals
 * come from the per-level costs supplied by ZS_SkillManager.GetXPForLevel, and what PointsUsed
 * charges is checked against them. The encrypted file is laid out by SaveInternal and read back
 * field by field in the same order by LoadInternal, which then repairs or resets data that breaks
 * the skill rules. Load looks for the new save path first and, if it only finds the old one, calls
 * Save so the data is written to the new path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ZS_SkillContainer
{
	/// <summary>
	/// Upper bound on class ids; ValidateClassID enforces the same limit with the literal 10.
	/// </summary>
	private const int kMaxClasses = 10;

	/// <summary>
	/// Format version, stored in the header above the encrypted flag bit: (2 &lt;&lt; 1) | 1 gives
	/// 5, which is kFullVersion.
	/// </summary>
	private const int kVersion = 2;

	private const int kIsEncrypted = 1;

	private const int kFullVersion = 5;

	/// <summary>
	/// Passed to EncryptSerialiser together with the player id; SaveInternal and LoadInternal use
	/// the same literal, so both must change together.
	/// </summary>
	private const long kKey = 20200806L;

	[Serializable]
	private class UnlockedSkill
	{
		/// <summary>
		/// Resolved through ZS_SkillManager.GetSkill when loading, and compared by reference
		/// everywhere else.
		/// </summary>
		public ZS_SkillBase skill;

		/// <summary>
		/// Zero counts as not unlocked in IsUnlocked; Upgrade starts a new entry at 1.
		/// </summary>
		public int level;
	}

	private class Class
	{
		/// <summary>
		/// Kept as a float so fractional gains add up, but it is floored wherever points or levels
		/// are derived and when written by SaveInternal, so 12.7 is saved as 12.
		/// </summary>
		public float xp;
	}

	public enum SaveState
	{
		Success = 0,
		DiskFull = 1,
		UnknownFail = 2
	}

	private enum ELoadState
	{
		Ok = 0,
		Unknown = 1,
		Corrupt = 2,
		InvalidUser = 3,
		NotEncrypted = 4,
		Empty = 5
	}

	private List<UnlockedSkill> skills = new List<UnlockedSkill>();

	private Dictionary<int, Class> classes = new Dictionary<int, Class>();

	/// <summary>
	/// Queried from PlatformIntegration on every access, unlike the cached full paths below.
	/// </summary>
	private static string SavePathFolderNew => PlatformIntegration.Instance.GetUserFolderNew();

	private static string SavePathFile
	{
		get
		{
			// Developer and release builds use different file names so they keep separate saves;
			// any other build type throws ArgumentException.
			switch (UnityUtilities.BuildType())
			{
			case EBuildType.Developer:
				return "skill_dev.save";
			case EBuildType.Release:
				return "skill.save";
			default:
				throw new ArgumentException();
			}
		}
	}

	private static string sSavePathFullNew;

	private static string SavePathFullNew
	{
		get
		{
			// Built on first use and cached, so a later change of user folder is not picked up.
			if (sSavePathFullNew == null)
			{
				sSavePathFullNew = Path.Combine(SavePathFolderNew, SavePathFile);
			}
			return sSavePathFullNew;
		}
	}

	private static string SavePathFolderOld => PlatformIntegration.Instance.GetUserFolderOld();

	private static string sSavePathFullOld;

	/// <summary>
	/// Read only by Load, which falls back to it when no file exists at the new path.
	/// </summary>
	private static string SavePathFullOld
	{
		get
		{
			if (sSavePathFullOld == null)
			{
				sSavePathFullOld = Path.Combine(SavePathFolderOld, SavePathFile);
			}
			return sSavePathFullOld;
		}
	}

	/// <summary>
	/// Returns null for ids outside 0–9; otherwise it creates an empty record on first access.
	/// Read-only queries such as GetLevel or GetFreePoints therefore add dictionary entries, which
	/// then show up in saves and totals.
	/// </summary>
	private Class GetClass(int classID)
	{
		if (!ValidateClassID(classID))
		{
			return null;
		}
		if (!classes.TryGetValue(classID, out var value))
		{
			value = (classes[classID] = new Class());
		}
		return value;
	}

	/// <summary>
	/// True only when the skill is below its MaxLevel and the class has at least SkillCost free
	/// points; a skill that is not yet unlocked counts as level 0.
	/// </summary>
	public bool CanBeUpgraded(ZS_SkillBase baseSkill)
	{
		int level = 0;
		UnlockedSkill unlockedSkill = GetUnlockedSkill(baseSkill);
		if (unlockedSkill != null)
		{
			level = unlockedSkill.level;
		}
		if (level >= baseSkill.MaxLevel)
		{
			return false;
		}
		return GetFreePoints(baseSkill.ClassId) >= baseSkill.SkillCost;
	}

	public bool IsMaxLevel(ZS_SkillBase baseSkill)
	{
		int result = 0;
		UnlockedSkill unlockedSkill = GetUnlockedSkill(baseSkill);
		if (unlockedSkill != null)
		{
			result = unlockedSkill.level;
		}
		return result >= baseSkill.MaxLevel;
	}

	private UnlockedSkill GetUnlockedSkill(ZS_SkillBase baseSkill)
	{
		foreach (UnlockedSkill skill in skills)
		{
			if (skill.skill == baseSkill)
			{
				return skill;
			}
		}
		return null;
	}

	private bool ValidateClassID(int classID)
	{
		return classID >= 0 && classID < 10;
	}

	/// <summary>
	/// Adds XP and clamps it to the XP needed for every level the class's skills can use, so extra
	/// gains past that cap are discarded.
	/// </summary>
	public void XPGained(int classID, float count)
	{
		if (!ValidateClassID(classID))
		{
			DebugWrapper.LogException($"Out of bounds class id passed in {classID}", DebugWrapper.ErrorSeverity.Medium);
			return;
		}
		Class classData = GetClass(classID);
		if (classData != null)
		{
			classData.xp += count;
			int maxXP = CalculateMaxXP(classID);
			if (classData.xp > (float)maxXP)
			{
				classData.xp = maxXP;
			}
		}
	}

	/// <summary>
	/// Walks backwards so RemoveAt does not skip the element that moves into the freed index, then
	/// hands the container to ZS_SkillManager.UnlockDefaultSkills.
	/// </summary>
	public void ResetSkills(int classID)
	{
		for (int i = skills.Count - 1; i >= 0; i--)
		{
			if (skills[i].skill.ClassId == classID)
			{
				skills.RemoveAt(i);
			}
		}
		ZS_SkillManager.UnlockDefaultSkills(this);
	}

	public void ResetXP(int classID)
	{
		Class classData = GetClass(classID);
		if (classData != null)
		{
			classData.xp = 0f;
		}
	}

	/// <summary>
	/// Does not check points or MaxLevel; callers should gate on CanBeUpgraded. An existing entry
	/// is raised by one, otherwise a new entry at level 1 is added.
	/// </summary>
	public void Upgrade(ZS_SkillBase skill)
	{
		foreach (UnlockedSkill unlocked in skills)
		{
			if (unlocked.skill == skill)
			{
				unlocked.level++;
				return;
			}
		}
		UnlockedSkill item = new UnlockedSkill
		{
			skill = skill,
			level = 1
		};
		skills.Add(item);
	}

	/// <summary>
	/// Turns exceptions from SaveInternal into an alert for the player: an IOException whose
	/// HResult is 112 maps to the disk-full message, and anything else is logged and maps to the
	/// unknown-reason message.
	/// </summary>
	public void Save()
	{
		SaveState saveState;
		try
		{
			SaveInternal();
			saveState = SaveState.Success;
		}
		catch (IOException ex)
		{
			if (ex.HResult == 112)
			{
				saveState = SaveState.DiskFull;
			}
			else
			{
				DebugWrapper.LogException("Failed to save the skill data due to this error\n" + ex);
				saveState = SaveState.UnknownFail;
			}
		}
		catch (Exception exception)
		{
			DebugWrapper.LogException("Failed to save the skill data due to this error\n" + exception);
			saveState = SaveState.UnknownFail;
		}
		if (saveState == SaveState.Success)
		{
			return;
		}
		string localisationKey;
		switch (saveState)
		{
		case SaveState.DiskFull:
			localisationKey = "UI.ERROR.DISK_FULL";
			break;
		case SaveState.UnknownFail:
			localisationKey = "UI.ERROR.UNKNOWN_REASON";
			break;
		case SaveState.Success:
			DebugWrapper.LogException("Unexpected state", DebugWrapper.ErrorSeverity.Low);
			localisationKey = "UI.ERROR.UNKNOWN_REASON";
			break;
		default:
			DebugWrapper.LogException("Unimplemented", DebugWrapper.ErrorSeverity.Low);
			localisationKey = "UI.ERROR.UNKNOWN_REASON";
			break;
		}
		AlertManager.Show(LocalisationManager.GetLocalisationParsed("UI.ERROR"), LocalisationManager.GetLocalisationParsed("UI.ERROR.FAILED_TO_SAVE") + "\n" + LocalisationManager.GetLocalisationParsed(localisationKey));
	}

	/// <summary>
	/// Layout: raw header int, player id, class count, player id, then per class (id, floored xp,
	/// player id), then skill count, player id, then per skill (skill id, level, class id, player
	/// id). LoadInternal reads fields in exactly this order, so any change here must be mirrored
	/// there.
	/// </summary>
	public void SaveInternal()
	{
		PlayerIdentity pID = PlatformIntegration.Instance.GetPlayerID();
		EncryptSerialiser encryptSerialiser = new EncryptSerialiser(pID.id, 20200806L, true);
		// Same value as kFullVersion: version 2 shifted left one bit, with the low bit marking the
		// file as encrypted.
		encryptSerialiser.WriteInt32Raw(5);
		encryptSerialiser.WriteUInt64(pID.id);
		encryptSerialiser.WriteInt32(classes.Count);
		encryptSerialiser.WriteUInt64(pID.id);
		foreach (KeyValuePair<int, Class> entry in classes)
		{
			encryptSerialiser.WriteInt32(Mathf.FloorToInt(entry.Key));
			encryptSerialiser.WriteInt32(Mathf.FloorToInt(entry.Value.xp));
			encryptSerialiser.WriteUInt64(pID.id);
		}
		encryptSerialiser.WriteInt32(skills.Count);
		encryptSerialiser.WriteUInt64(pID.id);
		// Shuffles the in-memory list itself, not a copy, so the order of skills changes on every
		// save.
		ZS_MusicPlayer.RandomizeList(skills);
		foreach (UnlockedSkill skill in skills)
		{
			int id = skill.skill.Id;
			encryptSerialiser.WriteInt32(id);
			encryptSerialiser.WriteInt32(skill.level);
			encryptSerialiser.WriteInt32(skill.skill.ClassId);
			encryptSerialiser.WriteUInt64(pID.id);
		}
		Write(SavePathFolderNew, SavePathFullNew, encryptSerialiser.Data());
	}

	public static void Write(string folder, string file, byte[] data)
	{
		Debug.Log("Saving byte[] to " + file);
		if (!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
		string tempFile = file + ".temp";
		if (File.Exists(tempFile))
		{
			File.Delete(tempFile);
		}
		FileStream fileStream = File.OpenWrite(tempFile);
		fileStream.Write(data, 0, data.Length);
		fileStream.Flush();
		fileStream.Close();
		fileStream.Dispose();
		File.Copy(tempFile, file, overwrite: true);
		if (File.Exists(tempFile))
		{
			File.Delete(tempFile);
		}
	}

	/// <summary>
	/// Same temp-then-copy sequence as the byte overload, writing the characters through a text
	/// writer.
	/// </summary>
	public static void Write(string folder, string file, char[] data)
	{
		Debug.Log("Saving char[] to " + file);
		if (!Directory.Exists(folder))
		{
			Directory.CreateDirectory(folder);
		}
		string tempFile = file + ".temp";
		if (File.Exists(tempFile))
		{
			File.Delete(tempFile);
		}
		StreamWriter streamWriter = File.CreateText(tempFile);
		streamWriter.Write(data);
		streamWriter.Flush();
		streamWriter.Close();
		streamWriter.Dispose();
		File.Copy(tempFile, file, overwrite: true);
		if (File.Exists(tempFile))
		{
			File.Delete(tempFile);
		}
	}

	/// <summary>
	/// One method both reads and writes, depending on parser.IsReading. Each Serialize call in the
	/// reading branch must match its writing counterpart in order, name and numeric argument.
	/// Unlike the file format, XP goes through here as a float.
	/// </summary>
	public void Parse(IMessageInterface parser)
	{
		if (parser.IsReading)
		{
			int count = 0;
			parser.Serialize(ref count, 4, "count");
			// Reading replaces the in-memory classes; ids are stored directly without the 0–9
			// check that GetClass applies.
			classes.Clear();
			for (int i = 0; i < count; i++)
			{
				int classID = 0;
				float xpValue = 0f;
				parser.Serialize(ref classID, 4, "classID");
				parser.Serialize(ref xpValue, "xpValue");
				Class classData = new Class();
				classData.xp = xpValue;
				classes[classID] = classData;
			}
		}
		else
		{
			int count = classes.Count;
			parser.Serialize(ref count, 4, "count");
			foreach (KeyValuePair<int, Class> entry in classes)
			{
				int classID = entry.Key;
				float xpValue = entry.Value.xp;
				parser.Serialize(ref classID, 4, "classID");
				parser.Serialize(ref xpValue, "xpValue");
			}
		}
		if (parser.IsReading)
		{
			int count = 0;
			parser.Serialize(ref count, 8, "count");
			skills.Clear();
			for (int i = 0; i < count; i++)
			{
				int skillID = 0;
				int skillLevel = 0;
				int classID = 0;
				parser.Serialize(ref skillID, 8, "skillID");
				parser.Serialize(ref skillLevel, 4, "skillLevel");
				parser.Serialize(ref classID, 4, "classID");
				UnlockedSkill unlockedSkill = new UnlockedSkill();
				unlockedSkill.level = skillLevel;
				// Unknown class/skill pairs are logged and dropped rather than kept as null
				// entries.
				unlockedSkill.skill = ZS_SkillManager.GetSkill(classID, skillID);
				if (unlockedSkill.skill == null)
				{
					DebugWrapper.LogException($"Unable to read the given class/skill combo {classID}:{skillID}", DebugWrapper.ErrorSeverity.Medium);
				}
				else
				{
					skills.Add(unlockedSkill);
				}
			}
			return;
		}
		int skillCount = skills.Count;
		parser.Serialize(ref skillCount, 8, "count");
		foreach (UnlockedSkill skill in skills)
		{
			int skillID = skill.skill.Id;
			int skillLevel = skill.level;
			int classID = skill.skill.ClassId;
			parser.Serialize(ref skillID, 8, "skillID");
			parser.Serialize(ref skillLevel, 4, "skillLevel");
			parser.Serialize(ref classID, 4, "classID");
		}
	}

	/// <summary>
	/// Returns false without any alert when neither the new nor the old file exists. Failures are
	/// shown to the player with a reset notice.
	/// </summary>
	public bool Load()
	{
		bool migrate = false;
		string path;
		if (File.Exists(SavePathFullNew))
		{
			path = SavePathFullNew;
		}
		else
		{
			if (!File.Exists(SavePathFullOld))
			{
				return false;
			}
			path = SavePathFullOld;
			migrate = true;
		}
		ELoadState loadState;
		try
		{
			loadState = LoadInternal(path);
		}
		catch (ArgumentException ex)
		{
			// An ArgumentException from loading is reported as an empty file; any other exception
			// is reported as an unknown failure.
			DebugWrapper.LogException(ex);
			loadState = ELoadState.Empty;
		}
		catch (Exception exception)
		{
			DebugWrapper.LogException(exception);
			loadState = ELoadState.Unknown;
		}
		if (loadState != ELoadState.Ok)
		{
			string localisationKey = null;
			switch (loadState)
			{
			case ELoadState.Empty:
				localisationKey = "UI.ERROR.FAILED_TO_LOAD_LEVEL_INFO.EMPY";
				break;
			case ELoadState.Corrupt:
				localisationKey = "UI.ERROR.FAILED_TO_LOAD_LEVEL_INFO.CORRUPT";
				break;
			case ELoadState.InvalidUser:
				localisationKey = "UI.ERROR.FAILED_TO_LOAD_LEVEL_INFO.INVALID_USER";
				break;
			case ELoadState.NotEncrypted:
				localisationKey = "UI.ERROR.FAILED_TO_LOAD_LEVEL_INFO.NOT_ENCRYPTED";
				break;
			case ELoadState.Unknown:
				localisationKey = "UI.ERROR.UNKNOWN_REASON";
				break;
			}
			if (localisationKey != null)
			{
				string message = LocalisationManager.GetLocalisationParsed("UI.ERROR.FAILED_TO_LOAD") + "\n" + LocalisationManager.GetLocalisationParsed(localisationKey) + "\n" + LocalisationManager.GetLocalisationParsed("UI.ERROR.LEVEL_INFO.RESET");
				AlertManager.Show(LocalisationManager.GetLocalisationParsed("UI.ERROR"), message);
			}
		}
		// Runs whatever the load result, so the new path receives whatever state LoadInternal left
		// in memory.
		if (migrate)
		{
			Save();
		}
		return loadState == ELoadState.Ok;
	}

	/// <summary>
	/// Clears both collections first, so an early Corrupt or InvalidUser return leaves them partly
	/// filled up to the failing field.
	/// </summary>
	private ELoadState LoadInternal(string path)
	{
		classes.Clear();
		skills.Clear();
		PlayerIdentity pID = PlatformIntegration.Instance.GetPlayerID();
		EncryptSerialiser encryptSerialiser = new EncryptSerialiser(File.ReadAllBytes(path), pID.id, 20200806L, true);
		int version = encryptSerialiser.ReadInt32Raw();
		Debug.Log($"version={version}");
		// The low bit is the encrypted flag; when it is clear this only logs, and loading carries
		// on.
		if ((version & 1) != 1)
		{
			DebugWrapper.LogException("The given save file is not allowed to be loaded as it's not encrypted but it has to be", DebugWrapper.ErrorSeverity.Medium);
		}
		// Strips the flag bit, so the header 5 becomes version 2.
		version >>= 1;
		bool success = false;
		// The id is compared before success is checked, so a failed read whose value differs from
		// the player id is reported as InvalidUser rather than Corrupt.
		if (encryptSerialiser.ReadUInt64(ref success) != pID.id)
		{
			DebugWrapper.LogException("The given save file was made for a different user", DebugWrapper.ErrorSeverity.Critical);
			return ELoadState.InvalidUser;
		}
		if (!success)
		{
			DebugWrapper.LogException("Failed to read the user id, not valid", DebugWrapper.ErrorSeverity.Critical);
			return ELoadState.Corrupt;
		}
		int classCount = encryptSerialiser.ReadInt32(ref success);
		if (!success)
		{
			DebugWrapper.LogException("Failed to read the xpCount, not valid", DebugWrapper.ErrorSeverity.Critical);
			return ELoadState.Corrupt;
		}
		// Version 2 and later files put a copy of the player id after each count and record, and
		// each copy is checked as it is read.
		if (version >= 2)
		{
			ulong check = encryptSerialiser.ReadUInt64(ref success);
			if (!success || check != pID.id)
			{
				DebugWrapper.LogException("Sanity check failed", DebugWrapper.ErrorSeverity.Critical);
				return ELoadState.Corrupt;
			}
		}
		for (int i = 0; i < classCount; i++)
		{
			int classID = encryptSerialiser.ReadInt32(ref success);
			if (!success)
			{
				DebugWrapper.LogException("Failed to read the class id, not valid", DebugWrapper.ErrorSeverity.Critical);
				return ELoadState.Corrupt;
			}
			int xpValue = encryptSerialiser.ReadInt32(ref success);
			if (!success)
			{
				DebugWrapper.LogException("Failed to read the xpValue, not valid", DebugWrapper.ErrorSeverity.Critical);
				return ELoadState.Corrupt;
			}
			if (version >= 2)
			{
				ulong check = encryptSerialiser.ReadUInt64(ref success);
				if (!success || check != pID.id)
				{
					DebugWrapper.LogException("Sanity check failed", DebugWrapper.ErrorSeverity.Critical);
					return ELoadState.Corrupt;
				}
			}
			// Class ids outside 0–9 are logged and skipped; XP is read as a whole number because
			// SaveInternal floors it.
			Class classData = GetClass(classID);
			if (classData == null)
			{
				DebugWrapper.LogException($"The read class id is incorrect {classID}", DebugWrapper.ErrorSeverity.Medium);
			}
			else
			{
				classData.xp = xpValue;
			}
		}
		int skillCount = encryptSerialiser.ReadInt32(ref success);
		if (!success)
		{
			DebugWrapper.LogException("Failed to read the skills count, not valid", DebugWrapper.ErrorSeverity.Critical);
			return ELoadState.Corrupt;
		}
		if (version >= 2)
		{
			ulong check = encryptSerialiser.ReadUInt64(ref success);
			if (!success || check != pID.id)
			{
				DebugWrapper.LogException("Sanity check failed", DebugWrapper.ErrorSeverity.Critical);
				return ELoadState.Corrupt;
			}
		}
		// Grows capacity once before the loop when the stored count is larger.
		if (skills.Capacity < skillCount)
		{
			skills.Capacity = skillCount;
		}
		for (int j = 0; j < skillCount; j++)
		{
			int skillID = encryptSerialiser.ReadInt32(ref success);
			if (!success)
			{
				DebugWrapper.LogException("Failed to read the skill id, not valid", DebugWrapper.ErrorSeverity.Critical);
				return ELoadState.Corrupt;
			}
			int level = encryptSerialiser.ReadInt32(ref success);
			if (!success)
			{
				DebugWrapper.LogException("Failed to read the skill level, not valid", DebugWrapper.ErrorSeverity.Critical);
				return ELoadState.Corrupt;
			}
			int classID = encryptSerialiser.ReadInt32(ref success);
			if (!success)
			{
				DebugWrapper.LogException("Failed to read the class id for skill, not valid", DebugWrapper.ErrorSeverity.Critical);
				return ELoadState.Corrupt;
			}
			if (version >= 2)
			{
				ulong check = encryptSerialiser.ReadUInt64(ref success);
				if (!success || check != pID.id)
				{
					DebugWrapper.LogException("Sanity check failed", DebugWrapper.ErrorSeverity.Critical);
					return ELoadState.Corrupt;
				}
			}
			// GetSkill may return null here; such entries are removed in the repair pass below.
			UnlockedSkill item = new UnlockedSkill
			{
				skill = ZS_SkillManager.GetSkill(classID, skillID),
				level = level
			};
			skills.Add(item);
		}
		bool skillsModified = false;
		// Repair pass: removes entries with no matching skill (stepping k back so the shifted
		// element is not skipped) and clamps levels above MaxLevel.
		for (int k = 0; k < skills.Count; k++)
		{
			UnlockedSkill unlockedSkill = skills[k];
			if (unlockedSkill.skill == null)
			{
				DebugWrapper.LogException("The provided skill does not exist", DebugWrapper.ErrorSeverity.Medium);
				skills.RemoveAt(k);
				k--;
				skillsModified = true;
			}
			else if (unlockedSkill.level > unlockedSkill.skill.MaxLevel)
			{
				DebugWrapper.LogException($"The given skill level is at {unlockedSkill.level}, but max is {unlockedSkill.skill.MaxLevel}, skill is {unlockedSkill.skill.SkillNameKey}", DebugWrapper.ErrorSeverity.Critical);
				unlockedSkill.level = unlockedSkill.skill.MaxLevel;
				skillsModified = true;
			}
		}
		bool classReset = false;
		skillCount = skills.Count;
		// At most one class is reset here: the first unlocked non-base skill whose dependencies
		// are not met resets its class, and the break also prevents further reads from a list that
		// ResetSkills has just changed.
		for (int l = 0; l < skillCount; l++)
		{
			ZS_SkillBase skill = skills[l].skill;
			if (!skill.IsBaseSkill && skill.IsUnlocked(this) && !skill.AreDependenciesMet(this))
			{
				ResetSkills(skill.ClassId);
				classReset = true;
				break;
			}
		}
		// Clamps XP to the class cap and resets the first class that spends more points than its
		// XP grants. For example, 3 points earned with a non-base skill at level 2 costing 2 means
		// 3 < 4, so that class is reset and the loop stops.
		foreach (KeyValuePair<int, Class> entry in classes)
		{
			int maxXP = CalculateMaxXP(entry.Key);
			if (entry.Value.xp > (float)maxXP)
			{
				entry.Value.xp = maxXP;
			}
			int points = CountSkillPoints(Mathf.FloorToInt(entry.Value.xp));
			int pointsUsed = PointsUsed(entry.Key);
			if (points < pointsUsed)
			{
				ResetSkills(entry.Key);
				DebugWrapper.LogException("Clearing skills, there are more skills used than there are points available", DebugWrapper.ErrorSeverity.Critical);
				classReset = true;
				break;
			}
		}
		// A class reset warning takes priority over the milder skills-modified warning, so only
		// one of the two is shown.
		if (classReset)
		{
			AlertManager.Show(LocalisationManager.GetLocalisationParsed("UI.WARNING"), LocalisationManager.GetLocalisationParsed("UI.WARNING.LOAD_LEVEL_INFO.CLASS_RESET"));
		}
		else if (skillsModified)
		{
			AlertManager.Show(LocalisationManager.GetLocalisationParsed("UI.WARNING"), LocalisationManager.GetLocalisationParsed("UI.WARNING.LOAD_LEVEL_INFO.SKILL_MODIFIED"));
		}
		return ELoadState.Ok;
	}

	/// <summary>
	/// A base skill's first level costs nothing, so level 3 at cost 1 charges 2 points, while a
	/// non-base skill at level 2 and cost 2 charges 4.
	/// </summary>
	private int PointsUsed(int classID)
	{
		int points = 0;
		foreach (UnlockedSkill skill in skills)
		{
			if (skill.skill.ClassId != classID)
			{
				continue;
			}
			if (skill.skill.IsBaseSkill)
			{
				if (skill.level > 1)
				{
					points += (skill.level - 1) * skill.skill.SkillCost;
				}
			}
			else
			{
				points += skill.level * skill.skill.SkillCost;
			}
		}
		return points;
	}

	public bool IsUnlocked(ZS_SkillBase skill)
	{
		foreach (UnlockedSkill unlocked in skills)
		{
			if (unlocked.skill == skill && unlocked.level > 0)
			{
				return true;
			}
		}
		return false;
	}

	public int GetLevel(int classID)
	{
		Class classData = GetClass(classID);
		if (classData != null)
		{
			return GetLevelForXP(Mathf.FloorToInt(classData.xp));
		}
		return 0;
	}

	public int GetLevel(ZS_SkillBase skill)
	{
		UnlockedSkill unlockedSkill = GetUnlockedSkill(skill);
		if (unlockedSkill != null)
		{
			return unlockedSkill.level;
		}
		return 0;
	}

	/// <summary>
	/// Free points are the points earned from floored XP minus PointsUsed; a negative result is
	/// logged and reported as 0.
	/// </summary>
	public int GetFreePoints(int classID)
	{
		Class classData = GetClass(classID);
		if (classData != null)
		{
			int points = CountSkillPoints(Mathf.FloorToInt(classData.xp));
			int pointsUsed = PointsUsed(classID);
			int freePoints = points - pointsUsed;
			if (freePoints < 0)
			{
				DebugWrapper.LogException($"Bad tracking, there are less skill points available than we've spent, xp={classData.xp}, points={points}, pointsUsed={pointsUsed}", DebugWrapper.ErrorSeverity.Low);
				freePoints = 0;
			}
			return freePoints;
		}
		return 0;
	}

	/// <summary>
	/// Returns the XP gathered inside the current level, not the total.
	/// </summary>
	public int GetXP(int classID)
	{
		return GetXPLeft(GetTotalXP(classID));
	}

	public int GetTotalXP(int classID)
	{
		Class classData = GetClass(classID);
		int total = 0;
		if (classData != null)
		{
			total = Mathf.FloorToInt(classData.xp);
		}
		return total;
	}

	/// <summary>
	/// Sums levels only over classes that have a record, including the empty ones GetClass creates
	/// on access.
	/// </summary>
	public int GetTotalLevels()
	{
		int levels = 0;
		foreach (KeyValuePair<int, Class> entry in classes)
		{
			levels += GetLevelForXP(Mathf.FloorToInt(entry.Value.xp));
		}
		return levels;
	}

	public int GetTotalXP()
	{
		int total = 0;
		foreach (KeyValuePair<int, Class> entry in classes)
		{
			total += Mathf.FloorToInt(entry.Value.xp);
		}
		return total;
	}

	/// <summary>
	/// Subtracts the cumulative threshold of the current level from xp. If the per-level costs were
	/// 100, 150 and 200, then xp 260 gives level 2 with a threshold of 250, so 10 is returned.
	/// </summary>
	public static int GetXPLeft(int xp)
	{
		int levelXP = GetXPForLevel(GetLevelForXP(Mathf.FloorToInt(xp)));
		return xp - levelXP;
	}

	/// <summary>
	/// The cap is the cumulative XP needed to reach the total number of upgradeable levels in the
	/// class.
	/// </summary>
	private static int CalculateMaxXP(int classID)
	{
		return GetXPForLevel(CalculateMaxLevels(ZS_SkillManager.GetClassSkills(classID)));
	}

	/// <summary>
	/// Base skills add MaxLevel - 1 because their first level is not paid for, which matches
	/// PointsUsed.
	/// </summary>
	public static int CalculateMaxLevels(ZS_SkillBase[] skills)
	{
		int levels = 0;
		foreach (ZS_SkillBase skillBase in skills)
		{
			if (skillBase.IsBaseSkill)
			{
				levels += skillBase.MaxLevel - 1;
			}
			else
			{
				levels += skillBase.MaxLevel;
			}
		}
		return levels;
	}

	/// <summary>
	/// Adds per-level costs until the running total exceeds xp, counting the levels fully paid for.
	/// With costs 100, 150 and 200 and xp 260, the totals are 100, 250 and then 450, giving 2. It
	/// throws if a running total is not positive, since the loop would otherwise never end.
	/// </summary>
	public static int CountSkillPoints(int xp)
	{
		int xpCounted = 0;
		int points = 0;
		while (true)
		{
			xpCounted += GetXPForLevelInternal(points);
			if (xpCounted <= 0)
			{
				throw new Exception("xpCounted is equal or less than 0, this will result in endless loops");
			}
			if (xp < xpCounted)
			{
				break;
			}
			points++;
		}
		return points;
	}

	/// <summary>
	/// Cumulative XP needed to reach level, summing the costs of indices 0 to level - 1; level 0
	/// gives 0.
	/// </summary>
	public static int GetXPForLevel(int level)
	{
		int total = 0;
		for (int i = 0; i < level; i++)
		{
			total += GetXPForLevelInternal(i);
		}
		return total;
	}

	/// <summary>
	/// Cost of the single step into level, so level 1 maps to cost index 0.
	/// </summary>
	public static int GetXPForLevelIndividual(int level)
	{
		return GetXPForLevelInternal(level - 1);
	}

	/// <summary>
	/// Levels and skill points are the same count, so this delegates to CountSkillPoints.
	/// </summary>
	public static int GetLevelForXP(int xp)
	{
		return CountSkillPoints(xp);
	}

	private static int GetXPForLevelInternal(int level)
	{
		return ZS_SkillManager.GetXPForLevel(level);
	}
}
