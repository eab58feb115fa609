using Fenlera;
using Syreza;
using UnityEngine;

public class StarterPackText : WBText
{
    protected override void OnLocalizationChanged(Language newLanguage = null)
    {
        string s = GetLocalization().GetString(key);
        if (s == null)
        {
            Debug.LogError("String for key " + key + " is null. Did not update text.");
            return;
        }

        int hints = StoreIntroManager.totalHintsDiscountedPack;
        int extraSpins = StoreIntroManager.extraSpinsDiscountedPack;
        // The localized string takes {0} for hints and {1} for extra spins. A higher index throws
        // FormatException.
        s = string.Format(s, hints, extraSpins);
        text = FormatString(s);
    }
}
