using UnityEngine;

public static partial class RandWrapper
{
	/// <summary>
	/// One clip of a non-empty audio collection.
	/// </summary>
	public static AudioClip Random(AudioCollection collection)
	{
		return collection[RandomExclusive(0, collection.Length)];
	}
}
