public partial class ZS_GameManagerServer
{
    public class OnToggleReadyMessage : InstancedGameMessage
    {
        public PlayerIdentity Player;
        /// <summary>
        /// The requested ready state, not a toggle. A client sends the negation of its current
        /// state, and the handler applies the value exactly as given.
        /// </summary>
        public bool IsReady;

        public OnToggleReadyMessage() : base(EInstancedGameMessages.GameManager_OnToggleReady)
        {
        }

        public void Set(PlayerIdentity player, bool isReady)
        {
            Player = player;
            IsReady = isReady;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);

            // Player comes before IsReady on the wire.
            Player.Parse(parser);
            parser.Serialize(ref IsReady, nameof(IsReady));
        }
    }
}
