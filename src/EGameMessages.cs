/// <summary>
/// Game message identifiers backed by a byte, with End as the last member.
/// </summary>
public enum EGameMessages : byte
{
	PlayerLoaded,
	InstancedMessage,
	DummyData,
	End
}
