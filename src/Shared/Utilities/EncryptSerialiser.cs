using System;
using System.Collections.Generic;
using SerializationHelper;

/// <summary>
/// A save file format bound to one user. Values are little-endian; raw values are stored as they
/// are, and every other byte is mixed with a key stream seeded from the user id and the file's
/// key, so a file only reads back for the user and key it was written with. Values are read in
/// the order they were written.
/// </summary>
public class EncryptSerialiser
{
	private readonly List<byte> m_Written;

	private readonly byte[] m_Data;

	private int m_Position;

	private readonly bool m_Encrypted;

	private KeyStream m_KeyStream;

	/// <summary>
	/// Starts an empty file to write.
	/// </summary>
	public EncryptSerialiser(ulong userId, long key, bool encrypted)
	{
		m_Written = new List<byte>();
		m_Encrypted = encrypted;
		m_KeyStream = new KeyStream(Seed(userId, key));
	}

	/// <summary>
	/// Reads a file's bytes.
	/// </summary>
	public EncryptSerialiser(byte[] data, ulong userId, long key, bool encrypted)
	{
		m_Data = data;
		m_Encrypted = encrypted;
		m_KeyStream = new KeyStream(Seed(userId, key));
	}

	private static ulong Seed(ulong userId, long key)
	{
		return userId * 0x9E3779B97F4A7C15UL ^ (ulong)key;
	}

	public byte[] Data()
	{
		return m_Written.ToArray();
	}

	public void WriteInt32Raw(int value)
	{
		Write((uint)value, 4, false);
	}

	public void WriteInt32(int value)
	{
		Write((uint)value, 4, m_Encrypted);
	}

	public void WriteUInt64(ulong value)
	{
		Write(value, 8, m_Encrypted);
	}

	/// <summary>
	/// Throws an ArgumentException when the data is shorter than the value, e.g. an empty file.
	/// </summary>
	public int ReadInt32Raw()
	{
		ulong value;
		if (!Read(4, false, out value))
		{
			throw new ArgumentException("The data ends before the raw value");
		}
		return (int)value;
	}

	/// <summary>
	/// success is false, and 0 returned, when the data ends before the value.
	/// </summary>
	public int ReadInt32(ref bool success)
	{
		ulong value;
		success = Read(4, m_Encrypted, out value);
		return (int)value;
	}

	public ulong ReadUInt64(ref bool success)
	{
		ulong value;
		success = Read(8, m_Encrypted, out value);
		return value;
	}

	private void Write(ulong value, int byteCount, bool mix)
	{
		for (int i = 0; i < byteCount; i++)
		{
			byte b = (byte)(value >> (8 * i));
			m_Written.Add(mix ? (byte)(b ^ m_KeyStream.NextByte()) : b);
		}
	}

	private bool Read(int byteCount, bool mix, out ulong value)
	{
		value = 0UL;
		if (m_Position + byteCount > m_Data.Length)
		{
			m_Position = m_Data.Length;
			return false;
		}
		for (int i = 0; i < byteCount; i++)
		{
			byte b = m_Data[m_Position++];
			if (mix)
			{
				b ^= m_KeyStream.NextByte();
			}
			value |= (ulong)b << (8 * i);
		}
		return true;
	}
}
