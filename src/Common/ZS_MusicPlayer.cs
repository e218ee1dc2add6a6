using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the music through its audio source at the music volume, which the pause menu lowers and
/// restores. Its shuffle is also used wherever a list needs a random order.
/// </summary>
public class ZS_MusicPlayer : ZS_MonoBehaviour
{
	private static float sCurrentVolume = 1f;
	private static readonly List<ZS_MusicPlayer> sPlayers = new List<ZS_MusicPlayer>();

	[SerializeField]
	protected AudioSource audioSource;

	public static float CurrentVolume => sCurrentVolume;

	public static void SetVolume(float volume)
	{
		sCurrentVolume = volume;
		foreach (ZS_MusicPlayer player in sPlayers)
		{
			player.audioSource.volume = volume;
		}
	}

	/// <summary>
	/// Shuffles the list in place (Fisher-Yates), every order equally likely.
	/// </summary>
	public static void RandomizeList<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; --i)
		{
			int j = Random.Range(0, i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}

	protected void OnEnable()
	{
		sPlayers.Add(this);
		audioSource.volume = sCurrentVolume;
	}

	protected void OnDisable()
	{
		sPlayers.Remove(this);
	}
}
