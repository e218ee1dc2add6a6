/// <summary>
/// Tooltip request event; ZS_OptionsEntry fills header with its Id and body with its tooltip.
/// </summary>
public class ZS_OptionsEvent_ShowTooltip : ZS_UIEvent
{
    public string header;
    public string body;

    public ZS_OptionsEvent_ShowTooltip(string header, string body)
    {
        this.header = header;
        this.body = body;
    }
}
