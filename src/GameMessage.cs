/// <summary>
/// Network message that adds a game-message type, serialized after the base fields with a width of
/// 2 passed to Serialize; the property narrows through byte both ways, so only the low 8 bits
/// count. GetGameType gets a message from a buffer, copies the type out, and only then releases the
/// message.
/// </summary>
public class GameMessage : NetworkMessage
{
    private const int GameMessageTypeLength = 2;

    private uint gameMessageType;

    public EGameMessages GameMessageType
    {
        get { return (EGameMessages)(byte)gameMessageType; }
        set { gameMessageType = (byte)value; }
    }

    public GameMessage()
        : base(EExternalMessages.GameMessage)
    {

    }

    public GameMessage(EGameMessages gameMessages)
        : base(EExternalMessages.GameMessage)
    {
        GameMessageType = gameMessages;
    }

    protected override void OnParse(IMessageInterface parser)
    {
        base.OnParse(parser);

        parser.Serialize(ref gameMessageType, GameMessageTypeLength, nameof(gameMessageType));
    }

    public static EGameMessages GetGameType(PlatformIntegration_Networking.NetworkDataBuffer buffer)
    {
        GameMessage message = GetMessage<GameMessage>(buffer);
        EGameMessages gameMessageType = message.GameMessageType;
        message.Release();
        return gameMessageType;
    }
}
