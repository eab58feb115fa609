/*
 * Per-key sprite and tint that a campaign applies to a UI Image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CampaignImage : CampaignComponent
{
    public Sprite sprite;
    public Color color;
}
