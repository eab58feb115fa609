/*
 * Sets an Image's sprite and colour from the entry for its UI key. Forced data is used first, then
 * the active campaign. Init captures the Image's starting sprite and colour once, and only after
 * an Image has been found. TrySwap calls Init again, so the defaults exist even if a swap comes
 * early. When an entry has no sprite or no visible colour, or there is no entry, TrySwap uses the
 * captured defaults, and Clear restores them.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignImageModifier : CampaignUIModifier
{
    /// <summary>
    /// Stays green while no Image has been found, so TryGetModifierColor then falls back to green.
    /// </summary>
    private Color defaultColor = Color.green;
    private Image image;
    private Sprite defaultSprite;

    private bool initiated;

    // Use this for initialization
    protected override void Init()
    {
        if (initiated) return;
        image = GetComponent<Image>();
        if (image != null)
        {
            defaultSprite = image.sprite;
            defaultColor = image.color;
            initiated = true;
        }
    }

    protected override void TrySwap()
    {
        Init();

        // Data passed to SetForcedData wins over the active campaign. GetActiveCampaign also calls
        // Clear when it finds no campaign.
        var data = GetForcedData() == null ? GetActiveCampaign() : GetForcedData();
        if (data == null) return;

        var imageComponent = data.GetCampaignImageForKey(uiKey);
        var sprite = (imageComponent == null ? defaultSprite : imageComponent.sprite);
        if (sprite == null) sprite = defaultSprite;

        var color = (imageComponent == null ? defaultColor : imageComponent.color);
        // Alpha 0 counts as unset, so an entry that only gives a sprite keeps the default colour.
        // For example, alpha 0 falls back to the default, while alpha 0.5 is applied.
        if (color.a == 0) color = defaultColor;

        if (image != null)
        {
            image.sprite = sprite;
            image.color = new Color(color.r, color.g, color.b, color.a);
            // For a partly transparent colour, the renderer's alpha is also set to the same value
            // at once, with zero duration and ignoring time scale.
            if(color.a < 1f) image.CrossFadeAlpha(color.a, 0, true);
        }
    }

    public void ForceSwap()
    {
        TrySwap();
    }

    protected override void Clear()
    {
        if (image != null)
        {
            image.color = defaultColor;
            image.SetAlpha(defaultColor.a);
            image.sprite = defaultSprite;
        }
    }

    /// <summary>
    /// Bypasses campaign data and does not call Init, so it relies on the Image found earlier.
    /// </summary>
    public void ForceColor(Color color)
    {
        image.color = color;
        image.SetAlpha(color.a);
    }

    /// <summary>
    /// Works out the colour TrySwap would apply, using the same forced-data and alpha-0 fallback
    /// rules, without touching the Image.
    /// </summary>
    public Color TryGetModifierColor()
    {
        Init();
        var data = GetForcedData() == null ? GetActiveCampaign() : GetForcedData();
        if (data == null) return defaultColor;

        var imageComponent = data.GetCampaignImageForKey(uiKey);

        var color = (imageComponent == null ? defaultColor : imageComponent.color);
        if (color.a == 0) color = defaultColor;

        return new Color(color.r, color.g, color.b, color.a);
    }
}
