public partial class ZS_GameManagerServer
{
    public class OnChangeFloorIndexMessage : InstancedGameMessage
    {
    	public const EInstancedGameMessages kInstanceType = EInstancedGameMessages.GameManager_OnChangeFloorIndex;

		/// <summary>
		/// Target floor index; a receiving client passes it unchanged to ChangeFloorIndex.
		/// </summary>
		public int Floor;
	
        public OnChangeFloorIndexMessage() : base(EInstancedGameMessages.GameManager_OnChangeFloorIndex)
        {
        }

        public void Set(int floor)
        {
            Floor = floor;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            
            // Read and written after the base message fields, so the order must match on both
            // ends.
            parser.Serialize(ref Floor, nameof(Floor));
        }
    }
}
