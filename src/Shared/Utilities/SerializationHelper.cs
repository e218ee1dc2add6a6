using System;
using System.Runtime.InteropServices;

namespace SerializationHelper
{
	/// <summary>
	/// Pseudo-random bytes from a 64-bit seed (xorshift64*): the same seed always gives the same
	/// bytes, which is what mixing values in and out again needs.
	/// </summary>
	public struct KeyStream
	{
		private ulong m_State;

		public KeyStream(ulong seed)
		{
			// xorshift never leaves a zero state, so zero is swapped for a fixed odd seed.
			m_State = seed != 0UL ? seed : 0x9E3779B97F4A7C15UL;
		}

		public byte NextByte()
		{
			m_State ^= m_State >> 12;
			m_State ^= m_State << 25;
			m_State ^= m_State >> 27;
			return (byte)((m_State * 0x2545F4914F6CDD1DUL) >> 56);
		}

		/// <summary>
		/// A fresh random seed.
		/// </summary>
		public static ulong NextSeed()
		{
			return (ulong)Random.Shared.NextInt64(long.MinValue, long.MaxValue);
		}
	}
}

namespace SerializationHelper.Datatypes
{
	/// <summary>
	/// A float and its 32 bits in the same place, to read one as the other.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct Float32Bits
	{
		[FieldOffset(0)]
		public float value;

		[FieldOffset(0)]
		public uint bits;
	}
}
