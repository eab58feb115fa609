// Stand-in for the ad mediation SDK (IronSource, global namespace): ads load at once and "show" by
// raising the SDK's events over the next frames; nothing is displayed.
using System;
using StubServices;
using UnityEngine;

public class IronSourceError
{
    private readonly int code;
    private readonly string description;

    internal IronSourceError(int code, string description) { this.code = code; this.description = description; }

    public int getErrorCode() { return code; }

    public string getDescription() { return description; }
}

public class IronSourcePlacement
{
    internal readonly string name;

    internal IronSourcePlacement(string name) { this.name = name; }
}

public static class IronSourceEvents
{
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
#pragma warning disable CS0414 // nobody clicks here
    public static event Action onInterstitialAdClickedEvent;
#pragma warning restore CS0414
    public static event Action onInterstitialAdClosedEvent;

    internal static void Clear()
    {
        onRewardedVideoAvailabilityChangedEvent = null; onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdRewardedEvent = null; onRewardedVideoAdClosedEvent = null; onRewardedVideoAdShowFailedEvent = null;
        onInterstitialAdReadyEvent = null; onInterstitialAdLoadFailedEvent = null; onInterstitialAdOpenedEvent = null;
        onInterstitialAdShowSucceededEvent = null; onInterstitialAdShowFailedEvent = null;
        onInterstitialAdClickedEvent = null; onInterstitialAdClosedEvent = null;
    }

    internal static void RewardedAvailability(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }
    internal static void RewardedOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); }
    internal static void RewardedRewarded(IronSourcePlacement p) { onRewardedVideoAdRewardedEvent?.Invoke(p); }
    internal static void RewardedClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }
    internal static void RewardedShowFailed(IronSourceError e) { onRewardedVideoAdShowFailedEvent?.Invoke(e); }
    internal static void InterstitialReady() { onInterstitialAdReadyEvent?.Invoke(); }
    internal static void InterstitialLoadFailed(IronSourceError e) { onInterstitialAdLoadFailedEvent?.Invoke(e); }
    internal static void InterstitialOpened() { onInterstitialAdOpenedEvent?.Invoke(); }
    internal static void InterstitialShown() { onInterstitialAdShowSucceededEvent?.Invoke(); }
    internal static void InterstitialShowFailed(IronSourceError e) { onInterstitialAdShowFailedEvent?.Invoke(e); }
    internal static void InterstitialClosed() { onInterstitialAdClosedEvent?.Invoke(); }
}

public class IronSource
{
    private static IronSource agent;
    private bool initialized, rewardedAvailable, interstitialReady, interstitialLoading;

    public static IronSource Agent
    {
        get
        {
            if (agent == null)
            {
                agent = new IronSource();
                // Unlike the SDK, each Player.Reset here swaps in a fresh agent and drops every
                // event handler, so scripts have to subscribe again after it.
                Deferred.Reset += () => { agent = new IronSource(); IronSourceEvents.Clear(); };
            }
            return agent;
        }
    }

    /// <summary>
    /// These four calls do nothing here, while the SDK passes each setting or signal on to its
    /// native layer.
    /// </summary>
    public void reportAppStarted() { }

    public void setConsent(bool consent) { }

    public void setUserId(string userId) { }

    public void shouldTrackNetworkState(bool track) { }

    public void onApplicationPause(bool paused) { }

    /// <summary>
    /// The app key is ignored here, unlike the SDK, which uses it to set up with its servers; the
    /// only other effect is a rewarded load that reports availability two frames later.
    /// </summary>
    public void init(string appKey)
    {
        if (initialized) return;
        initialized = true;
        LoadRewarded();
    }

    public void loadInterstitial()
    {
        if (!initialized)
        {
            Later(1, () => IronSourceEvents.InterstitialLoadFailed(new IronSourceError(510, "Load failed: init was not called")));
            return;
        }
        if (interstitialReady || interstitialLoading) return;
        interstitialLoading = true;
        Later(2, () =>
        {
            interstitialLoading = false;
            interstitialReady = true;
            IronSourceEvents.InterstitialReady();
        });
    }

    public bool isInterstitialReady() { return interstitialReady; }

    public void showInterstitial(string placement)
    {
        if (!interstitialReady)
        {
            Later(1, () => IronSourceEvents.InterstitialShowFailed(new IronSourceError(509, "No ads to show")));
            return;
        }
        interstitialReady = false;
        Debug.Log("Ads: showing an interstitial (placement " + placement + ")");
        Later(1, IronSourceEvents.InterstitialOpened);
        Later(2, IronSourceEvents.InterstitialShown);
        Later(3, IronSourceEvents.InterstitialClosed);
    }

    public void showRewardedVideo()
    {
        if (!rewardedAvailable)
        {
            Later(1, () => IronSourceEvents.RewardedShowFailed(new IronSourceError(509, "No ads to show")));
            return;
        }
        rewardedAvailable = false;
        Debug.Log("Ads: showing a rewarded video");
        Later(1, () => { IronSourceEvents.RewardedOpened(); IronSourceEvents.RewardedAvailability(false); });
        Later(2, () => IronSourceEvents.RewardedRewarded(new IronSourcePlacement("DefaultRewardedVideo")));
        Later(3, () => { IronSourceEvents.RewardedClosed(); LoadRewarded(); });
    }

    private void LoadRewarded()
    {
        Later(2, () =>
        {
            rewardedAvailable = true;
            IronSourceEvents.RewardedAvailability(true);
        });
    }

    // Callbacks queued before a Player.Reset belong to the old agent and are dropped with it.
    private void Later(int frames, Action action)
    {
        Deferred.Run(frames, () => { if (agent == this) action(); });
    }
}
