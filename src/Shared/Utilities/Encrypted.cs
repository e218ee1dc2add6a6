using SerializationHelper;
using SerializationHelper.Datatypes;

/// <summary>
/// Values that are never held in memory as they are, so they can't simply be searched for and
/// changed there. Each is read back exactly as it was made.
/// </summary>
public static class Encrypted
{
	/// <summary>
	/// A float kept as its bits mixed with a key of its own. The default reads as 0.
	/// </summary>
	public struct Float32
	{
		private readonly uint m_Key;

		private readonly uint m_Value;

		public Float32(float value)
		{
			m_Key = (uint)KeyStream.NextSeed();
			m_Value = new Float32Bits { value = value }.bits ^ m_Key;
		}

		public static implicit operator float(Float32 encrypted)
		{
			return new Float32Bits { bits = encrypted.m_Value ^ encrypted.m_Key }.value;
		}
	}
}
