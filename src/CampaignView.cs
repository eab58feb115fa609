/*
 * Runs the campaign level list screen. It hooks its own show and hide events, fills the title,
 * description, collectable sprite and play button from the active campaign, and starts a level by
 * pushing the game view with this view as pack-completed target. LockAfterLevelCompleted holds
 * back the grid refresh on show until UnlockAfterLevelCompleted records progress, animates, and
 * opens either the push prompt or the reward. An info popup shows once per localized campaign
 * name, tracked in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Fenlera;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Syreza;

public class CampaignView : MonoBehaviour, IPackCompletedTarget
{
    [SerializeField]
    private WBViewController gameViewController;

    [SerializeField]
    private Transform levelCompleteRewardTarget;

    [SerializeField]
    private CampaignLevelGrid levelGrid;

    /// <summary>
    /// While true, OnWillShow skips the grid refresh, leaving the grid to be updated by
    /// UnlockAfterLevelCompleted through DidCompleteLevel.
    /// </summary>
    private bool lockForLevelCompleteAnimation = false;

    /// <summary>
    /// Holds the localized campaign name captured in OnWillShow.
    /// </summary>
    private string analyticsCampaignTitle = string.Empty;

    [SerializeField]
    private Image campaignCollectableImage;

    /// <summary>
    /// Set in OnWillShow from PlayerPrefs and cleared on the first OnShown, so the popup shows at
    /// most once per show.
    /// </summary>
    private bool showInfoPopup = true;

    /// <summary>
    /// These images act as editor-set colour swatches; only their colours are read, through the
    /// Get...Color methods.
    /// </summary>
    [SerializeField]
    private Image levelCompletedImageColor;
    [SerializeField]
    private Image levelMissedImageColor;
    [SerializeField]
    private Image levelTodayImageColor;
    [SerializeField]
    private Image levelFutureImageColor;

    [SerializeField]
    private HeaderTitleActivator headerTitleActivator;
    [SerializeField]
    private GameObject campaignTitle;
    [SerializeField]
    private CampaignViewPlayButton campaignViewPlayButton;
    [SerializeField]
    private WBText descriptionText;

    /// <summary>
    /// The view controller is optional; without it none of the show or hide handlers are
    /// subscribed.
    /// </summary>
    private void Start()
    {
        Fenlera.ViewController vc = GetComponent<Fenlera.ViewController>();
        if (vc != null)
        {
            vc.OnShown += OnShown;
            vc.OnWillHide += OnWillHide;
            vc.OnWillShow += OnWillShow;
            vc.OnHidden += OnDidHide;
        }

        levelGrid.Init(  this );
    }

    public Color GetCompletedColor()
    {
        return levelCompletedImageColor.color;
    }

    public Color GetMissedOutColor()
    {
        return levelMissedImageColor.color;
    }

    public Color GetTodayColor()
    {
        return levelTodayImageColor.color;
    }

    public Color GetFutureColor()
    {
        return levelFutureImageColor.color;
    }

    /// <summary>
    /// The level is looked up in pack 0 of the active campaign's level manager, with levelId as the
    /// index inside that pack.
    /// </summary>
    public void StartGame(int levelId = 0)
    {
        Level level = Fenlera.Singleton<DataHolder>.Instance.ActiveCampaign.GetLevelManager().GetLevelInPack( 0, levelId );
        gameViewController.GetComponent<WB2GameController>().SetLevel(level);
        // Registered before the push, so this view is already the target when the pushed game
        // runs.
        PackCompletedController.SetPackCompletedTarget(this);

        WBNavigationManager.Instance.Push(gameViewController);
    }

    public Transform GetTickTransform()
    {
        return campaignCollectableImage.transform;
    }

    /// <summary>
    /// Writing the key at once means later opens, including in new sessions, find it and skip the
    /// popup.
    /// </summary>
    private void OnShown()
    {
        if (!showInfoPopup) return;
        showInfoPopup = false;

        PlayerPrefs.SetInt(GetPopupShownKey(), 1);

        string campaignName = CampaignLocalisation.GetLocalisedCampaignKey("campaign_name", true);
        string campaignCollectableMultiple = CampaignLocalisation.GetLocalisedCampaignKey("campaign_collectable_multiple", true);

        string body = Singleton<MasterCommanderBase>.Instance.Localization.GetString("campaign_startpopup_body");

        // The template takes {0} as the campaign name and {1} as the plural collectable name; the
        // body is uppercased but the title is not.
        string messageBody = string.Format(body, campaignName, campaignCollectableMultiple).ToUpper();
        MessageChoiceAlertData campaignInfoData = new MessageChoiceAlertData
        {
            titleText = campaignName,
            bodyText = messageBody
        };

        Singleton<Notifier>.Instance.ShowCampaignInfo(campaignInfoData);
    }

    /// <summary>
    /// The key is built from the localized name, so the same campaign under another language counts
    /// as not yet seen.
    /// </summary>
    private string GetPopupShownKey()
    {
        string campaignName = CampaignLocalisation.GetLocalisedCampaignKey("campaign_name", true);
        return "campaign_info_popup_shown_" + campaignName;
    }


    private void OnWillShow()
    {
        DataContainer data = Singleton<DataHolder>.Instance.ActiveCampaign;

        // GetInt falls back to -1, so a never-written key gives true; any stored value of 0 or
        // more suppresses the popup.
        showInfoPopup = PlayerPrefs.GetInt(GetPopupShownKey(), -1) < 0;

        campaignCollectableImage.sprite = data.GetCollectableSprite();

        if (!lockForLevelCompleteAnimation)
        {
            levelGrid.UpdateState();
        }

        string descriptionFormat = CampaignLocalisation.GetLocalisedCampaignKey("campaign_levellist_description", false);
        // The collectable name for amount 0 fills {0} of the description template.
        descriptionText.ForceSetText(string.Format(descriptionFormat, data.GetCollectableNameForAmount( 0 )));


        // The header logo is hidden and the campaign title shown in its place; OnWillHide
        // deactivates the title again.
        headerTitleActivator.ShowLogo(false);

        campaignTitle.CustomActivate(true);
        campaignViewPlayButton.SetData(data);

        // The title is looked up as campaign_name_ plus the campaign key, and the same string
        // becomes analyticsCampaignTitle.
        string localizationKey = "campaign_name_" + data.GetCampaignKey();

        string campaignName = Singleton<MasterCommanderBase>.Instance.Localization.GetString( localizationKey );
        analyticsCampaignTitle = campaignName;
        campaignTitle.GetComponentInChildren<WBText>().ForceSetText( campaignName );
    }

    private void OnWillHide()
    {
        campaignTitle.CustomActivate(false);
    }

    private void OnDidHide()
    {

    }

    public void LockAfterLevelCompleted()
    {
        lockForLevelCompleteAnimation = true;
    }

    /// <summary>
    /// Clears the lock, tells the grid, pulses the collectable icon, then records the level under
    /// the campaign's year key.
    /// </summary>
    public void UnlockAfterLevelCompleted(int levelId)
    {
        lockForLevelCompleteAnimation = false;

        levelGrid.DidCompleteLevel(levelId);
        // Punch of 0.25 in x and y over 0.35 s with 10 vibrations and elasticity 1; z stays
        // unchanged.
        campaignCollectableImage.transform.DOPunchScale(new Vector3(0.25f, 0.25f, 0f), 0.35f, 10, 1f);
        ProgressManager progressManager = Singleton<DataHolder>.Instance.ActiveCampaign.GetProgressManager();
        progressManager.DidCompleteCampaignLevel(Singleton<DataHolder>.Instance.ActiveCampaign.GetKeyForYear(), levelId);

        // Level 0 prompts for push notifications after 1.5 s instead of a reward; every other
        // level triggers RewardUser after 0.6 s.
        if (levelId == 0)
        {
             StartCoroutine(ShowNotificationsPopup( 1.5f ));
        }
        else
        {
            StartCoroutine(ShowRewardPopup());
        }

    }

    private IEnumerator ShowNotificationsPopup( float delay )
    {
        // A realtime wait, so the delay still elapses when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime( delay );

        Tracker.TrackGuiShown("Campaign_DisplayEnablePush", "", "");
        Singleton<Notifier>.Instance.AskToEnablePushAfterPlayedCampaignLevel();
    }

    private IEnumerator ShowRewardPopup()
    {
        yield return new WaitForSecondsRealtime(0.6f);
        Singleton<DataHolder>.Instance.ActiveCampaign.RewardUser();
    }
}
