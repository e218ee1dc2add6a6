/*
 * Holds a list of masks, each a prefab bundle with its own offset, rotation and scale multiplier.
 * Given a probability, it returns a random mask, or null when the roll fails.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "MaskContainer.asset", menuName = "ZombieSurvival/Masks")]
public class ZS_MaskContainer : SharedScriptableObject
{
	[Serializable]
	public class Mask
	{
		public Vector3 offset;

		public Vector3 rotation;

		public float scaleMultiplier;

		public BundledObject<ZS_PoolObject> bundle;
	}

	[SerializeField]
	private Mask[] masks;

	public Mask GetRandomMask(float chance)
	{
		// Example: a chance of 0.25 yields a mask on roughly a quarter of calls, and each entry is
		// equally likely.
		if (RandWrapper.Random(0f, 1f) <= chance)
		{
			int num = RandWrapper.RandomExclusive(0, masks.Length);
			return masks[num];
		}
		return null;
	}
}
