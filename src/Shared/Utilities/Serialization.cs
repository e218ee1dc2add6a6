namespace Serialization
{
	/// <summary>
	/// How a message field is written: Default at its full width, SmallInt in as few bytes as its
	/// value needs.
	/// </summary>
	public enum SerializationType
	{
		Default,
		SmallInt,
	}
}
