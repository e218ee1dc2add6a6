/// <summary>
/// Reads a message from a received buffer (see MessageInterface).
/// </summary>
public class MessageInterfaceReader : MessageInterface
{
	private byte[] data;
	private int bitPosition;
	private int bitLength;

	public override bool IsReading { get { return true; } }

	public void SetData(PlatformIntegration_Networking.NetworkDataBuffer buffer)
	{
		data = buffer.data;
		bitLength = buffer.size * 8;
		bitPosition = 0;
	}

	/// <summary>Reading past the end of the buffer is an error of the message layout.</summary>
	protected override void SerializeBits(ref ulong value, int bits)
	{
		if (bitPosition + bits > bitLength)
		{
			throw new System.IndexOutOfRangeException(string.Format("Message read past its end: {0} + {1} bits of {2}", bitPosition, bits, bitLength));
		}

		value = ReadBits(data, bitPosition, bits);
		bitPosition += bits;
	}
}
