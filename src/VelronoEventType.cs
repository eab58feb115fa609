/// <summary>
/// Analytics event codes; the number is what is sent with each event, so existing values must not
/// change.
/// </summary>
public enum VelronoEventType
{
    AppStart = 4000,
    GuiShown = 4001,
    GuiInteraction = 4002,
    GuiLeft = 4003,
    HintInteraction = 4004,
}
