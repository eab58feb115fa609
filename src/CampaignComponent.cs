/*
 * Serializable base entry that pairs a UI key with a use-everywhere flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CampaignComponent
{
    public string key;
    public bool useEverywhereWhenCampaignActive;
}
