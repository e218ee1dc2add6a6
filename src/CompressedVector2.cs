/*
 * Stores a 2D vector as two shorts, scaled by 1, 10 or 100 to keep 0, 1 or 2 decimal places. Only
 * the shorts are serialized, so both ends need the same accuracy to read the same value.
 */
using UnityEngine;

public struct CompressedVector2
{
	private float multiply;

	private short x;

	private short y;

	public ZS_Vector2 v
	{
		get
		{
			return new ZS_Vector2(x / multiply, y / multiply);
		}
		set
		{
			// Example at accuracy 2: 1.234 scales to 123.4, which is stored as 123 and read back
			// as 1.23.
			ZS_Vector2 scaled = value * multiply;
			x = (short)Mathf.RoundToInt(scaled.x);
			y = (short)Mathf.RoundToInt(scaled.y);
		}
	}

	public CompressedVector2(int accuracy)
	{
		x = 0;
		y = 0;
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
	}
}
