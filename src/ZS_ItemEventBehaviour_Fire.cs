/// <summary>
/// An empty component that adds nothing to its base class.
/// </summary>
public class ZS_ItemEventBehaviour_Fire : ZS_Behaviour_Base
{
}
