/// <summary>
/// How a network message is sent: unreliable messages may be lost, reliable ones arrive, ordered
/// ones arrive in the order they were sent.
/// </summary>
public enum EMessageReliability
{
	Unreliable,
	Reliable,
	OrderReliable,

	ReliableOrdered = OrderReliable,
	RELIABLE = Reliable,
	Default = Reliable,
}
