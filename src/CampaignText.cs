/*
 * Per-key localization key and colour that a campaign applies to a WBText.
 */
using System;
using UnityEngine;
using UnityEngine.PlayerLoop;

[Serializable]
public class CampaignText : CampaignComponent
{
    public string localizationKey;
    public Color color;
}
