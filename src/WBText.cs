using Syreza;

/// <summary>
/// The game's text component: a localized text that fills itself from its key, can be given a new
/// key (SetKey, or key plus ForceUpdate) or a fixed string (ForceSetText).
/// </summary>
public class WBText : LocalizedText
{
}
