/// <summary>
/// A player of the online platform, by the platform's account id. The default value (id 0) is the
/// invalid identity.
/// </summary>
[System.Serializable]
public struct PlayerIdentity : System.IEquatable<PlayerIdentity>
{
	public static readonly PlayerIdentity kInvalidPlayerIdentity = new PlayerIdentity(0);

	public ulong id;

	public PlayerIdentity(ulong id)
	{
		this.id = id;
	}

	public bool IsValid { get { return id != 0; } }

	public bool IsInvalid { get { return id == 0; } }

	/// <summary>The player running this game.</summary>
	public bool IsCurrent { get { return IsValid && id == PlatformService.PlatformAccount.PlayerId; } }

	/// <summary>The host of the lobby we are in.</summary>
	public bool IsHost { get { return IsValid && this == PlatformIntegrationBase.Matchmaking.HostPlayerIdentity; } }

	public void Parse(IMessageInterface parser)
	{
		parser.Serialize(ref id, "PlayerIdentity");
	}

	public bool Equals(PlayerIdentity other)
	{
		return id == other.id;
	}

	public override bool Equals(object obj)
	{
		return obj is PlayerIdentity && Equals((PlayerIdentity)obj);
	}

	public override int GetHashCode()
	{
		return id.GetHashCode();
	}

	public static bool operator ==(PlayerIdentity a, PlayerIdentity b)
	{
		return a.id == b.id;
	}

	public static bool operator !=(PlayerIdentity a, PlayerIdentity b)
	{
		return a.id != b.id;
	}

	public override string ToString()
	{
		return id.ToString();
	}
}
