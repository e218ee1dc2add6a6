using System.IO;

/// <summary>
/// Reads a value into a field in place, e.g. reader.Read(ref pair.floor), taking as many bytes
/// as the field's type holds.
/// </summary>
public static class BinaryReaderExtensions
{
	public static void Read(this BinaryReader reader, ref byte value)
	{
		value = reader.ReadByte();
	}

	public static void Read(this BinaryReader reader, ref short value)
	{
		value = reader.ReadInt16();
	}
}
