/// <summary>
/// Faction attitudes and factions; their zero defaults are Neutral and Zombie.
/// </summary>
public enum ZS_EFactionAttitude
{
    Neutral,
    Hostile,
    Friendly
}

public enum ZS_EFaction
{
    Zombie,
    Human,
    Nature,
    None,
}
