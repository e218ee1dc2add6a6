/*
 * A Toggle element stores its value as its own GameObject's active state: 1 turns it on, and any
 * other value turns it off.
 */
using UnityEngine;

public class ZS_CustomizatorToggle : ZS_CustomizatorBase
{
	private bool isOn
	{
		get
		{
			return base.gameObject.activeSelf;
		}
		set
		{
			base.gameObject.SetActive(value);
		}
	}

	public override ZS_CustomizatorParent.Type GetCustomType()
	{
		return ZS_CustomizatorParent.Type.Toggle;
	}

	protected override void Awake()
	{
		base.Awake();
		// Applying the starting state at load informs dependent elements of whether this toggle is
		// on.
		ChangeValue(base.gameObject.activeSelf ? 1 : 0);
	}

	public override int GetValue()
	{
		if (!isOn)
		{
			return 0;
		}
		return 1;
	}

	public override void ChangeValue(int value)
	{
		isOn = value == 1;
		base.ChangeValue(value);
	}
}
