/// <summary>
/// Common base for the ZS_ behaviours. It adds nothing beyond SharedMonoBehaviour.
/// </summary>
public class ZS_MonoBehaviour : SharedMonoBehaviour
{

}
