/*
 * A Range element is one option in a group of elements sharing an Id: SetIndex gives it its place
 * in that group, and ChangeValue turns on only the element whose index equals the value.
 */
using System;
using UnityEngine;

public class ZS_CustomizatorRange : ZS_CustomizatorBase
{
	private int index;

	public override ZS_CustomizatorParent.Type GetCustomType()
	{
		return ZS_CustomizatorParent.Type.Range;
	}

	public override int GetValue()
	{
		return index;
	}

	public override void ChangeValue(int value)
	{
		base.gameObject.SetActive(value == index);
		base.ChangeValue(value);
	}

	internal void SetIndex(int value)
	{
		index = value;
	}
}
