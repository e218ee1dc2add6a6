using Serialization;

/// <summary>
/// How a ranged float is turned into its whole step when written.
/// </summary>
public enum ERoundingMethod
{
	kNearest,
	kFloor,
	kCeil,
	/// <summary>Rounds up or down at random, weighted by the distance, so that on average the value is kept.</summary>
	kRandom,

	LIBRARY_DEFINED = kNearest,
}

/// <summary>
/// One interface both reads and writes a message: a message's OnParse calls the same Serialize
/// sequence either way, and the values are written from, or read into, the referenced fields.
/// Values are packed bit by bit; a given bit count keeps only that many low bits.
/// </summary>
public interface IMessageInterface
{
	bool IsReading { get; }
	bool IsWriting { get; }

	/// <summary>Returns false when the value doesn't fit in the bits (it is written cut down).</summary>
	bool Serialize(ref uint value, int bits, string name = null);
	bool Serialize(ref int value, int bits, string name = null);
	bool Serialize(ref byte value, int bits, string name = null);
	bool Serialize(ref ushort value, int bits, string name = null);

	void Serialize(ref bool value, string name = null);
	void Serialize(ref byte value, string name = null);
	void Serialize(ref sbyte value, string name = null);
	void Serialize(ref short value, string name = null);
	void Serialize(ref ushort value, string name = null);
	void Serialize(ref int value, string name = null);
	void Serialize(ref uint value, string name = null);
	void Serialize(ref long value, string name = null);
	void Serialize(ref ulong value, string name = null);
	void Serialize(ref float value, string name = null);
	void Serialize(ref double value, string name = null);
	void Serialize(ref string value, string name = null);
	/// <summary>SmallInt: one bit telling whether the value fits in 7 bits, then 7 or 32 bits.</summary>
	void Serialize(ref int value, SerializationType type, string name = null);
	void Serialize(ref byte value, SerializationType type, string name = null);

	/// <summary>A float between min and max in the given bits; values outside are clamped.</summary>
	void Serialize(ref float value, float min, float max, int bits, string name = null, ERoundingMethod rounding = ERoundingMethod.LIBRARY_DEFINED);
}
