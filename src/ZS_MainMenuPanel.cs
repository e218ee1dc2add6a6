/// <summary>
/// Adds nothing to ZS_UIElement; it only gives panels their own component type.
/// </summary>
public class ZS_MainMenuPanel : ZS_UIElement
{
}
