/*
 * Points a WBText at the campaign's localization key and colour for its UI key, using forced data
 * before the active campaign. Init captures the text's starting key and colour once. TrySwap falls
 * back to them when an entry is missing or unset, and Clear restores them.
 */
using UnityEngine;

[RequireComponent(typeof(WBText))]
public class CampaignTextModifier : CampaignUIModifier
{
    private WBText text;
    private Color defaultColor;
    private string defaultKey;
    private bool initiated;

    // Use this for initialization
    protected override void Init()
    {
        if (initiated) return;
        text = GetComponent<WBText>();
        defaultColor = text.color;
        if (text != null)
        {
            defaultKey = text.key;
            initiated = true;
        }
    }

    protected override void TrySwap()
    {
        Init();
        var data = GetForcedData() == null ? GetActiveCampaign() : GetForcedData();
        if (data == null) return;

        var textComponent = data.GetCampaignTextForKey(uiKey);

        // A missing entry, the "_USE_EXISTING" marker or an empty key all keep the key captured at
        // Init.
        var key = textComponent == null || textComponent.localizationKey.Equals("_USE_EXISTING")
                  || textComponent.localizationKey == string.Empty
            ? defaultKey
            : textComponent.localizationKey;

        if (text != null)
        {
            text.key = key;
            // The key is set first and the text is then asked to refresh with it.
            text.ForceUpdate();
        }

        var color = (textComponent == null ? defaultColor : textComponent.color);
        // As in the image modifier, alpha 0 means unset and the captured colour is used.
        if (color.a == 0) color = defaultColor;
        text.color = new Color(color.r, color.g, color.b, color.a);
        
    }

    protected override void Clear()
    {
        if (text != null)
        {
            text.key = defaultKey;
            text.ForceUpdate();
            text.color = defaultColor;
        }
    }

    /// <summary>
    /// Same lookup as TrySwap, but only for colour. It does not call Init, so it relies on Awake
    /// having captured the defaults.
    /// </summary>
    public Color TryGetModifierColor()
    {
        var data = GetForcedData() == null ? GetActiveCampaign() : GetForcedData();
        if (data == null) return defaultColor;

        var textComponent = data.GetCampaignTextForKey(uiKey);
        var color = (textComponent == null ? defaultColor : textComponent.color);
        if (color.a == 0) return defaultColor;

        return new Color(color.r, color.g, color.b, color.a);
    }
}
