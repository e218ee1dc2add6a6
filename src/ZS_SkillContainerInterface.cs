/*
 * Wraps a ZS_SkillContainer together with one class id so callers read skill levels only for that
 * class.
 */
using UnityEngine;

public class ZS_SkillContainerInterface
{
	private ZS_SkillContainer container;

	private int classID;

	public ZS_SkillContainer Container => container;

	public int ClassID
	{
		get
		{
			return classID;
		}
		set
		{
			classID = value;
		}
	}

	/// <summary>
	/// ClassID can be changed later, which points this wrapper at another class of the same
	/// container.
	/// </summary>
	public ZS_SkillContainerInterface(ZS_SkillContainer container, int classID)
	{
		this.container = container;
		this.classID = classID;
	}

	/// <summary>
	/// Logs and returns 0 when the container or skill is null, and returns 0 without logging for a
	/// skill that belongs to a different class.
	/// </summary>
	public int GetLevel(ZS_SkillBase skill)
	{
		if (container == null)
		{
			DebugWrapper.LogException("No valid container has been assigned", DebugWrapper.ErrorSeverity.Low);
			return 0;
		}
		if (skill == null)
		{
			DebugWrapper.LogException("No valid skill has been provided", DebugWrapper.ErrorSeverity.Low);
			return 0;
		}
		if (skill.ClassId != classID)
		{
			return 0;
		}
		return container.GetLevel(skill);
	}
}
