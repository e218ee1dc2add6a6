/*
 * Stores a float that lies between a minimum and a maximum as a 1, 2 or 4 byte unsigned fraction
 * of that range, and serializes only that integer. The setter clamps the value, turns it into a
 * fraction of the range and scales it to the chosen width; the getter reverses those steps. The
 * byte count given to the constructor fixes the width for every access, and any other count throws
 * on each read, write or parse.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public struct CompressedFloatRanged
{
	/// <summary>
	/// The three wrappers share offset zero, so only the one that matches byteCount holds a
	/// meaningful value.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	private struct Data
	{
		public struct Data8
		{
			public byte data;
		}

		public struct Data16
		{
			public ushort data;
		}

		public struct Data32
		{
			public uint data;
		}

		[FieldOffset(0)]
		public Data8 data8;

		[FieldOffset(0)]
		public Data16 data16;

		[FieldOffset(0)]
		public Data32 data32;
	}

	private byte byteCount;

	private float minValue;

	private float maxValue;

	private Data data;

	public float Value
	{
		get
		{
			float percent = default(float);
			switch (byteCount)
			{
			case 1:
				// Example with a range of 0 to 10: a stored byte of 128 gives a fraction of about
				// 0.502, which reads back as about 5.02.
				percent = data.data8.data / 255f;
				break;
			case 2:
				percent = data.data16.data / 65535f;
				break;
			case 4:
				percent = (float)data.data32.data / 4.2949673E+09f;
				break;
			default:
				throw new ArgumentException("Incorrect byte count");
			}
			return UnityUtilities.ApplyPercentage(percent, minValue, maxValue);
		}
		set
		{
			// Out-of-range input is logged and clamped rather than rejected, which keeps the
			// stored fraction between 0 and 1.
			if (value < minValue)
			{
				DebugWrapper.LogException($"Value is too small {value} < {minValue}");
				value = minValue;
			}
			else if (value > maxValue)
			{
				DebugWrapper.LogException($"Value is too big {value} > {maxValue}");
				value = maxValue;
			}
			float percent = UnityUtilities.CalculatePercentage(value, minValue, maxValue);
			switch (byteCount)
			{
			case 1:
				data.data8.data = (byte)Mathf.RoundToInt(255f * percent);
				break;
			case 2:
				data.data16.data = (ushort)Mathf.RoundToInt(65535f * percent);
				break;
			case 4:
				// The multiplication is done in double because a float cannot hold uint.MaxValue
				// exactly.
				data.data32.data = (uint)Math.Round((double)uint.MaxValue * percent);
				break;
			default:
				throw new ArgumentException("Incorrect byte count");
			}
		}
	}

	public CompressedFloatRanged(int byteCount, float minValue, float maxValue)
	{
		this.byteCount = (byte)byteCount;
		this.minValue = minValue;
		this.maxValue = maxValue;
		data = default(Data);
	}

	public void Parse(IMessageInterface parser)
	{
		Parse(parser, "CompressedFloatRange");
	}

	/// <summary>
	/// The id names the field for the serializer; the one-argument overload passes a fixed id.
	/// </summary>
	public void Parse(IMessageInterface parser, string id)
	{
		switch (byteCount)
		{
		case 1:
			parser.Serialize(ref data.data8.data, id);
			break;
		case 2:
			parser.Serialize(ref data.data16.data, id);
			break;
		case 4:
			parser.Serialize(ref data.data32.data, id);
			break;
		default:
			throw new ArgumentException("Incorrect byte count");
		}
	}
}
