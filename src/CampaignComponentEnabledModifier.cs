/*
 * Shows the object only while the active campaign, or a use-everywhere entry, has an enabled entry
 * for this modifier's key, and hides it otherwise. Forced data is not consulted here.
 */
using UnityEngine;

public class CampaignComponentEnabledModifier : CampaignUIModifier
{
    protected override void  Init()
    {
    }

    protected override void TrySwap()
    {
        var campaignComponent = GetActiveCampaign().GetCampaignComponentEnabledForKey(uiKey);
        var hasBeenFound = campaignComponent != null;
        gameObject.SetActive(hasBeenFound);
    }

    protected override void Clear()
    {
        gameObject.SetActive(false);
    }
}
