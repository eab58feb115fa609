using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Fenlera;
using Syreza;

public class AdManager : Singleton<AdManager>
{
    [SerializeField] WB2GameController gameController;
    Action<AdResult> OnComplete;
    public Action<bool> OnSpinnerAdAvailable;
    bool isRewardedVideoAvailable = false;

    bool isOpeningAd;

    [SerializeField] WBViewController spinnerViewController;

    [SerializeField] WBViewController removeAdsInterstitialViewController;

    public static int VideoAdCap
    {
        get
        {
            var cap = Common.GetClientProperty("VideoAdCapAndroid", -1);
            var playerAdCap = Common.GetClientProperty("VideoAdCapAndroidPayer", 0);
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                cap = Common.GetClientProperty("VideoAdCap", -1);
                playerAdCap = Common.GetClientProperty("VideoAdCapPayer", 0);
            }
            if (UserMethods.Player.payer || WB2IAPManager.IsPayer)
            {
                if (cap > 0)
                {
                    return playerAdCap;
                }
            }
            return cap;
        }
    }

    #region Interstitials

    // MAIN VELRONO CONFIG / PROPERTIES
    [Serializable]
    public class InterstitialConfig
    {
        public bool IsEnabled;
        public int FromChapter;
        public int MinTimeIntervalMinutes;
        public bool DisableIfPayer;
        public int AdsBetweenRemoveAdsInterstitial;
    }

    InterstitialConfig interstitialsConfig = null;
    float interstitialTryLoadInterval = 5; // seconds

    readonly string KEY_INTERSTITAL_WATCHED_COUNT = "interstital_watched_count";
    readonly string KEY_INTERSTITIAL_LAST_WATCHED = "interstitial_last_watched";

    public string interstitialPlacement = "online";

    bool isLoadingInterstitial = false;

    #endregion

    void Awake()
    {
    }

    void Start()
    {
        if (MasterCommanderBase.IsAmazon())
        {
            return;
        }

        Spitfire.Instance.QueueExecutor.ListenToRequests((Type request, TorroVel.Response response) => 
        {
            InitMediator();
        }, typeof(TorroVel.RequestLogin));
        Spitfire.Instance.QueueExecutor.ListenToRequests((Type request, TorroVel.Response response) =>
        {
            if (MagCenterTool.MagCenter.TermsOfService.HasBeenAccepted)
            {
                IronSource.Agent.setConsent(true);
            }
            InitInterstitials();
        }, typeof(TorroVel.RequestSettings));

        RegisterEvents();
    }

    void OnApplicationPause(bool isPaused)
    {
        if (MasterCommanderBase.IsAmazon())
        {
            return;
        }

        if (isPaused)
        {
            IronSource.Agent.onApplicationPause(isPaused);
            UnRegisterEvents();
        }
        else
        {
            RegisterEvents();
            IronSource.Agent.onApplicationPause(isPaused);
            if (!IronSource.Agent.isInterstitialReady())
            {
                Debug.Log("AdManager: Resuming application, no interstitial loaded.");
                TryLoadInterstitial();
            }
            else
            {
                Debug.Log("AdManager: Resuming application, interstitial already loaded.");
            }
        }
    }

    void InitMediator()
    {
        if (MasterCommanderBase.IsAmazon())
        {
            return;
        }

        IronSource.Agent.reportAppStarted();

        string iSUserId = Spitfire.Instance.QueueExecutor.UserId.ToString();
        string appKey = string.Empty;
        #if UNITY_IOS
        appKey = "YOUR_IRONSOURCE_IOS_APP_KEY";
        #elif UNITY_ANDROID
        appKey = "YOUR_IRONSOURCE_ANDROID_APP_KEY";
        #endif
        IronSource.Agent.setUserId(iSUserId);
        IronSource.Agent.init(appKey);
        IronSource.Agent.shouldTrackNetworkState(true);
        InvokeRepeating("CheckSpinnerAdAvailibility", 1, 3);
    }

    void InitInterstitials()
    {
        interstitialsConfig = Common.GetClientProperty<InterstitialConfig>("InterstitialConfig", null);
        TryLoadInterstitial();
    }

    void TryLoadInterstitial(float delay = 0f)
    {
        Debug.Log("AdManager: Attempting to load interstitial");
        if (interstitialsConfig == null)
        {
            Debug.Log("AdManager: interstitial config is null! Will not attempt to load interstitial.");
            return;
        }
        if (this.isLoadingInterstitial) {
            Debug.LogWarning("AdManager: Already load interstitial, return.");
            return;
        }
        bool isEnabled = interstitialsConfig.IsEnabled;
        bool disabledIfPayer = interstitialsConfig.DisableIfPayer && WB2IAPManager.IsPayer;
        if (!isEnabled || disabledIfPayer)
        {
            Debug.Log($"AdManager: Will not attempt interstitial load. IsEnabled {isEnabled} .. Disabled because is payer: {disabledIfPayer}");
            return;
        }
        if (IronSource.Agent.isInterstitialReady())
        {
            Debug.LogWarning("AdManager: Tried to load interstitial, but there is already one loaded! Will not attempt to load interstitial.");
            return;
        }
        this.isLoadingInterstitial = true;
        Debug.Log("AdManager:  LoadInsterstital");
        StartCoroutine(LoadInterstitialDelayed(delay));
    }

    IEnumerator LoadInterstitialDelayed(float delay) {
        yield return new WaitForSeconds(delay);
        Tracker.TrackInterstitialEvent("load", interstitialPlacement);
        IronSource.Agent.loadInterstitial();
    }

    public void TryShowInterstitial()
    {
        if (MasterCommanderBase.IsAmazon())
        {
            return;
        }

        if (interstitialsConfig == null)
        {
            Debug.LogError("AdManager: InterstitialsConfig is null");
            return;
        }

        if (!HasInterstitialMinIntervalPassed())
        {
            Debug.Log("AdManager: Will not show interstitial. Interval has not passed!");
            return;
        }

        if (!HasReachedRequiredChapter())
        {
            Debug.Log("AdManager: Will not show interstitial. Chapter is too low!");
            return;
        }

        bool isEnabled = interstitialsConfig.IsEnabled;
        bool disabledIfPayer = interstitialsConfig.DisableIfPayer && (UserMethods.Player.payer || WB2IAPManager.IsPayer);
        if (!isEnabled || disabledIfPayer)
        {
            Debug.Log($"AdManager: Will not attempt interstitial show. IsEnabled {isEnabled} .. Disabled because is payer: {disabledIfPayer}");
            return;
        }

        if (ShouldShowRemoveAdsInterstitial())
        {
            ShowRemoveAdsInterstitial();
        }
        else if (IronSource.Agent.isInterstitialReady())
        {
            Debug.Log("AdManager:  ShowInsterstital");
            IronSource.Agent.showInterstitial(interstitialPlacement);
        }
        else
        {
            Debug.LogWarning("AdManager: Tried to show interstitial but there is no interstitial to show! Showing remove ads interstitial");
            ShowRemoveAdsInterstitial();
            TryLoadInterstitial();
        }
    }

    void RegisterEvents()
    {
        // --- Rewarded ------//
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoShowFailEvent;
        // -----//

        // --- Interstitials ------//
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
        //-----//
    }

    void UnRegisterEvents()
    {
        // --- Rewarded ------//
        IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoShowFailEvent;
        // -----//

        // --- Interstitials ------//
        IronSourceEvents.onInterstitialAdReadyEvent -= InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent -= InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent -= InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent -= InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent -= InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;
        //-----//
    }

    public void RewardedVideoAdOpenedEvent()
    {
        Debug.Log("IronSource: (RewardedVideoAdOpenedEvent) RewardedVideo ad view has opened.");
    }

    public void RewardedVideoAdClosedEvent()
    {
        Debug.Log("IronSource: (RewardedVideoAdClosedEvent) RewardedVideo ad view is about to be closed.");
        OnCompleteCallBack(AdResult.Skipped);
    }

    public void RewardedVideoAvailabilityChangedEvent(bool available)
    {
        isRewardedVideoAvailable = available;
        Debug.Log("IronSource: (VideoAvailabilityChangedEvent) Availibility change, now: " + available);
    }

    public void VideoStartEvent()
    {
        Debug.Log("IronSource: (VideoStartEvent) video ad started playing.");
    }

    public void VideoEndEvent()
    {
        Debug.Log("IronSource: (VideoEndEvent) video ad finished playing.");
    }

    public void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        Debug.Log("IronSource: (RewardedVideoAdRewardedEvent) the user completed the video and should be rewarded.");
        OnCompleteCallBack(AdResult.Finished);
    }

    public void RewardedVideoShowFailEvent(IronSourceError error)
    {
        Debug.Log($"IronSource: (RewardedVideoShowFailEvent) errorcode: {error.getErrorCode()}, Description: {error.getDescription()}");
        OnCompleteCallBack(AdResult.Failed);
    }
    
    // Interstitials

    void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        isLoadingInterstitial = false;
        Debug.Log($"AdManager: Interstitial Ad load failed Event, attempting to reload interstitials in {interstitialTryLoadInterval} seconds.");
        Tracker.TrackInterstitialEvent("load_fail", interstitialPlacement);
        TryLoadInterstitial(interstitialTryLoadInterval);
    }

    void InterstitialAdShowSucceededEvent()
    {
        TryLoadInterstitial();
        Debug.Log("AdManager: Interstitial Ad show succeded Event");
    }

    void InterstitialAdShowFailedEvent(IronSourceError error)
    {
        Tracker.TrackInterstitialEvent("show_fail", interstitialPlacement);
        Debug.Log("AdManager: Interstitial Ad failed Event");
    }

    void InterstitialAdClickedEvent()
    {
        Tracker.TrackInterstitialEvent("clicked", interstitialPlacement);
        Debug.Log("AdManager: Interstitial Click Event");
    }

    void InterstitialAdClosedEvent()
    {
        Tracker.TrackInterstitialEvent("dismissed", interstitialPlacement);

        int watchedCount = PlayerPrefs.GetInt(KEY_INTERSTITAL_WATCHED_COUNT, 0);
        PlayerPrefs.SetInt(KEY_INTERSTITAL_WATCHED_COUNT, watchedCount + 1);
        Debug.Log("AdManager: Interstitial Ad Closed Event");
    }

    void InterstitialAdReadyEvent()
    {
        this.isLoadingInterstitial = false;
        Tracker.TrackInterstitialEvent("loaded", interstitialPlacement);
        Debug.Log("AdManager: Interstitial Ad Ready Event");
    }

    void InterstitialAdOpenedEvent()
    {
        Tracker.TrackInterstitialEvent("shown", interstitialPlacement);
        SetLastWatchedInterstitialTime();
        Debug.Log("AdManager: Interstitial Ad Opened Event");
    }

    #region Spinner ad

    void CheckSpinnerAdAvailibility()
    {
        if (OnSpinnerAdAvailable == null) { return; }

        if (CanShowAd())
        {
            OnSpinnerAdAvailable(true);
        }
        else
        {
            OnSpinnerAdAvailable(false);
        }
    }

    public bool CanShowAd()
    {
        return isRewardedVideoAvailable && (VideoAdCap < 0 || GetAdsWatchedToday() < VideoAdCap);
    }

    public void ShowAd(Action<AdResult> OnComplete)
    {
        Tracker.TrackVideoAd("clicked");
        if (CanShowAd())
        {
            this.OnComplete = OnComplete;
            IronSource.Agent.showRewardedVideo();
        }
        else
        {
            Notifier.Instance.Toast("Not available");
            OnComplete(AdResult.Failed);
        }
    }

    void OnCompleteCallBack(AdResult result)
    {
        if (OnComplete != null)
        {
            // One result per ad: the close that follows a reward reports nothing more.
            Action<AdResult> callback = OnComplete;
            OnComplete = null;
            callback(result);
        }
    }

    public void ShowSpinnerAd()
    {
        if (gameController.IsLevelCompletedAnimationRunning() || isOpeningAd)
        {
            return;
        }

        isOpeningAd = true;

        SpinnerButtonController.shouldTrackLoad = true;

        Instance.ShowAd((AdResult result) =>
        {
            isOpeningAd = false;
            switch (result)
            {
                case AdResult.Finished:
                    {
                        Tracker.TrackVideoAd("shown");
                        WBNavigationManager.Instance.Push(spinnerViewController);
                        spinnerViewController.GetComponentInChildren<SpinnerController>().Spin(false);

                        Instance.RegisterAdWatched();
                    }
                    break;
                case AdResult.Skipped:
                    Tracker.TrackVideoAd("skipped");
                    break;
                case AdResult.Failed:
                    Tracker.TrackVideoAd("failed");
                    break;
            }
        });
    }

    public enum AdResult
    {
        Finished,
        Skipped,
        Failed,
    }

    #endregion

    void ShowRemoveAdsInterstitial()
    {
        PlayerPrefs.SetInt(KEY_INTERSTITAL_WATCHED_COUNT, 0);
        WBNavigationManager.Instance.Push(removeAdsInterstitialViewController);
    }

    // After AdsBetweenRemoveAdsInterstitial interstitials have been watched (0 = never).
    bool ShouldShowRemoveAdsInterstitial()
    {
        int between = interstitialsConfig.AdsBetweenRemoveAdsInterstitial;
        return between > 0 && PlayerPrefs.GetInt(KEY_INTERSTITAL_WATCHED_COUNT, 0) >= between;
    }

    public void RegisterAdWatched()
    {
        PlayerPrefs.SetInt(GetAdsWatchedPrefId(), GetAdsWatchedToday() + 1);
        PlayerPrefs.Save();
    }

    int GetAdsWatchedToday()
    {
        return PlayerPrefs.GetInt(GetAdsWatchedPrefId(), 0);
    }

    string GetAdsWatchedPrefId()
    {
        return "ad_" + DateTime.UtcNow.ToShortDateString();
    }

    // Interstitial things

    void SetLastWatchedInterstitialTime()
    {
        Debug.Log("Set the last date to " + DateTime.Now.ToBinary().ToString());
        PlayerPrefs.SetString(KEY_INTERSTITIAL_LAST_WATCHED, DateTime.Now.ToBinary().ToString());
    }


    bool HasInterstitialMinIntervalPassed()
    {
        DateTime currentDate = System.DateTime.Now;
        string lastWatchedDateString = PlayerPrefs.GetString(KEY_INTERSTITIAL_LAST_WATCHED, null);
        if (lastWatchedDateString == null || lastWatchedDateString == string.Empty)
        {
            Debug.Log("AdManager: lastWatchedDateString was null, HasInterstitialMinIntervalPassed() returning true.");
            return true;
        }
        else
        {
            Debug.Log($"AdManager: lastWatchedDateString = {lastWatchedDateString}");
            try
            {
                long lastWatchedBinary = Convert.ToInt64(lastWatchedDateString);
                DateTime oldDate = DateTime.FromBinary(lastWatchedBinary);
                print($"AdManager: oldDate: {oldDate}");
                TimeSpan diff = currentDate.Subtract(oldDate);
                var diffMin = diff.TotalMinutes;
                print($"AdManager: Difference min: {diffMin}");
                return diffMin >= this.interstitialsConfig.MinTimeIntervalMinutes;
            }
            catch (System.FormatException)
            {
                Debug.LogError("AdManager: Failed to format date into string. HasInterstitialMinIntervalPassed() returning false. ");
            }
        }
        return false;
    }

    bool HasReachedRequiredChapter()
    {
        return Singleton<MasterCommanderBase>.Instance.ProgressManagerMain.CurrentRank + 1 >= interstitialsConfig.FromChapter;
    }
}
