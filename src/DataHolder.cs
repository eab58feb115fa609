/*
 * Singleton holding the main data, the campaign containers and the active campaign. It raises
 * OnCampaignSwapped so UI modifiers reapply. On Start it maps server configs onto campaigns by key
 * and gathers use-everywhere entries from campaigns in their active period. It also listens for
 * settings requests to remap and rebroadcast, and resuming from pause rebroadcasts too. Configs
 * come from the "Campaigns" client property, with dates written as yyyy/MM/dd.
 */
using System;
using System.Collections.Generic;
using Fenlera;
using UnityEngine;
using Object = System.Object;

public class DataHolder : Singleton<DataHolder>
{
    [SerializeField] private DataContainer mainData;
    [SerializeField] private DataContainer[] campaigns;
    [SerializeField, HideInInspector]
    private DataContainer activeCampaign;

    /// <summary>
    /// Filled only in Start and not rebuilt on remapping, so it reflects active periods as they
    /// were at startup.
    /// </summary>
    private List<CampaignComponent> useEverwhereComponents = new List<CampaignComponent>();
    private readonly string campaignsServerkey = "Campaigns";
    private CampaignComponent[] useEverywhereCampaignComponents;

    public DataContainer ActiveCampaign
    {
        // An unset active campaign reads as the main data.
        get => activeCampaign == null ? mainData : activeCampaign;
        set
        {
            // Setting always broadcasts, even when the value is unchanged.
            activeCampaign = value;
            CampaignSwapped();
        }
    }

    public event Action OnCampaignSwapped;
    public event Action OnCampaignConfigsMapped;
    private void Start()
    {
        // Configs are mapped first because IsWithinActiveTimePeriod is false for a campaign
        // without one.
        TryMapConfigs();
        SetUseEverywhereComponents();

        // For requests of the settings type, the callback remaps configs and notifies listeners.
        Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests((request, response) =>
        {
            TryMapConfigs();
            CampaignSwapped();
        }, new[] { typeof(TorroVel.RequestSettings) });
        
        CampaignSwapped();
    }

    public void RewardUser()
    {
        // At most one popup per call: the first campaign in array order that accepts ends the
        // loop.
        foreach (var camp in campaigns)
        {
            if (camp.RewardUser()) return;
        }
    }

    private void TryMapConfigs()
    {
        var configs = GetCampaignConfigs();
        // When configs or campaigns are missing, nothing is mapped and no event is raised. A
        // campaign without a matching config keeps its previous one, and if several configs share
        // a key the last one wins.
        if (configs != null && configs.configs != null && campaigns != null)
        {
            foreach (var campaign in campaigns)
            {
                foreach (var config in configs.configs)
                {
                    if (campaign.GetCampaignKey().Equals(config.CampaignKey))
                        campaign.SetConfig(config);
                }
            }

            if (OnCampaignConfigsMapped != null) OnCampaignConfigsMapped();
        }
    }

    /// <summary>
    /// Among campaigns in any state except Disabled whose countdown has begun, picks the earliest
    /// start date. Ties keep array order, and the result is null when none qualify. Example: A
    /// counting down to day 10 and B active since day 3 gives B.
    /// </summary>
    public DataContainer GetActiveorNextSeasonalCampaign()
    {
        DataContainer soonestCampaign = null;
        var soonestStartDate = DateTime.MaxValue;
        foreach (var campaign in campaigns)
        {
            switch (campaign.CampaignState())
            {
                case DataContainer.State.Countdown:
                case DataContainer.State.ActivePlayable:
                case DataContainer.State.ActiveComplete:
                case DataContainer.State.Collection:
                    if (campaign.StartDate() < soonestStartDate && DateTime.Now > campaign.CountDownStartDate())
                    {
                        soonestCampaign = campaign;
                        soonestStartDate = campaign.StartDate();
                    }

                    break;
                default:
                    continue;
            }
        }

        return soonestCampaign;
    }

    public DataContainer GetCampaignWithKey(string campaignKey)
    {
        foreach (var campaign in campaigns)
        {
            // Returns the first campaign with the exact key, or null when none matches.
            if (campaign.IsCampaign(campaignKey)) return campaign;
        }

        return null;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Rebroadcasts on resume so listeners re-read campaign state.
        if (pauseStatus == false) CampaignSwapped();
    }

    private void CampaignSwapped()
    {
        if (OnCampaignSwapped != null) OnCampaignSwapped();
    }

    public DataContainer GetAnyCampaign()
    {
        // Assumes at least one campaign; indexing an empty array throws.
        return campaigns[0];
    }

    public DataContainer GetMainData()
    {
        return mainData;
    }

    public void ActivateMainCampaign()
    {
        ActiveCampaign = mainData;
    }

    private void SetUseEverywhereComponents()
    {
        foreach (var campaign in campaigns)
        {
            if (campaign.IsWithinActiveTimePeriod())
            {
                useEverwhereComponents.AddRange(campaign.GetUseEverywhereComponents());
            }
        }
    }

    /// <summary>
    /// Matches the exact runtime type, and the first entry with the key wins across every campaign
    /// gathered at Start.
    /// </summary>
    public T TryGetUseEverywhereComponent<T>(string uiKey) where T : CampaignComponent
    {
        foreach (var component in useEverwhereComponents)
        {
            if (component.GetType() == typeof(T) && component.key.Equals(uiKey)) return component as T;
        }

        return null;
    }

    public SeasonalCampaignConfig GetCampaignConfig(string campaignKey)
    {
        var configs = GetCampaignConfigs();
        if (configs != null && configs.configs != null && configs.configs.Length > 0)
        {
            foreach (var config in configs.configs)
            {
                if (config.CampaignKey == campaignKey) return config;
            }
        }

        return null;
    }

    public SeasonalCampaignConfigs GetCampaignConfigs()
    {
        // Returns null when the property is absent.
        return Common.GetClientProperty(campaignsServerkey, (SeasonalCampaignConfigs)null);
    }
}

/// <summary>
/// Holds the array of configs read from the "Campaigns" property.
/// </summary>
[Serializable]
public class SeasonalCampaignConfigs
{
    public SeasonalCampaignConfig[] configs;
}

/// <summary>
/// Server config for one campaign. Dates are yyyy/MM/dd strings parsed with the invariant culture
/// on every call, and ParseExact throws on any other format.
/// </summary>
[Serializable]
public class SeasonalCampaignConfig
{
    public string CampaignKey;
    public bool IsEnabled;
    public string Start;
    public string End;
    public bool ManualStart;
    public string CountdownStart;

    public DateTime StartDate()
    {
        var date = DateTime.ParseExact(Start, "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
        return date;
    }

    public DateTime EndDate()
    {
        var date = DateTime.ParseExact(End, "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
        return date;
    }

    public DateTime CountdownStartDate()
    {
        // An empty countdown gives MaxValue, which comparisons treat as never reached.
        if (string.IsNullOrEmpty(CountdownStart)) return DateTime.MaxValue;
        var date = DateTime.ParseExact(CountdownStart, "yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
        return date;
    }

    public int NumDays()
    {
        // Whole days from start to end; for example, start on day 1 and end on day 8 gives 7.
        return (int) (EndDate() - StartDate()).TotalDays;
    }

    public bool IsWithinActiveTimePeriod()
    {
        var present = DateTime.Now;
        // The current time is compared with both midnights, so the whole Start day counts but the
        // End day does not.
        if (present > StartDate() && present < EndDate()) return true;
        return false;
    }
}
