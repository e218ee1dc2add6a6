using System;
using System.Text;
using Serialization;

/// <summary>
/// The serialisation shared by MessageInterfaceReader and MessageInterfaceWriter: every value comes
/// down to a number of bits, which the reader takes from a buffer and the writer appends to one.
/// Bits are stored lowest first.
/// </summary>
public abstract class MessageInterface : PooledObject, IMessageInterface
{
	private const int kSmallIntBits = 7;
	private const int kStringLengthBits = 16;

	private static readonly Random sRandom = new Random();

	public abstract bool IsReading { get; }

	public bool IsWriting { get { return !IsReading; } }

	/// <summary>Writes the low bits of value, or reads them into value.</summary>
	protected abstract void SerializeBits(ref ulong value, int bits);

	/// <summary>Bit value of the given bits in a buffer, lowest bit first.</summary>
	public static ulong ReadBits(byte[] data, int bitOffset, int bits)
	{
		ulong value = 0;
		for (int i = 0; i < bits; ++i)
		{
			int bit = bitOffset + i;
			if ((data[bit >> 3] & (1 << (bit & 7))) != 0)
			{
				value |= 1UL << i;
			}
		}

		return value;
	}

	private static ulong Mask(int bits)
	{
		return bits >= 64 ? ulong.MaxValue : (1UL << bits) - 1;
	}

	private bool SerializeUnsigned(ref ulong value, int bits)
	{
		bool fits = (value & ~Mask(bits)) == 0;
		ulong raw = value & Mask(bits);
		SerializeBits(ref raw, bits);
		if (IsReading)
		{
			value = raw;
		}

		return fits || IsReading;
	}

	public bool Serialize(ref uint value, int bits, string name = null)
	{
		ulong raw = value;
		bool fits = SerializeUnsigned(ref raw, bits);
		value = (uint)raw;
		return fits;
	}

	/// <summary>Negative values don't fit in a bit count: only 0 to 2^bits - 1 are kept.</summary>
	public bool Serialize(ref int value, int bits, string name = null)
	{
		ulong raw = (ulong)(long)value;
		bool fits = SerializeUnsigned(ref raw, bits);
		value = (int)raw;
		return fits;
	}

	public bool Serialize(ref byte value, int bits, string name = null)
	{
		ulong raw = value;
		bool fits = SerializeUnsigned(ref raw, bits);
		value = (byte)raw;
		return fits;
	}

	public bool Serialize(ref ushort value, int bits, string name = null)
	{
		ulong raw = value;
		bool fits = SerializeUnsigned(ref raw, bits);
		value = (ushort)raw;
		return fits;
	}

	public void Serialize(ref bool value, string name = null)
	{
		ulong raw = value ? 1UL : 0UL;
		SerializeBits(ref raw, 1);
		value = raw != 0;
	}

	public void Serialize(ref byte value, string name = null)
	{
		Serialize(ref value, 8, name);
	}

	public void Serialize(ref sbyte value, string name = null)
	{
		ulong raw = (byte)value;
		SerializeBits(ref raw, 8);
		value = (sbyte)(byte)raw;
	}

	public void Serialize(ref short value, string name = null)
	{
		ulong raw = (ushort)value;
		SerializeBits(ref raw, 16);
		value = (short)(ushort)raw;
	}

	public void Serialize(ref ushort value, string name = null)
	{
		Serialize(ref value, 16, name);
	}

	public void Serialize(ref int value, string name = null)
	{
		ulong raw = (uint)value;
		SerializeBits(ref raw, 32);
		value = (int)(uint)raw;
	}

	public void Serialize(ref uint value, string name = null)
	{
		Serialize(ref value, 32, name);
	}

	public void Serialize(ref long value, string name = null)
	{
		ulong raw = (ulong)value;
		SerializeBits(ref raw, 64);
		value = (long)raw;
	}

	public void Serialize(ref ulong value, string name = null)
	{
		SerializeBits(ref value, 64);
	}

	public void Serialize(ref float value, string name = null)
	{
		ulong raw = (uint)BitConverter.SingleToInt32Bits(value);
		SerializeBits(ref raw, 32);
		value = BitConverter.Int32BitsToSingle((int)(uint)raw);
	}

	public void Serialize(ref double value, string name = null)
	{
		ulong raw = (ulong)BitConverter.DoubleToInt64Bits(value);
		SerializeBits(ref raw, 64);
		value = BitConverter.Int64BitsToDouble((long)raw);
	}

	/// <summary>A 16-bit byte count, then the UTF-8 bytes; null is written as empty.</summary>
	public void Serialize(ref string value, string name = null)
	{
		byte[] bytes = IsWriting ? Encoding.UTF8.GetBytes(value ?? string.Empty) : null;
		ulong length = IsWriting ? (ulong)bytes.Length : 0;
		SerializeBits(ref length, kStringLengthBits);
		if (IsReading)
		{
			bytes = new byte[length];
		}

		for (int i = 0; i < bytes.Length; ++i)
		{
			ulong raw = bytes[i];
			SerializeBits(ref raw, 8);
			bytes[i] = (byte)raw;
		}

		if (IsReading)
		{
			value = Encoding.UTF8.GetString(bytes);
		}
	}

	public void Serialize(ref int value, SerializationType type, string name = null)
	{
		if (type == SerializationType.Full)
		{
			Serialize(ref value, name);
			return;
		}

		bool small = value >= 0 && value < (1 << kSmallIntBits);
		Serialize(ref small, name);
		if (small)
		{
			Serialize(ref value, kSmallIntBits, name);
		}
		else
		{
			Serialize(ref value, name);
		}
	}

	public void Serialize(ref byte value, SerializationType type, string name = null)
	{
		int wide = value;
		Serialize(ref wide, type, name);
		value = (byte)wide;
	}

	public void Serialize(ref float value, float min, float max, int bits, string name = null, ERoundingMethod rounding = ERoundingMethod.LIBRARY_DEFINED)
	{
		ulong steps = Mask(bits);
		ulong raw = 0;
		if (IsWriting)
		{
			double scaled = (Math.Clamp(value, min, max) - min) / (max - min) * steps;
			switch (rounding)
			{
			case ERoundingMethod.kFloor:
				scaled = Math.Floor(scaled);
				break;
			case ERoundingMethod.kCeil:
				scaled = Math.Ceiling(scaled);
				break;
			case ERoundingMethod.kRandom:
				double floor = Math.Floor(scaled);
				scaled = sRandom.NextDouble() < scaled - floor ? floor + 1 : floor;
				break;
			default:
				scaled = Math.Round(scaled);
				break;
			}

			raw = Math.Min((ulong)scaled, steps);
		}

		SerializeBits(ref raw, bits);
		if (IsReading)
		{
			value = (float)(min + (max - min) * ((double)raw / steps));
		}
	}
}
