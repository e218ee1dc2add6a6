/*
 * Two serializable records of a user's last choices: difficulty and map, plus either play mode or
 * character.
 */
using System;

[Serializable]
public struct UserDataLast
{
	public ZS_LevelInformation.Difficulty difficulty;
	public int map;
	public LeaderboardManager.EGamePlayMode playMode;
}

[Serializable]
public struct UserData
{
	public ZS_LevelInformation.Difficulty lastSelectedDifficulty;
	public int lastSelectedCharacter;
	public int lastSelectedMap;
}
