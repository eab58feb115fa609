/*
 * A WBText whose localized string is filled with the free pack's hint count before display. A
 * missing string logs an error and leaves the text unchanged.
 */
using System;
using Syreza;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class FreePackText : WBText
{
    protected override void OnLocalizationChanged(Language newLanguage = null)
    {
        string localisedText = GetLocalization().GetString(key);
        if (localisedText == null)
        {
            Debug.LogError("String for key " + key + " is null. Did not update text.");
            return;
        }
        
        
        int numberToGive = StoreIntroManager.hintsFreePack;
        localisedText = string.Format(localisedText, numberToGive);

        this.text = FormatString(localisedText);
    }

}
