public partial class ZS_GameManagerServer {
public class XPChangedMessage : InstancedGameMessage
{
	public PlayerIdentity Player;
	/// <summary>
	/// The player's running XP total, so the handler replaces its stored XP instead of adding to
	/// it.
	/// </summary>
	public float XP;
	
	public XPChangedMessage() : base(EInstancedGameMessages.GameManager_XPChanged)
	{
	}
	
	public void Set(PlayerIdentity player, float xp)
	{
		Player = player;
		XP = xp;
	}

	protected override void OnParse(IMessageInterface parser)
	{
		base.OnParse(parser);
		
		Player.Parse(parser);
		// Serialized after Player, in the same order on both ends.
		parser.Serialize(ref XP, nameof(XP));
	}
}
}
