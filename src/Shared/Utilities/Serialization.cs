namespace Serialization
{
	/// <summary>
	/// How a message's integer is packed: SmallInt in fewer bytes when the value is small, Full
	/// at its whole width.
	/// </summary>
	public enum SerializationType
	{
		SmallInt,
		Full,
	}
}
