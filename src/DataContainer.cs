/*
 * ScriptableObject describing one campaign, or the main game when its key is empty. It holds
 * per-UI-key images, texts and enable flags, plus sprites, colours, collectable tiers and a levels
 * folder. A LevelManager is built lazily from the folder name. A ProgressManager is built lazily
 * and keyed by campaign key plus start year. Dates come from a SeasonalCampaignConfig that
 * DataHolder maps in at runtime. CampaignState combines those dates, the level count, today's
 * progress and a PlayerPrefs reward flag into one of five states, and RewardUser checks that state
 * before showing the reward popup. UI-key lookups check DataHolder's use-everywhere entries before
 * this container's own arrays.
 */
using System;
using System.Collections.Generic;
using Syreza;
using Fenlera;
using UnityEngine;
using Object = UnityEngine.Object;

[CreateAssetMenu(fileName = "Campaign", menuName = "Campaign/New Campaign", order = 1)]
public class DataContainer : ScriptableObject
{
    /// <summary>
    /// Editor-assigned folder whose name becomes both the campaign key and the level path in
    /// SetLevelSetFolderObject.
    /// </summary>
    [HideInInspector] [SerializeField] private Object levelSetFolder;

    /// <summary>
    /// These arrays are searched by key in order, and the first match wins.
    /// GetUseEverywhereComponents gathers their flagged entries.
    /// </summary>
    [HideInInspector] public CampaignImage[] campaignImages;
    [HideInInspector] public CampaignText[] campaignTexts;
    [HideInInspector] public CampaignComponentEnabled[] campaignEnabledComponent;
    [SerializeField, HideInInspector] private string levelPath;

    [SerializeField, Header("COLLECTABLE")]
    private Sprite collectableSprite;

    [SerializeField] private CampaignCollectableTier[] collectableTiers;

    [Header("SPRITES"), Space(10), SerializeField] public Sprite backgroundHillSprite;
    [SerializeField] public Sprite mainMenuForegroundHill;
    [SerializeField] public Sprite mainMenuHillGradient;

    [Header("BACKGROUND COLORS"), Space(10), SerializeField]
    private Color backgroundGradientTopColor;

    [SerializeField] private Color backgroundGradientBottomColor;
    [SerializeField] private Color levelCompletedBackgroundColor;

    [Header("TILE COLORS"), Space(10)] public Color tileHightlightColor;
    public Color tileDefaultColor;

    [Header("TILE TEXT COLORS"), Space(10)]
    public Color tileTextHightlightColor;

    public Color tileTextDefaultColor;

    [Header("ANSWER TILE COLORS"), Space(10)]
    public Color answerTileHightlightColor;

    public Color answerTileDefaultColor;


    /// <summary>
    /// Both managers are created on first request and then cached for the life of this object.
    /// </summary>
    protected ProgressManager progressManager;
    protected LevelManager levelManager;
    /// <summary>
    /// Set at runtime by DataHolder from the server campaign configs. As a private field without
    /// SerializeField, Unity does not store it on the asset.
    /// </summary>
    private SeasonalCampaignConfig config;

    [SerializeField, HideInInspector] private string campaignKey;

    /// <summary>
    /// Stops RewardUser from opening a second popup until the first popup's OnHidden runs.
    /// </summary>
    private bool rewardPopupActive;

    /// <summary>
    /// Returned by GetShareableLink; empty unless set on the asset.
    /// </summary>
    [Header("SOCIAL"), Space(10), SerializeField] private string followUSURL = string.Empty;

    /// <summary>
    /// Built lazily because the progress key depends on the stored start year, which is set on
    /// first use.
    /// </summary>
    public virtual ProgressManager GetProgressManager()
    {
        // The level manager is built first because the progress manager takes it.
        if (progressManager == null) progressManager = new ProgressManager(GetLevelManager(), GetKeyForYear());
        return progressManager;
    }

    public virtual LevelManager GetLevelManager()
    {
        // levelPath is the folder name stored by SetLevelSetFolderObject.
        if (levelManager == null) levelManager = new LevelManager(levelPath);
        return levelManager;
    }

    public SeasonalCampaignConfig Config
    {
        // A config with an empty Start counts as absent, so date methods see null rather than
        // handing ParseExact an empty string.
        get => config == null
            ? null
            : string.IsNullOrEmpty(config.Start) ? null : config;
        set => config = value;
    }

    public string GetShareableLink()
    {
        return followUSURL;
    }

    public string GetCampaignKey()
    {
        return campaignKey;
    }

    public string GetCollectableNameForAmount(int amount)
    {
        // Only exactly 1 picks the singular key. 0 and every other count get the plural, which is
        // why callers pass 0 to get the plural name.
        return amount == 1
            ? CampaignLocalisation.GetLocalisedCampaignKey("campaign_collectable_single", false)
            : CampaignLocalisation.GetLocalisedCampaignKey("campaign_collectable_multiple", false);
    }

    public virtual string GetKeyForYear()
    {
        // The main game has no year suffix, so its key is empty. Any other campaign gets
        // campaignKey followed by the four-digit start year.
        if (IsMain()) return string.Empty;
        var startYear = GetOrSetStartYear();
        return campaignKey + startYear;
    }

    public void SetConfig(SeasonalCampaignConfig config)
    {
        Config = config;
    }

    public Object GetLevelSetFolderObject()
    {
        return levelSetFolder;
    }

    public void SetLevelSetFolderObject(Object folderObject)
    {
        // Null is ignored, so the current folder and keys stay.
        if (folderObject == null) return;
        levelSetFolder = folderObject;
        campaignKey = levelSetFolder.name;
        levelPath = levelSetFolder.name;

        // A folder named "main" marks the main game. Its key is stored as empty so IsMain is true,
        // while levelPath keeps "main".
        if (campaignKey.Equals("main")) campaignKey = string.Empty;
    }

    public virtual bool IsMain()
    {
        return string.IsNullOrEmpty(campaignKey);
    }

    public bool IsCampaign(string campaignKey)
    {
        // Exact, case-sensitive match on the raw key, without the year suffix.
        return GetCampaignKey().Equals(campaignKey);
    }

    public bool IsData(DataContainer data)
    {
        // Containers match by year-qualified key, not by reference.
        return data.GetKeyForYear().Equals(GetKeyForYear());
    }

    public CampaignImage GetCampaignImageForKey(string uiKey)
    {
        // A use-everywhere entry from any campaign in its active period overrides this container's
        // own entry for the key, even if it belongs to another campaign.
        var useEverywhereComponent =
            DataHolder.Instance.TryGetUseEverywhereComponent<CampaignImage>(uiKey);
        if (useEverywhereComponent != null) return useEverywhereComponent;

        // First entry with the key wins; returns null when there is none.
        for (var i = 0; i < campaignImages.Length; i++)
        {
            var image = campaignImages[i];
            if (image.key.Equals(uiKey)) return image;
        }

        return null;
    }

    public CampaignText GetCampaignTextForKey(string uiKey)
    {
        var useEverywhereComponent =
            DataHolder.Instance.TryGetUseEverywhereComponent<CampaignText>(uiKey);
        if (useEverywhereComponent != null) return useEverywhereComponent;

        for (var i = 0; i < campaignTexts.Length; i++)
        {
            var text = campaignTexts[i];
            if (text.key.Equals(uiKey)) return text;
        }

        return null;
    }

    public CampaignComponentEnabled GetCampaignComponentEnabledForKey(string uiKey)
    {
        var useEverywhereComponent =
            DataHolder.Instance.TryGetUseEverywhereComponent<CampaignComponentEnabled>(uiKey);
        if (useEverywhereComponent != null) return useEverywhereComponent;

        for (var i = 0; i < campaignEnabledComponent.Length; i++)
        {
            var enabled = campaignEnabledComponent[i];
            if (enabled.key.Equals(uiKey)) return enabled;
        }

        return null;
    }

    /// <summary>
    /// Order is texts, then images, then enabled flags. DataHolder gathers these only from
    /// campaigns within their active period.
    /// </summary>
    public List<CampaignComponent> GetUseEverywhereComponents()
    {
        var components = new List<CampaignComponent>();
        foreach (var text in campaignTexts)
            if (text.useEverywhereWhenCampaignActive)
                components.Add(text);
        foreach (var image in campaignImages)
            if (image.useEverywhereWhenCampaignActive)
                components.Add(image);

        foreach (var enabled in campaignEnabledComponent)
            if (enabled.useEverywhereWhenCampaignActive)
                components.Add(enabled);

        return components;
    }

    public CampaignCollectableTier[] GetCollectableTiers()
    {
        return collectableTiers;
    }

    public Sprite GetCollectableSprite()
    {
        return collectableSprite;
    }

    /// <summary>
    /// Checks run in this order: no config or a disabled config, before the start, the last day,
    /// after the end, then the days in between. On the last day an unplayed level stays
    /// ActivePlayable. Once it is played, the state becomes Collection if a reward is pending,
    /// otherwise Disabled. Example: 7 levels starting on day D end on D+6. On D+3 with that day
    /// done the state is ActiveComplete; on D+6 done with hints unclaimed it is Collection; on D+7
    /// after claiming it is Disabled.
    /// </summary>
    public State CampaignState()
    {
        if (Config == null)
            return State.Disabled;

        if (Config.IsEnabled == false)
            return State.Disabled;

        // Dates are compared without times, so a campaign that starts today is active from
        // midnight.
        if (DateTime.Now.Date < StartDate().Date)
        {
            var debugOut = string.Format("+ + + no campaign, not started yet {0} versus {1}", StartDate(),
                DateTime.Now);
            Debug.Log(debugOut);
            return State.Countdown;
        }

        if (DateTime.Now.Date == EndDate().Date)
        {
            if (IsLevelOfTodayPlayed())
            {
                if (CampaignRewardAvailable())
                {
                    var debugOut = string.Format("+ + + End date passed {0} versus {1}", EndDate(), DateTime.Now);
                    Debug.Log(debugOut);
                    return State.Collection;
                }

                return State.Disabled;
            }

            return State.ActivePlayable;
        }

        if (DateTime.Now.Date > EndDate().Date)
        {
            if (CampaignRewardAvailable())
            {
                var debugOut = string.Format("+ + + End date passed {0} versus {1}", EndDate(), DateTime.Now);
                Debug.Log(debugOut);
                return State.Collection;
            }

            var debugOut2 = string.Format("+ + + Campaign over {0} versus {1} disabling it for {2}", EndDate(),
                DateTime.Now, campaignKey);
            Debug.Log(debugOut2);
            return State.Disabled;
        }

        if (IsLevelOfTodayPlayed()) return State.ActiveComplete;

        return State.ActivePlayable;
    }

    public bool IsWithinActiveTimePeriod()
    {
        if (Config == null) return false;
        return Config.IsWithinActiveTimePeriod();
    }

    public bool HaveStartedCampaign()
    {
        // Uses the same date-only comparison; with no config StartDate is MaxValue, so this is
        // false.
        return DateTime.Today.Date >= StartDate().Date;
    }

    public DateTime StartDate()
    {
        // With no config, MaxValue makes date comparisons treat the campaign as not started.
        if (Config == null) return DateTime.MaxValue;
        if (Config.ManualStart) return ManualStartDate();
        return Config.StartDate();
    }

    /// <summary>
    /// On the first call, stores today's short date string under the campaign key in PlayerPrefs
    /// and returns the current time. Later calls parse the stored string back.
    /// </summary>
    private DateTime ManualStartDate()
    {
        var savedDate = PlayerPrefs.GetString("startedCampaignDate:" + campaignKey, string.Empty);
        if (string.IsNullOrEmpty(savedDate))
        {
            savedDate = DateTime.Now.ToShortDateString();
            PlayerPrefs.SetString("startedCampaignDate:" + campaignKey, savedDate);
            return DateTime.Now;
        }

        try
        {
            var date = DateTime.Parse(savedDate);
            Debug.LogWarning("StartedDate: " + date);
            return date;
        }
        catch (Exception)
        {
            // MinValue makes the run look long finished, so CampaignState treats it as past its
            // end.
            return DateTime.MinValue;
        }
    }

    public DateTime CountDownStartDate()
    {
        if (Config == null) return DateTime.MaxValue;
        // With no countdown date the result is MaxValue, so DataHolder's
        // GetActiveorNextSeasonalCampaign never selects this campaign.
        return Config.CountdownStartDate();
    }

    public DateTime EndDate()
    {
        // Gives the last playable day, not the day after it, and is independent of Config.End.
        // Example: n levels count from day 0, so 7 levels from day D end on D+6.
        return StartDate().AddDays(GetLevelManager().LevelCount() - 1);
    }

    public Color GetBackgroundTopColor()
    {
        return backgroundGradientTopColor;
    }

    public Color GetBackgroundBottomColor()
    {
        return backgroundGradientBottomColor;
    }

    public int LevelToday()
    {
        // Zero-based day index into the run: 0 on the start date and negative before it.
        return (DateTime.Now.Date - StartDate().Date).Days;
    }

    public bool IsLevelOfTodayPlayed()
    {
        // Uses the year-qualified key, so runs from different start years are looked up
        // separately.
        var complete = GetProgressManager().GetIsCampaignLevelCompleted(GetKeyForYear(), LevelToday());
        return complete;
    }

    /// <summary>
    /// The year of the run's start date is stored, so a campaign that runs across New Year keeps one
    /// key and a run in a later year gets its own; with no config the stored year is kept.
    /// </summary>
    private string GetOrSetStartYear()
    {
        var startYear = PlayerPrefs.GetString("StartYear" + campaignKey, string.Empty);
        // The year is rewritten when nothing is stored, or when a config's start year differs. For
        // example, stored year Y with a config starting in year Y+1 stores Y+1.
        if (string.IsNullOrEmpty(startYear) || Config != null && startYear != Config.StartDate().Year.ToString())
        {
            startYear = (Config != null ? Config.StartDate() : DateTime.Now).Year.ToString();
            PlayerPrefs.SetString("StartYear" + campaignKey, startYear);
        }

        return startYear;
    }

    public bool CampaignRewardAvailable()
    {
        // A reward is pending only while the year-qualified flag is unset and the collectables are
        // worth at least one hint.
        var userNotRewarded = PlayerPrefs.GetInt("CampaignRewarded_" + GetKeyForYear(), 0) == 0;
        var hintsToClaim = CampaignCollectableHelper.GetHintCountForCollectables(GetCampaignKey());
        var validCollectables = hintsToClaim > 0;
        return userNotRewarded && validCollectables;
    }

    public bool RewardUser()
    {
        // Only acts in the Collection state and with no popup open; false tells DataHolder to try
        // the next campaign.
        if (CampaignState() != State.Collection || rewardPopupActive) return false;

        rewardPopupActive = true;
        var hintsToClaim = CampaignCollectableHelper.GetHintCountForCollectables(GetCampaignKey());
        var collectableCount = CampaignCollectableHelper.GetCollectableAmount(GetCampaignKey());
        var bodyText = CampaignLocalisation.GetLocalisedCampaignKey("campaign_challenge_completed_body", true);
        var titleText = CampaignLocalisation.GetLocalisedCampaignKey("campaign_challenge_completed_title", true);
        var buttonText = CampaignLocalisation.GetLocalisedCampaignKey("campaign_challenge_completed_button", true);
        // The singular word is used only for exactly one hint.
        var hintWord = hintsToClaim == 1
            ? Fenlera.Singleton<MasterCommanderBase>.Instance.Localization.GetString("game_hint")
            : Fenlera.Singleton<MasterCommanderBase>.Instance.Localization.GetString("game_hints");

        var messageData = new MessageChoiceAlertData
        {
            titleText = string.Format(titleText, CampaignLocalisation.GetLocalisedCampaignKey("campaign_name", true)),
            bodyText = string.Format(bodyText, collectableCount, GetCollectableNameForAmount(collectableCount)).ToUpper(),
            confirmButtonText = string.Format(buttonText, hintsToClaim, hintWord).ToUpper()
        };

        // Hints are granted and the rewarded flag is set as the popup starts hiding, using the
        // count captured when it opened. From then on CampaignRewardAvailable is false.
        messageData.OnWillHide += alert =>
        {
            UserMethods.GiveHints(hintsToClaim, HintDepositRequest.CAMPAIGN_REWARD, null);
            Fenlera.Singleton<MasterCommanderBase>.Instance.HintsManager.NotifyHintsGiven(hintsToClaim, 1f);
            PlayerPrefs.SetInt("CampaignRewarded_" + GetKeyForYear(), 1);
            Tracker.TrackEvent(VelronoEventType.HintInteraction, string.Empty, "StampsReceived",
                hintsToClaim.ToString());
        };

        // Once the popup is gone, navigation pops to root, the follow-us info shows, and the guard
        // is released.
        messageData.OnHidden += () =>
        {
            Fenlera.Singleton<NavigationManager>.Instance.PopToRoot();
            Fenlera.Singleton<Notifier>.Instance.ShowCampaignFollowUsInfo(1.25f, this, true);
            rewardPopupActive = false;
        };

        Fenlera.Singleton<Notifier>.Instance.ShowCampaignRewardUser(messageData, this);
        return true;
    }

    /// <summary>
    /// The campaign's days left after today.
    /// </summary>
    public int DaysRemaining()
    {
        var campaignStart = StartDate();
        if (campaignStart == null) return 0;
        var numberOfDaysInCampaign = GetLevelManager().LevelCount();
        var endDate = campaignStart.AddDays(numberOfDaysInCampaign);
        // Example with 7 levels from day D: endDate is D+7, so on D+2 this gives 5, minus one
        // leaves 4 days after today. It reaches 0 on the last day and goes negative after.
        var daysUntilCampaignEnd = (int) (endDate - DateTime.Now.Date).TotalDays;
        var daysUntilCampaignOver = daysUntilCampaignEnd - 1;
        return daysUntilCampaignOver;
    }

    /// <summary>
    /// Uses the full current time, so partial days are dropped. For example, a midnight start
    /// checked at noon two days later gives 2.
    /// </summary>
    public int DaysSinceCampaignStarted()
    {
        var start = StartDate();
        var present = DateTime.Now;
        var days = present - start;

        return days.Days;
    }

    /// <summary>
    /// One string per level. The first n-1 use a "day i/n" line, such as "3/7" for the third of 7.
    /// The last uses the last-playable-day text with the total and the plural collectable name.
    /// </summary>
    public string[] GetNotificationStrings()
    {
        var days = GetLevelManager().LevelCount();
        var notifications = new string[days];
        for (var i = 0; i < days - 1; i++)
        {
            var dayString = string.Format("{0}/{1}", i + 1, days);
            var localisedText = CampaignLocalisation.GetLocalisedCampaignKey("campaign_notification_day", false);
            var completeString = string.Format(localisedText, dayString);

            notifications[i] = completeString;
        }

        var lastDayText = CampaignLocalisation.GetLocalisedCampaignKey("campaign_notification_last_playable_day", false);
        var lastDayString = string.Format(lastDayText, days.ToString(), GetCollectableNameForAmount(0));
        notifications[days - 1] = lastDayString;
        return notifications;
    }
    
    /// <summary>
    /// Returns null once the reward is claimed. Otherwise it builds three reminders from keys
    /// ending in 0, 1 and 2, each formatted with the plural collectable name.
    /// </summary>
    public string[] GetCollectNotificationStrings()
    {
        var campaignRewarded = PlayerPrefs.GetInt("CampaignRewarded_" + GetKeyForYear(), 0);
        if(campaignRewarded == 1) return null;
        
        var reminderCount = 3;
        var notifications = new string[reminderCount];
        for (var i = 0; i < reminderCount; i++)
        {
            var completeString = string.Format(Fenlera.Singleton<MasterCommanderBase>.Instance.Localization.GetString("campaign_notification_collect_reminder_" + i), GetCollectableNameForAmount(0));

            notifications[i] = completeString;
        }

        return notifications;
    }

    public int GetCampaignLength()
    {
        return GetLevelManager().LevelCount();
    }

    public Color GetLevelCompletedBackgroundColor()
    {
        return levelCompletedBackgroundColor;
    }

    /// <summary>
    /// Time left until the next local midnight.
    /// </summary>
    public TimeSpan GetTimeUntilNextChallenge()
    {
        var tomorrow = DateTime.Today.AddDays(1);
        return tomorrow - DateTime.Now;
    }

    /// <summary>
    /// Zero once the start date is today or earlier; otherwise the span from today's midnight. It
    /// reads Config directly, so a config must be set.
    /// </summary>
    public TimeSpan GetTimeUntilStartChallenge()
    {
        var today = DateTime.Today;
        var start = Config.StartDate();
        var compareDates = DateTime.Compare(start, today);
        if(compareDates <= 0) return TimeSpan.Zero;
        return start- today;
    }

    /// <summary>
    /// States produced by CampaignState and read by RewardUser and DataHolder.
    /// </summary>
    public enum State
    {
        Disabled,
        Countdown,
        ActivePlayable,
        ActiveComplete,
        Collection
    }
}
