/// <summary>
/// Wraps a one-byte prefab index that converts implicitly to and from int, with 255 reserved as the
/// no-prefab marker; ints are narrowed with a plain byte cast, and Parse moves the byte through a
/// message interface in either direction.
/// </summary>
[System.Serializable]
public struct NetworkedPrefabID
{
    public const int kInvalidID = 255;
    public const int kMinValue = 0;
    public const int kMaxValue = 255;

	public static NetworkedPrefabID Invalid { get { return new NetworkedPrefabID(kInvalidID); } }

	private byte id;
	
	public int ID { get { return id; } set { id = (byte)value; } }
	public NetworkedPrefabID(int id) { this.id = (byte)id; }

	public bool IsValid()
	{
		return this.id != Invalid;
	}

	public static implicit operator NetworkedPrefabID(int id)
	{
		return new NetworkedPrefabID(id);
	}

	public static implicit operator int(NetworkedPrefabID id)
	{
		return id.ID;
	}

	public void Parse(IMessageInterface parser)
	{
		parser.Serialize(ref id, "NetworkPrefabID");
	}
}
