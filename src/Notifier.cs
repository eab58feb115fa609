/*
 * Routes the game's pop-ups and toasts through one singleton component. Each public method builds
 * an alert data object, attaches confirm, cancel or hidden callbacks, and hands a serialized
 * prefab to the AlertViewManagerNew singleton, either at once or after a delay. Delays run through
 * coroutines or Invoke, so this component must stay active for them to complete. Campaign alerts
 * also push a DataContainer into the shown view's ForceCampaignDataInChildren component.
 * Push-permission prompts return early when notifications are already enabled, and toasts are
 * instantiated from a prefab under this object.
 */
using Fenlera;
using Syreza;
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Notifier : Singleton<Notifier>
{
    [SerializeField] WBTAlertView rebrandInfoPrefab;
    [SerializeField] WBTAlertView rateUsAlertPrefab;
    [SerializeField] WBTAlertView enableNotificationsAlertPrefab;
    [SerializeField] WBTAlertView forceUpdateAlertPrefab;
    [SerializeField] WBTAlertView adButtonInfoPrefab;
    [SerializeField] WBTAlertView dailySpinnerInfoPrefab;
    [SerializeField] WBTAlertView freePackIntroPrefab;
    [SerializeField] WBTAlertView discountedPackIntroPrefab;
    [SerializeField] WBTAlertView campaignIntroPrefab;
    [SerializeField] WBTAlertView campaignCountdownPrefab;
    [SerializeField] WBTAlertView campaignRewardInfoPrefab;
    [SerializeField] WBTAlertView campaignRewardUserPrefab;
    [SerializeField] WBTAlertView campaignFollowUsPrefab;
    /// <summary>
    /// genericAlert backs ShowMessage, so every prompt built in code with localized strings uses
    /// this one view, with its title, body and button texts taken from MessageChoiceAlertData.
    /// </summary>
    [SerializeField] MessageChoiceAlertView genericAlert;
    [SerializeField] WBViewController storeViewController;
    [SerializeField] GameObject toastPrefab;
    [SerializeField] Transform toastTarget;


    private void Start()
    {
        // Invoke looks the method up by its name string, so renaming ShowRebrandIntroduction
        // silently stops this check, which runs 1.2 seconds after Start.
        Invoke("ShowRebrandIntroduction", 1.2f);
    }

    

    public void ShowRateUsAlert(Level level, float delay)
    {
        StartCoroutine(TryShowRateUs(level, delay));
    }

    private IEnumerator TryShowRateUs(Level level, float delay)
    {
        yield return new WaitForSeconds(delay);

        // A null level skips the RateUsController timing check, so the alert is shown
        // unconditionally after the delay; otherwise the controller decides.
        if (level == null || RateUsController.IsTimeToShow(level))
        {
            var data = new ChoiceAlertData();
            Singleton<AlertViewManagerNew>.Instance.ShowFirst(rateUsAlertPrefab, data);
        }        
    }


    public void ShowMessage(MessageChoiceAlertData data)
    {
        Singleton<AlertViewManagerNew>.Instance.ShowFirst(genericAlert, data);
    }

    public void ShowCampaignInfo(MessageChoiceAlertData data)
    {
        Singleton<AlertViewManagerNew>.Instance.ShowFirst(campaignIntroPrefab, data);
    }

    public void ShowCampaignRewardInfo()
    {
        var data = new MessageChoiceAlertData();
        Singleton<AlertViewManagerNew>.Instance.ShowFirst(campaignRewardInfoPrefab, data);
    }

    public void ShowCampaignRewardUser(MessageChoiceAlertData data, DataContainer campaignData)
    {
        AlertViewNew alertView = Singleton<AlertViewManagerNew>.Instance.ShowFirst(campaignRewardUserPrefab, data);
        TryForceCampaignData(alertView, campaignData);
    }

    /// <summary>
    /// Does nothing when no campaign data is given or the view has no ForceCampaignDataInChildren
    /// component, so callers may pass null.
    /// </summary>
    private void TryForceCampaignData(AlertViewNew alertView, DataContainer data)
    {
        if (data == null)
        {
            return;
        }

        ForceCampaignDataInChildren forceCampaignData = alertView.GetComponent<ForceCampaignDataInChildren>();
        if (forceCampaignData != null)
        {
            forceCampaignData.ForceDataInChildren(data);
        }
    }

    public void ShowRebrandIntroduction()
    {
        const string key = "rebrandingIntroduced";
        string installedVersion = Singleton<MasterCommanderBase>.Instance.GetInstallationVersion();
        Version ourVersion = new Version(installedVersion);
        Version refVersion = new Version("1.6.0");
        // A negative result means the installed version is below 1.6.0: "1.5.3" compares lower and
        // qualifies, while "1.6.0" compares equal and does not.
        int compareResult = ourVersion.CompareTo(refVersion);
        bool isFirstTimeWith160VersionInstalled = compareResult < 0;
        // A missing key defaults to 0, which counts as not shown yet.
        bool introductionWasShownBefore = PlayerPrefs.GetInt(key, 0) != 0;

        if (isFirstTimeWith160VersionInstalled && introductionWasShownBefore == false)
        {
            // The flag is written before the alert is shown, so the two-hint reward is offered at
            // most once, even if the player never confirms.
            PlayerPrefs.SetInt(key, 1);
            var data = new MessageChoiceAlertData();

            data.OnConfirm += () =>
            {
                UserMethods.GiveHints(2, HintDepositRequest.REBRAND_HINTS, null);
                Singleton<MasterCommanderBase>.Instance.HintsManager.NotifyHintsGiven(2, 1f);
            };
            Singleton<AlertViewManagerNew>.Instance.Show(rebrandInfoPrefab, data, 0);
        }
    }

    public void ShowSpinnerIntroduction()
    {
        var data = new MessageChoiceAlertData();
        data.OnHidden += () =>
        {
            Singleton<RewardsManager>.Instance.RewardDailySpin("notSet");
        };
        // The introduced flag is set when the alert is requested; the daily spin itself is granted
        // only from OnHidden, once the alert closes.
        RewardsManager.DailySpinnerWasIntroduced = 1;
        Singleton<AlertViewManagerNew>.Instance.Show(dailySpinnerInfoPrefab, data, 0);
    }

    private IEnumerator AskToEnablePushAfterHintometerIsDoneAnimating()
    {
        //Will wait for at least a frame to wait for animation to start - weird but IsAnimatingHintometer will return false if animation didnt process yet

        yield return new WaitForSeconds(0.55f);

        // Polls every 0.1 seconds until the hintometer reports it has stopped animating, so the
        // push prompt appears after that animation; the loop has no timeout.
        while (Singleton<HintometerController>.Instance.IsAnimatingHintometer())
        {
            yield return new WaitForSeconds(0.1f);
        }

        MessageChoiceAlertData data = new MessageChoiceAlertData();
        data.titleText = Singleton<MasterCommanderBase>.Instance.Localization.GetString("daily_spinner_notifications_title").ToUpper();
        data.bodyText = Singleton<MasterCommanderBase>.Instance.Localization.GetString("daily_spinner_notifications_body").ToUpper();
        data.confirmButtonText = Singleton<MasterCommanderBase>.Instance.Localization.GetString("daily_spinner_notifications_yes_button").ToUpper();
        data.cancelButtonText = Singleton<MasterCommanderBase>.Instance.Localization.GetString("daily_spinner_notifications_later_button").ToUpper();

        data.OnConfirm += () =>
        {
            Tracker.TrackEnablePushAfterDailySpinner("1");
            Singleton<MasterCommanderBase>.Instance.LocalNotificationController.RegisterForNotifications();
        };

        data.OnCancel += () =>
        {
            Tracker.TrackEnablePushAfterDailySpinner("0");
        };

        ShowMessage(data);
    }

    public void AskToEnablePushAfterPlayedCampaignLevel()
    {
        if (Singleton<MasterCommanderBase>.Instance.LocalNotificationController.HasEnabledNotifications)
        {
            return;
        }

        var data = new MessageChoiceAlertData();
        data.titleText = Singleton<MasterCommanderBase>.Instance.Localization.GetString("campaign_level_notifications_title").ToUpper();
        data.bodyText = Singleton<MasterCommanderBase>.Instance.Localization.GetString("campaign_level_notifications_body").ToUpper();
        // The campaign prompt reuses the daily spinner's yes and later button texts.
        data.confirmButtonText = Singleton<MasterCommanderBase>.Instance.Localization.GetString("daily_spinner_notifications_yes_button").ToUpper();
        data.cancelButtonText = Singleton<MasterCommanderBase>.Instance.Localization.GetString("daily_spinner_notifications_later_button").ToUpper();

        data.OnConfirm += () =>
        {
            // Tracking records "1" for accept and "0" for decline, and registration for
            // notifications happens only on accept.
            Tracker.TrackGuiInteraction("Campaign_DisplayEnablePush", string.Empty, "1");
            Singleton<MasterCommanderBase>.Instance.LocalNotificationController.RegisterForNotifications();
        };

        data.OnCancel += () =>
        {
            Tracker.TrackGuiInteraction("Campaign_DisplayEnablePush", string.Empty, "0");
        };

        ShowMessage(data);
    }

    public void AskToEnablePushAfterIntro()
    {
        // Only iPhone builds without notifications enabled get this prompt, and it is delayed by
        // the coroutine that waits for the hintometer.
        if (Singleton<MasterCommanderBase>.Instance.LocalNotificationController.HasEnabledNotifications)
        {
            return;
        }

        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return;
        }

        StartCoroutine(AskToEnablePushAfterHintometerIsDoneAnimating());
    }

    public void ShowEnableNotificationsAlert(Action onConfirm)
    {
        var data = new ChoiceAlertData()
        {
            OnConfirm = () => { onConfirm(); }
        };
        Singleton<AlertViewManagerNew>.Instance.Show(enableNotificationsAlertPrefab, data, 0f);
    }

    public void ShowCountdownAlert()
    {
        MessageChoiceAlertData data = new MessageChoiceAlertData();
        string campaignName = CampaignLocalisation.GetLocalisedCampaignKey("campaign_name", false);
        DataContainer campaign = Singleton<DataHolder>.Instance.GetActiveorNextSeasonalCampaign();
        string campaignKey = campaign.GetCampaignKey();

        data.titleText = campaignName;
        string bodyText = Singleton<MasterCommanderBase>.Instance.Localization.GetString("campaign_countdown_alert_body");
        string collectibleName = CampaignLocalisation.GetLocalisedCampaignKey("campaign_collectable_multiple_" + campaignKey, false);
        // The localized body is a format string whose {0} receives the campaign name and {1} the
        // plural collectible name, looked up with the campaign key as suffix, e.g. key "winter"
        // reads "campaign_collectable_multiple_winter".
        data.bodyText = string.Format(bodyText, campaignName, collectibleName);
        data.confirmButtonText = Singleton<MasterCommanderBase>.Instance.Localization.GetString("campaign_countdown_alert_button");

        AlertViewNew alertView = Singleton<AlertViewManagerNew>.Instance.Show(campaignCountdownPrefab, data, 0f);
        // The campaign is fetched again here so its data can be applied to the countdown view's
        // children.
        TryForceCampaignData(alertView, Singleton<DataHolder>.Instance.GetActiveorNextSeasonalCampaign());
    }

    public void ShowForceUpgrade()
    {
        var data = new ChoiceAlertData()
        {
            OnConfirm = () => { Singleton<SocialManager>.Instance.OpenAppStorePage(); }
        };
        Singleton<AlertViewManagerNew>.Instance.ShowFirst(forceUpdateAlertPrefab, data);
    }

    public void ShowAdButtonInfo(float delay = 0.75f)
    {
        StartCoroutine(ShowDelayed(adButtonInfoPrefab, delay));
    }

    public void ShowCampaignFollowUsInfo(float delay = 0.75f, DataContainer campaignData = null, bool returnToMainCampaign = false)
    {
        var data = new MessageChoiceAlertData()
        {
            OnConfirm = () => 
            {
                // Confirm prefers the active or next campaign's shareable link and falls back to
                // the Facebook page when there is no campaign or the link is null or empty.
                DataContainer activeCampaign = Singleton<DataHolder>.Instance.GetActiveorNextSeasonalCampaign();
                if (activeCampaign != null)
                {
                    string shareableLink = activeCampaign.GetShareableLink();
                    if (!string.IsNullOrEmpty(shareableLink))
                    {
                        Application.OpenURL(shareableLink);
                        return;
                    }
                }

                SocialManager.OpenFacebookPage();             
            },

            OnHidden = () =>
            {
                // returnToMainCampaign is captured by the closure, so the main campaign is
                // activated only when this alert is hidden.
                if (returnToMainCampaign)
                {
                    Singleton<DataHolder>.Instance.ActivateMainCampaign();
                }
            }
        };

        var alertView = Singleton<AlertViewManagerNew>.Instance.Show(campaignFollowUsPrefab, data, delay);
        // Uses the campaignData argument, so the default null leaves the view's children
        // untouched.
        TryForceCampaignData(alertView, campaignData);
    }

    public void ShowFreePackInfo(float delay = 0.75f)
    {
        var data = new ChoiceAlertData()
        {
            OnConfirm = () => { Singleton<NavigationManager>.Instance.Push(storeViewController); }
        };
        // Both pack intros open the store view on confirm; the delay elapses in ShowDelayed before
        // the alert is requested.
        StartCoroutine(ShowDelayed(freePackIntroPrefab, delay, data));
    }

    public void ShowDiscountedPackInfo(float delay = 0.75f)
    {
        var data = new ChoiceAlertData()
        {
            OnConfirm = () => { Singleton<NavigationManager>.Instance.Push(storeViewController); }
        };
        StartCoroutine(ShowDelayed(discountedPackIntroPrefab, delay, data));
    }

    public void TryShowGiveHintPopup()
    {
        DateTime? lastPlayed = Singleton<MasterCommanderBase>.Instance.GetLastPlayedDate();
        // No last played date means there is no reference day, so no popup is shown.
        if (lastPlayed == null)
        {
            return;
        }

        NotificationData[] sequence = Singleton<MasterCommanderBase>.Instance.LocalNotificationController.GetNotificationSequence();

        if (sequence != null)
        {
            for (int i = 0; i < sequence.Length; i++)
            {
                NotificationData curNotif = sequence[i];

                // Only HintReward entries are checked, in sequence order; the first whose day
                // lands on today shows the popup and the break stops the loop, so one call grants
                // at most one hint.
                if (curNotif != null && curNotif.type == LocalNotificationController.NotificationType.HintReward)
                {
                    DateTime lastPlayDate = lastPlayed.Value;
                    // The offset is the notification's own day value, e.g. last played on the 3rd
                    // with day 2 matches on the 5th.
                    DateTime rewardDate = lastPlayDate.AddDays(curNotif.day);

                    // Comparing Date drops the time of day, so any moment on the matching local
                    // calendar day counts.
                    if (rewardDate.Date == DateTime.Now.Date)
                    {
                        var loc = Singleton<MasterCommanderBase>.Instance.Localization;

                        MessageChoiceAlertData data = new MessageChoiceAlertData();
                        data.titleText = loc.GetString("hint_reward_claim_title").ToUpper();
                        data.bodyText = loc.GetString("hint_reward_claim_body_1").ToUpper();
                        data.confirmButtonText = loc.GetString("hint_reward_claim_button").ToUpper();
                        // Not dismissable, so the popup closes through its confirm button, which
                        // grants the hint.
                        data.isDismissable = false;
                        data.OnConfirm += () =>
                        {
                            UserMethods.GiveHints(1, HintDepositRequest.FROM_NOTIFICATION, null);
                            Singleton<MasterCommanderBase>.Instance.HintsManager.NotifyHintsGiven(1, 0);
                        };
                        ShowMessage(data);
                        Debug.Log("Trigger Give Hint Popup");

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits first and checks the prefab afterwards, so a null prefab simply produces no alert;
    /// data defaults to null for alerts that need no callbacks.
    /// </summary>
    private IEnumerator ShowDelayed(WBTAlertView alertView, float delay, AlertViewData data = null)
    {
        yield return new WaitForSeconds(delay);
        if (alertView != null)
        {
            Singleton<AlertViewManagerNew>.Instance.Show(alertView, data, 0f);
        }
    }

    public void Toast(string message)
    {
        Toast(message, MessageType.Info);
    }

    public void ToastError(string message)
    {
        Toast(message, MessageType.Error);
    }

    void Toast(string message, MessageType type)
    {
        // The spawn point sits 150 units above toastTarget in its local coordinates.
        Vector3 spawn = new Vector3(toastTarget.localPosition.x, toastTarget.localPosition.y + 150, toastTarget.localPosition.z);
        GameObject toast = Instantiate(toastPrefab, spawn, Quaternion.identity);
        // With worldPositionStays false the instantiated position values are kept as local ones,
        // so the spawn vector becomes the toast's local position under this object.
        toast.transform.SetParent(this.transform, false);
        var controller = toast.GetComponent<ToastController>();
        // The controller receives the message together with the target's local position.
        controller.Show(message, toastTarget.localPosition);
    }
}
