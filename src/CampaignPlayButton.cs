/*
 * Drives the main-menu campaign button from the campaign's state. SetCampaign stores the
 * DataContainer, pushes it into child CampaignUIModifier components, and lays out the title and
 * subtitle. The layout is rebuilt on enable, on Start and when the app resumes. OnTap reads the
 * state again at tap time, so it acts on whatever state holds at that moment.
 */
using UnityEngine;

using System;

using Syreza;

public class CampaignPlayButton : MonoBehaviour
{
    [SerializeField]
    private WBText title;

    [SerializeField]
    private WBText subtitle;

    [SerializeField]
    private Transform titleTopTransform;

    [SerializeField]
    private Transform titleCenterTransform;

    public WBViewController campaignViewController;

    private DataContainer data;

    void OnEnable()
    {
        Tracker.TrackGuiShown("Campaign_MainButton", string.Empty, string.Empty);
        UpdateState();
    }

    // Use this for initialization
    void Start()
    {
        UpdateState();
    }

    void OnApplicationPause(bool isPaused)
    {
        if(isPaused == false)
            UpdateState();
    }

    public void SetCampaign(DataContainer data)
    {
        // A null campaign leaves the previous data in place, and the button keeps its current
        // layout.
        if (data == null)
        {
            Debug.LogError("CampaignPlayButton.SetCampaign() returned due to null DataContainer.");
            return;
        }

        this.data = data;

        SetGraphics(data);
        UpdateState();
    }

    void SetGraphics(DataContainer _data)
    {
        if(_data != null)
        {
            var campaignImageModifiers = GetComponentsInChildren<CampaignUIModifier>();
            foreach (var item in campaignImageModifiers)
            {
                item.SetForcedData(_data);
            }
        }
    }

    public DataContainer GetData()
    {
        return data;
    }

    private void UpdateState()
    {
        // Without a campaign the button shows the Disabled layout, which is a centred title only.
        if (data == null)
        {
            SetLayoutFor(DataContainer.State.Disabled);
            return;
        }
        SetLayoutFor(data.CampaignState());
    }

    public void OnTap()
    {
        // Null data counts as Disabled, so a tap before SetCampaign only re-runs the layout.
        switch (data == null ? DataContainer.State.Disabled : data.CampaignState())
        {
            case DataContainer.State.ActivePlayable:
            case DataContainer.State.ActiveComplete:
                // The tapped campaign becomes the active one before the view is pushed, so the
                // pushed view and its level cells read this campaign.
                DataHolder.Instance.ActiveCampaign = data;
                Tracker.TrackGuiInteraction("Campaign_MainButton", "PlayBtton", string.Empty);
                WBNavigationManager.Instance.Push(campaignViewController);
                break;
            case DataContainer.State.Disabled:
                UpdateState();
                break;
            case DataContainer.State.Countdown:
                Notifier.Instance.ShowCountdownAlert();
                Tracker.TrackGuiInteraction("Campaign_MainButton", "Countdown", string.Empty);
                break;
            case DataContainer.State.Collection:
                // Collection hands out the reward, and the layout is not refreshed here.
                data.RewardUser();
                break;
            default:
                break;
        }
    }

    void SetLayoutFor(DataContainer.State state)
    {
        // Title and subtitle are reset on every call: the title goes back to the centre anchor and the
        // subtitle is hidden. States without their own case keep that layout.
        SetTitle(CampaignLocalisation.GetLocalisedCampaignKey("campaign_name", true));
        SetSubTitle(string.Empty);
        title.gameObject.transform.SetParent(titleCenterTransform);
        title.gameObject.transform.localPosition = Vector2.zero;
        subtitle.gameObject.SetActive(false);

        switch (state)
        {
            case DataContainer.State.Disabled:
                break;
            // ActiveComplete shows the played text without formatting, whereas the played path of
            // ActivePlayable fills in a day count.
            case DataContainer.State.ActiveComplete:
                title.gameObject.transform.SetParent(titleTopTransform);
                title.gameObject.transform.localPosition = Vector2.zero;
                SetSubTitle(CampaignLocalisation.GetLocalisedCampaignKey("campaign_mainmenu_played_button", true));
                subtitle.gameObject.SetActive(true);
                break;
            case DataContainer.State.Countdown:
                title.gameObject.transform.SetParent(titleTopTransform);
                title.gameObject.transform.localPosition = Vector2.zero;
                SetSubTitle(GetSubtitleTextUntilChallengeStart());
                subtitle.gameObject.SetActive(true);
                break;
            case DataContainer.State.ActivePlayable:
                title.gameObject.transform.SetParent(titleTopTransform);
                title.gameObject.transform.localPosition = Vector2.zero;
                SetSubTitle(GetSubtitleTextUntilNextChallenge());
                subtitle.gameObject.SetActive(true);
                break;
            case DataContainer.State.Collection:
                break;
        }
    }

    void SetTitle(string str)
    {
        title.ForceSetText(str);
    }

    void SetSubTitle(string str)
    {
        subtitle.ForceSetText(str);
    }

    /// <summary>
    /// Whether today's level was played is read from the active-or-next seasonal campaign, while
    /// the wait comes from this button's own data. Only whole days are shown, so 1 day 20 h
    /// displays as 1.
    /// </summary>
    string GetSubtitleTextUntilNextChallenge()
    {
        DataContainer campaign = DataHolder.Instance.GetActiveorNextSeasonalCampaign();
        if (campaign == null)
            return string.Empty;
        
        if (campaign.IsLevelOfTodayPlayed())
        {
            string campaignString = CampaignLocalisation.GetLocalisedCampaignKey("campaign_mainmenu_played_button", true);
            TimeSpan timeSpan = data.GetTimeUntilNextChallenge();

            return string.Format(campaignString, timeSpan.Days.ToString());
        }
        else
        {
            return CampaignLocalisation.GetLocalisedCampaignKey("campaign_mainmenu_play_button", true);
        }
    }
    /// <summary>
    /// Exactly one whole day uses the tomorrow text. Any other count, including 0, goes into the
    /// days text; for example, 3 days 5 h displays as 3.
    /// </summary>
    string GetSubtitleTextUntilChallengeStart()
    {
        TimeSpan timeSpan = data.GetTimeUntilStartChallenge();

        if (timeSpan.Days == 1)
        {
            return CampaignLocalisation.GetLocalisedCampaignKey("campaign_mainmenu_countdown_button_tomorrow", true);
        }
        else
        {
            string campaignString = CampaignLocalisation.GetLocalisedCampaignKey("campaign_mainmenu_countdown_button_days", true);

            int daysUntilChallenge = timeSpan.Days;

            return string.Format(campaignString, daysUntilChallenge.ToString());
        }
    }
}
