/*
 * Fills the localised string's {0} with the discounted pack's hint total and {1} with its extra
 * spins, then passes it through FormatString. A missing string is logged and the text is left
 * unchanged.
 */
using Fenlera;
using Syreza;
using UnityEngine;

public class StarterPackText : WBText
{
    protected override void OnLocalizationChanged(Language newLanguage = null)
    {
        string localized = GetLocalization().GetString(key);
        if (localized == null)
        {
            Debug.LogError("String for key " + key + " is null. Did not update text.");
            return;
        }

        int hints = StoreIntroManager.totalHintsDiscountedPack;
        int extraSpins = StoreIntroManager.extraSpinsDiscountedPack;
        localized = string.Format(localized, hints, extraSpins);
        text = FormatString(localized);
    }
}
