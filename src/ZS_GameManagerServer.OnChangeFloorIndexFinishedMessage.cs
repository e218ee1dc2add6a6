public partial class ZS_GameManagerServer
{
    public class OnChangeFloorIndexFinishedMessage : InstancedGameMessage
    {
    	public const EInstancedGameMessages kInstanceType = EInstancedGameMessages.GameManager_OnChangeFloorIndexFinished;
    	
    	/// <summary>
    	/// Floor is set to the sender's LevelFloorIndex, but the handler ignores it and calls
    	/// ChangeFloorIndexFinished using its own floor state.
    	/// </summary>
    	public int Floor;

        public OnChangeFloorIndexFinishedMessage() : base(EInstancedGameMessages.GameManager_OnChangeFloorIndexFinished)
        {
        }

        public void Set(int floor)
        {
            Floor = floor;
        }

        protected override void OnParse(IMessageInterface parser)
        {
            base.OnParse(parser);
            
            // Serialized after the base message fields, in the same order when writing and
            // reading.
            parser.Serialize(ref Floor, nameof(Floor));
        }
    }
}
