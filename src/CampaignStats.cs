/*
 * Keeps each campaign's impression and action counters as JSON in PlayerPrefs under
 * "campaignStats_" plus a key; CampaignStatsForKey loads or creates an instance and attaches the
 * key that Save reuses.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

public class CampaignStats : ScriptableObject
{
    /// <summary>
    /// Not serialized, so CampaignStatsForKey must set it after every load; otherwise Save writes
    /// under the bare prefix.
    /// </summary>
    [JsonIgnore]
    private string key;
    public int Impressions { get; set; }
    public DateTime LastImpression { get; set; }
    public bool ActionCompleted { get; set; }

    public void Save()
    {
        Save(key, this);
    }

    private static void Save(string key, CampaignStats stats)
    {
        string id = "campaignStats_" + key;
        string value = JsonConvert.SerializeObject(stats);
        PlayerPrefs.SetString(id, value);
        PlayerPrefs.Save();
    }

    public static CampaignStats CampaignStatsForKey(string key)
    {
        string id = "campaignStats_" + key;
        CampaignStats stats;

        if (PlayerPrefs.HasKey(id))
        {
            string json = PlayerPrefs.GetString(id);
            stats = JsonConvert.DeserializeObject<CampaignStats>(json);
        }
        else
        {
            // A missing entry starts at zero impressions, a default DateTime and no completed
            // action.
            stats = CreateInstance<CampaignStats>();
        }

        stats.key = key;

        return stats;
    }
}
