/// <summary>
/// The object that directs a game session; ZS_IOnReplaceGameMaster listeners are told when another
/// one takes its place.
/// </summary>
public class ZS_GameMaster : ZS_MonoBehaviour
{
}
