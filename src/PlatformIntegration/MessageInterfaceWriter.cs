namespace ZS_Messaging
{
	/// <summary>
	/// Writes a message into a growing buffer (see MessageInterface), ready to be sent.
	/// </summary>
	public class MessageInterfaceWriter : MessageInterface
	{
		private byte[] data = new byte[64];
		private int bitPosition;

		public override bool IsReading { get { return false; } }

		public void Clear()
		{
			System.Array.Clear(data, 0, (bitPosition + 7) >> 3);
			bitPosition = 0;
		}

		/// <summary>The written bytes (the last one padded with zero bits), valid until the next Clear.</summary>
		public PlatformIntegration_Networking.NetworkDataBuffer Buffer
		{
			get { return new PlatformIntegration_Networking.NetworkDataBuffer(data, (bitPosition + 7) >> 3); }
		}

		protected override void SerializeBits(ref ulong value, int bits)
		{
			if (bitPosition + bits > data.Length * 8)
			{
				System.Array.Resize(ref data, System.Math.Max(data.Length * 2, (bitPosition + bits + 7) >> 3));
			}

			for (int i = 0; i < bits; ++i, ++bitPosition)
			{
				if ((value & (1UL << i)) != 0)
				{
					data[bitPosition >> 3] |= (byte)(1 << (bitPosition & 7));
				}
			}
		}
	}
}
