public partial class ZS_GameManagerServer
{
    /// <summary>
    /// Carries one player's absolute death total; the handler overwrites the stored count with
    /// Deaths rather than adding to it.
    /// </summary>
    public class DeathCountChangedMessage : InstancedGameMessage
    {
        public PlayerIdentity Player;
        public int Deaths;

        public DeathCountChangedMessage() : base(EInstancedGameMessages.GameManager_DeathCountChanged)
        {
        }

        public void Set(PlayerIdentity player, int deaths)
        {
            Player = player;
            Deaths = deaths;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            // Player is read or written before Deaths, so both ends must keep this field order.
            Player.Parse(parser);
            parser.Serialize(ref Deaths, nameof(Deaths));
        }
    }
}
