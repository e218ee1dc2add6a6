/*
 * Stores a 3D vector as three shorts, scaled by 1, 10 or 100 to keep 0, 1 or 2 decimal places, and
 * serializes only the shorts. The == and != operators compare the stored shorts alone.
 */
using UnityEngine;

public struct CompressedVector3
{
	private float multiply;

	private short x;

	private short y;

	private short z;

	public ZS_Vector3 v
	{
		get
		{
			return new ZS_Vector3(x / multiply, y / multiply, z / multiply);
		}
		set
		{
			// The short range limits what can be stored, for example -327.68 to 327.67 per
			// component at accuracy 2.
			ZS_Vector3 scaled = value * multiply;
			x = (short)Mathf.RoundToInt(scaled.x);
			y = (short)Mathf.RoundToInt(scaled.y);
			z = (short)Mathf.RoundToInt(scaled.z);
		}
	}

	public CompressedVector3(int accuracy)
	{
		x = 0;
		y = 0;
		z = 0;
		switch (accuracy)
		{
		case 0:
			multiply = 1f;
			break;
		case 1:
			multiply = 10f;
			break;
		case 2:
			multiply = 100f;
			break;
		default:
			throw new System.NotImplementedException($"accuracy of {accuracy} is not determined");
		}
	}

	public void Parse(IMessageInterface parser)
	{
		parser.Serialize(ref x, "x");
		parser.Serialize(ref y, "y");
		parser.Serialize(ref z, "z");
	}

	/// <summary>
	/// Only the raw shorts are compared and multiply is ignored. Equals and GetHashCode use the
	/// default struct comparison over all fields, multiply included.
	/// </summary>
	public static bool operator ==(CompressedVector3 lhs, CompressedVector3 rhs)
	{
		return lhs.x == rhs.x && lhs.y == rhs.y && lhs.z == rhs.z;
	}

	public static bool operator !=(CompressedVector3 lhs, CompressedVector3 rhs)
	{
		return lhs.x != rhs.x || lhs.y != rhs.y || lhs.z != rhs.z;
	}

	public override bool Equals(object obj)
	{
		return base.Equals(obj);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
}
