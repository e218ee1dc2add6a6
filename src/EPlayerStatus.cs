/// <summary>
/// Player connection states; Invalid is zero, so an unset status reads Invalid.
/// </summary>
public enum EPlayerStatus
{
	Invalid,
	Connected,
	Disconnected
}
