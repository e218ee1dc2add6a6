/// <summary>
/// Base of every network message. Messages are pooled (ObjectPoolingSystem.GetInstance, Release)
/// and serialised both ways by OnParse; the header written here is the base type (1 bit) and the
/// internal or external message type (kMessageTypeBits).
/// </summary>
public class NetworkMessage : PooledObject
{
	public const int kBaseTypeBits = 1;
	public const int kMessageTypeBits = 5;

	private EBaseMessages dataType;
	private EInternalMessages internalMessage;
	private EExternalMessages externalMessage;

	public EBaseMessages DataType { get { return dataType; } }

	public EInternalMessages InternalMessage { get { return internalMessage; } }

	public EExternalMessages ExternalMessage { get { return externalMessage; } }

	/// <summary>Only for reading the header of a received message.</summary>
	public NetworkMessage()
	{
	}

	public NetworkMessage(EInternalMessages internalMessage)
	{
		dataType = EBaseMessages.Internal;
		this.internalMessage = internalMessage;
	}

	public NetworkMessage(EExternalMessages externalMessage)
	{
		dataType = EBaseMessages.External;
		this.externalMessage = externalMessage;
	}

	public void Parse(IMessageInterface parser)
	{
		OnParse(parser);
	}

	protected virtual void OnParse(IMessageInterface parser)
	{
		uint baseType = (uint)dataType;
		parser.Serialize(ref baseType, kBaseTypeBits, nameof(dataType));
		dataType = (EBaseMessages)baseType;

		uint messageType = dataType == EBaseMessages.Internal ? (uint)internalMessage : (uint)externalMessage;
		parser.Serialize(ref messageType, kMessageTypeBits, "messageType");
		if (dataType == EBaseMessages.Internal)
		{
			internalMessage = (EInternalMessages)messageType;
		}
		else
		{
			externalMessage = (EExternalMessages)messageType;
		}
	}

	/// <summary>
	/// A pooled message of the given type read from the buffer; the caller releases it.
	/// </summary>
	public static T GetMessage<T>(PlatformIntegration_Networking.NetworkDataBuffer buffer) where T : NetworkMessage, new()
	{
		MessageInterfaceReader reader = ObjectPoolingSystem.GetInstance<MessageInterfaceReader>();
		reader.SetData(buffer);

		T message = ObjectPoolingSystem.GetInstance<T>();
		message.Parse(reader);

		reader.Release();
		return message;
	}
}
