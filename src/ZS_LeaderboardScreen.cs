/*
 * Data types for a server list: a sortable-column enum, a sort-direction enum, and a serializable
 * ServerInformation row whose fields match the LobbySorting columns, plus serverId.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

[Serializable]
public enum LobbySorting
{
	Protection,
	ServerName,
	MapName,
	Difficulty,
	Wave,
	PlayerCount,
	Region
}

public enum LobbySortingMode
{
	NoSorting,
	Ascending,
	Descending
}

[Serializable]
public struct ServerInformation
{
	public bool isProtected;
	public string serverName;
	public string mapName;
	public ZS_LevelInformation.Difficulty difficulty;
	public int currentWave;
	public int playerCount;
	public PlatformIntegration.ERegion region;
	public ulong serverId;
}
