/*
 * Drives the spinner button through four states: nothing available, banked free spins, an
 * ad-funded spin, and hidden. The free-spin count lives in PlayerPrefs under freeSpinAmountKey and
 * overrides any requested state while it is positive. AdManager's repeating availability callback,
 * campaign swaps, free-spin grants and button presses all route through SetState. SetState updates
 * the sprite, scale, flare, ad icon and count label together. Outside the main campaign the button
 * is hidden whatever state is requested.
 */
using Syreza;
using Fenlera;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class SpinnerButtonController : MonoBehaviour
{
    [SerializeField] WBViewController spinnerViewController;
    [SerializeField] GameObject spinnerButton;
    [SerializeField] Sprite spinnerActiveSprite;
    [SerializeField] Sprite notAvailableSprite;
    [SerializeField] GameObject flare;
    [SerializeField] GameObject adIcon;
    [SerializeField] Text amountText;
    [SerializeField] ParticleSystem addedFreeSpinPs;

    /// <summary>
    /// AdManager.ShowSpinnerAd sets this to true. It is cleared once the next
    /// NotAvailable-to-AdSpin change has tracked "loaded", so each opened ad yields one load event
    /// across all instances.
    /// </summary>
    public static bool shouldTrackLoad;

    public System.Action OnFreeSpinRewarded;

    enum State
    {
        NotAvailable,
        FreeSpin,
        AdSpin,
        Hide
    }
    State state;

    public static readonly string freeSpinAmountKey = "freeSpinAmountKey";

    void Start()
    {
        // AdManager invokes this callback every 3 seconds once its mediator starts. OnDestroy
        // removes both subscriptions, but only while their singletons are still alive.
        AdManager.Instance.OnSpinnerAdAvailable += AdSpinAvailable;
        DataHolder.Instance.OnCampaignSwapped += OnCampaignSwitched;
        SetState(State.NotAvailable);
    }

    void OnDestroy()
    {
        if (AdManager.IsAlive()) { AdManager.Instance.OnSpinnerAdAvailable -= AdSpinAvailable; }
        if (DataHolder.IsAlive()) { DataHolder.Instance.OnCampaignSwapped -= OnCampaignSwitched; }
    }

    public void AddFreeSpinsAvailable(int amount, float particleSystemDelay = 0)
    {
        // For example, a stored count of 2 plus an amount of 1 saves 3. The particle effect then
        // plays after particleSystemDelay seconds.
        PlayerPrefs.SetInt(freeSpinAmountKey, GetFreeSpinAmount() + amount);
        PlayerPrefs.Save();

        SetState(State.FreeSpin);
        // Invoked by name, so renaming PlayAddFreeSpinParticleSystem silently stops
        // the effect.
        Invoke("PlayAddFreeSpinParticleSystem", particleSystemDelay);
    }

    void PlayAddFreeSpinParticleSystem()
    {
        // Outside the main campaign, no sound, particles or callback fire, although the count was
        // already increased.
        if (!DataHolder.Instance.ActiveCampaign.IsMain())
        {
            return;
        }

        AudioManager.Instance.PlayHint();
        addedFreeSpinPs.Play();
        if (OnFreeSpinRewarded != null)
        {
            OnFreeSpinRewarded();
        }
        else
        {
            Debug.LogError("SPINBUTTON CALLBACK WAS NULL");
        }
    }

    void AdSpinAvailable(bool canWatchAd)
    {
        // Availability updates are ignored until the spinner info pref equals 1.
        if (!HasSeenSpinnerInfo()) { return; }

        if (!canWatchAd)
        {
            SetState(State.NotAvailable);
        }
        else if (canWatchAd && state == State.NotAvailable)
        {
            if (shouldTrackLoad)
            {
                Tracker.TrackVideoAd("loaded");
                shouldTrackLoad = false;
            }
            SetState(State.AdSpin);
        }
    }

    void SetState(State requestedState = State.NotAvailable)
    {
        // Hide is applied before the spinner-info check below, so a non-main campaign hides the
        // button even before the info has been seen.
        if (requestedState == State.Hide || ShouldHideForCampaign())
        {
            this.state = State.Hide;
            this.spinnerButton.SetActive(false);
            ShowFlare(false);
            adIcon.SetActive(false);
            amountText.gameObject.SetActive(false);
            return;
        }
        if (!HasSeenSpinnerInfo() && RewardsManager.DailySpinnerWasIntroduced == 0)
        {
            return; // Dont remove this!! spinner info window will close unexpectedly!
        }

        // For example, pressing in FreeSpin with 2 spins left drops the count to 1. The following
        // SetState(NotAvailable) then resolves to FreeSpin with the label "x1".
        if (GetFreeSpinAmount() > 0) { requestedState = State.FreeSpin; }

        state = requestedState;

        if (!spinnerButton.activeSelf) { spinnerButton.SetActive(true); }

        switch (requestedState)
        {
            case State.NotAvailable:
                SetSprite(notAvailableSprite);
                this.spinnerButton.transform.localScale = new Vector3(1f, 1f, 1f);
                ShowFlare(false);
                adIcon.SetActive(false);
                amountText.gameObject.SetActive(false);
                break;
            case State.FreeSpin:
                SetSprite(spinnerActiveSprite);
                ShowFlare(true);
                adIcon.SetActive(false);
                amountText.gameObject.SetActive(true);
                amountText.text = "x" + GetFreeSpinAmount();
                break;
            case State.AdSpin:
                // State is already AdSpin at this point. Returning early keeps repeated updates
                // from restarting the pop-in: a scale from 0 to 1 over 0.5 seconds, after a 0.2
                // second delay, with a bounce.
                if (adIcon.activeSelf)
                {
                    return;
                }
                SetSprite(spinnerActiveSprite);
                this.spinnerButton.transform.localScale = new Vector3(0f, 0f, 0f);
                this.spinnerButton.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetDelay(0.2f).SetEase(Ease.OutBounce);
                ShowFlare(false);
                adIcon.SetActive(true);
                amountText.gameObject.SetActive(false);
                break;
        }
    }

    public void SpinnerButtonPressed()
    {
        // NotAvailable and Hide ignore presses. AdSpin opens the ad and drops straight to
        // NotAvailable; a later availability update can bring AdSpin back.
        switch (state)
        {
            case State.NotAvailable:
                break;
            case State.FreeSpin:
                WBNavigationManager.Instance.Push(spinnerViewController);
                spinnerViewController.GetComponentInChildren<SpinnerController>().Spin(true);
                RemoveFreeSpin();
                SetState(State.NotAvailable);
                break;
            case State.AdSpin:
                AdManager.Instance.ShowSpinnerAd();
                SetState(State.NotAvailable);
                break;
        }
    }

    int GetFreeSpinAmount()
    {
        return PlayerPrefs.GetInt(freeSpinAmountKey, 0);
    }

    void RemoveFreeSpin()
    {
        PlayerPrefs.SetInt(freeSpinAmountKey, GetFreeSpinAmount() - 1);
        PlayerPrefs.Save();
    }

    void SetSprite(Sprite sprite) { spinnerButton.GetComponent<Image>().sprite = sprite; }

    bool HasSeenSpinnerInfo() { return PlayerPrefs.GetInt(StoreIntroManager.spinnerInfoPref, 0) == 1; }

    public void ShowFlare(bool show)
    {
        if (show)
        {
            if (!flare.activeSelf) { flare.SetActive(true); }
            // Each 20s full turn restarts itself for as long as the flare stays active; a turn
            // already running is replaced, not joined.
            DOTween.Kill(flare.transform);
            flare.transform.DORotate(new Vector3(0f, 0f, 360f), 20f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).OnComplete(() =>
            {
                if (flare.activeSelf)
                {
                    ShowFlare(true);
                }
            });
        }
        else {
            // Killing the rotation before deactivating stops the self-restarting chain of turns.
            DOTween.Kill(flare.transform);
            flare.SetActive(false);
        }
    }

    void OnCampaignSwitched()
    {
        // The checks run in priority order: campaign hiding, then banked free spins, then ad
        // availability.
        if (ShouldHideForCampaign())
        {
            SetState(State.Hide);
        }
        else if (GetFreeSpinAmount() > 0)
        {
            SetState(State.FreeSpin);
        }
        else if (AdManager.Instance.CanShowAd())
        {
            SetState(State.AdSpin);
        }
        else
        {
            SetState(State.NotAvailable);
        }
    }

    bool ShouldHideForCampaign()
    {
        return !DataHolder.Instance.ActiveCampaign.IsMain();
    }
}
