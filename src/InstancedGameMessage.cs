/// <summary>
/// Extends the game message with an instanced sub-type and an instance id. OnParse handles the base
/// fields first, then the sub-type with a width of 7, then lets the id parse itself, so reading and
/// writing share that order. The constructor taking a sub-type tags the message as
/// EGameMessages.InstancedMessage and starts with an invalid id. GetInstanceTypeAndID copies both
/// fields out of a buffer before releasing the message, so the values stay usable afterwards.
/// </summary>
public class InstancedGameMessage : GameMessage
{
    private const int InstancedGameMessageTypeLength = 7;

    private uint instancedGameMessage;
    private ZS_InstanceID instanceID;

    public EInstancedGameMessages InstancedGameMessages
    {
        get { return (EInstancedGameMessages)(byte)instancedGameMessage; }
        set { instancedGameMessage = (byte)value; }
    }

    public ZS_InstanceID InstancedGameID
    {
        get { return instanceID; }
        set { instanceID = value; }
    }

    [System.Obsolete]
    public InstancedGameMessage()
    {

    }

    public InstancedGameMessage(EInstancedGameMessages instancedGameMessages)
        : base(EGameMessages.InstancedMessage)
    {
        InstancedGameID = new ZS_InstanceID(ZS_InstanceID.kInvalid);
        InstancedGameMessages = instancedGameMessages;
    }

    protected override void OnParse(IMessageInterface parser)
    {
        base.OnParse(parser);

        parser.Serialize(ref instancedGameMessage, InstancedGameMessageTypeLength, nameof(instancedGameMessage));
        instanceID.Parse(parser);
    }

    public static void GetInstanceTypeAndID(PlatformIntegration_Networking.NetworkDataBuffer buffer, out EInstancedGameMessages messageType, out ZS_InstanceID instanceID)
    {
        InstancedGameMessage message = GetMessage<InstancedGameMessage>(buffer);
        messageType = message.InstancedGameMessages;
        instanceID = message.InstancedGameID;
        message.Release();
    }
}
