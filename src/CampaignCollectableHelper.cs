using System;
using UnityEngine;

/// <summary>
/// Campaign collectables: one per campaign day level completed this year. The collected amount
/// reaches a reward tier, which gives that tier's hints. The component tells its listeners when
/// the shown amount should change.
/// </summary>
public class CampaignCollectableHelper : MonoBehaviour
{
    public event Action OnCollectableAmountChanged;

    public void UpdateCollectablesAmount()
    {
        if (OnCollectableAmountChanged != null) OnCollectableAmountChanged();
    }

    public static int GetCollectableAmount(string campaignKey)
    {
        DataContainer campaign = DataHolder.Instance.GetCampaignWithKey(campaignKey);
        if (campaign == null) return 0;

        int amount = 0;
        for (int level = 0; level < campaign.GetCampaignLength(); level++)
        {
            if (campaign.GetProgressManager().GetIsCampaignLevelCompleted(campaign.GetKeyForYear(), level)) amount++;
        }
        return amount;
    }

    public static int GetMaxCollectableAmount(string campaignKey)
    {
        DataContainer campaign = DataHolder.Instance.GetCampaignWithKey(campaignKey);
        return campaign == null ? 0 : campaign.GetCampaignLength();
    }

    /// <summary>
    /// The hints of the highest tier whose amount has been collected, or 0 below the first tier.
    /// </summary>
    public static int GetHintCountForCollectables(string campaignKey)
    {
        DataContainer campaign = DataHolder.Instance.GetCampaignWithKey(campaignKey);
        if (campaign == null || campaign.GetCollectableTiers() == null) return 0;

        int collected = GetCollectableAmount(campaignKey);
        int best = -1;
        int hints = 0;
        foreach (CampaignCollectableTier tier in campaign.GetCollectableTiers())
        {
            if (tier.collectableAmount <= collected && tier.collectableAmount > best)
            {
                best = tier.collectableAmount;
                hints = tier.hintReward;
            }
        }
        return hints;
    }
}
