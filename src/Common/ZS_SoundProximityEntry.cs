using UnityEngine;

/// <summary>
/// A group of sounds of which ZS_SoundProximityManager keeps only the MaxCount closest playing.
/// Sources share a group by referencing the same asset.
/// </summary>
[CreateAssetMenu(fileName = "sound_proximity.asset", menuName = "Audio/Sound Proximity Entry")]
public class ZS_SoundProximityEntry : ScriptableObject
{
	[SerializeField]
	private int maxCount = 1;
	public int MaxCount => maxCount;
}
