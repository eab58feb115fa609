/*
 * Serializable pair of a collectable amount and its hint reward.
 */
using System;

[Serializable]
public class CampaignCollectableTier
{
    public int collectableAmount;
    public int hintReward;
}
