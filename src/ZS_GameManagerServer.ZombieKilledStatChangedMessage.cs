public partial class ZS_GameManagerServer
{
    public class ZombieKilledStatChangedMessage : InstancedGameMessage
    {
        public PlayerIdentity Player;
        /// <summary>
        /// Absolute kill total. The handler passes its own current killCount as the before value
        /// and this as the after value.
        /// </summary>
        public int KilledCount;

        public ZombieKilledStatChangedMessage() : base(EInstancedGameMessages.GameManager_ZombieKilledStatChanged)
        {
        }

        public void Set(PlayerIdentity player, int killedCount)
        {
            Player = player;
            KilledCount = killedCount;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            
            Player.Parse(parser);
            // Player then KilledCount, in the same order for writing and reading.
            parser.Serialize(ref KilledCount, nameof(KilledCount));
        }
    }
}
