/*
 * Drives a ten-step meter that grows one step per tween and, when full, grants one hint through a
 * short reward animation. AddEnergy queues units in remaining, and AnimateAdd uses them up one at
 * a time, with each step's completion starting the next. The chain pauses at a full bar while
 * OnEnergyFilled plays the reward, and the reward's completion restarts AnimateAdd. The energy is
 * saved after every step and read back by Init, which also measures the bar.
 */
using System.Collections;
using System.Collections.Generic;
using Syreza;
using DG.Tweening;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class HintometerController : Singleton<HintometerController> {

    [SerializeField] private Image meterImage;
    [SerializeField] private Image hintButtonIcon;
    [SerializeField] private Image hintometerHintIcon;
    [SerializeField] private ParticleSystem rewardParticles;
    [SerializeField] private ParticleSystem fillbarParticles;
    [SerializeField] private HintButtonParticleController hintButtonParticleController;
    [SerializeField] private WB2GameController gameController;
    /// <summary>
    /// Filled steps from 0 to maxAmount - 1; reaching maxAmount wraps it to 0 when the reward
    /// starts.
    /// </summary>
    private int currentAmount = 0;
    private bool isAnimatingHintReward = false;
    private Vector3 hintIconOrigPos;
    /// <summary>
    /// Full bar width as measured by Init; each step is width / maxAmount wide.
    /// </summary>
    private float width;
    public bool onGameScreen;
    private int maxAmount = 10;
    private float fillAnimationDuration = 0.28f;

    private bool isAnimatingEnergy = false;

    /// <summary>
    /// Energy units that are queued but not yet drawn.
    /// </summary>
    private int remaining = 0;

    public System.Action OnHintometerAnimationCompleted;

    void Start () {
    }

    /// <summary>
    /// Re-measures the bar and redraws it from saved energy whenever the rect resizes, since the
    /// step width depends on it.
    /// </summary>
    void OnRectTransformDimensionsChange()
    {
        Init();
    }

    private void Init()
    {
        width = GetComponent<RectTransform>().GetRealSizeForRectTransform().x;
        SetEnergy(UserProperties.Instance.playerProgress.currentHintometerEnergy);
    }

    public int AmountLeftToReward() {
        return maxAmount - currentAmount;
    }

    /// <summary>
    /// Queues the units, and returns while a chain is running so that chain draws them too. The
    /// first step starts after 0.2 s, plus delay when delay is non-zero.
    /// </summary>
    public void AddEnergy(int addAmount, float delay = 0)
    {
        if (currentAmount + addAmount >= maxAmount) { isAnimatingHintReward = true; }
        remaining += addAmount;
        if (isAnimatingEnergy) { return; }
        isAnimatingEnergy = true;
        if (delay == 0) { AnimateAdd(0.2f); } else { StartCoroutine(AnimateAddWithDelay(delay)); }
    }

    IEnumerator AnimateAddWithDelay(float delay) {
        yield return new WaitForSeconds(delay);
        AnimateAdd(0.2f);
    }

    /// <summary>
    /// Each chained step waits 0.6 times the previous delay: 0.2, 0.12, 0.072 s. Example: at 8 with
    /// 3 queued, steps reach 9 and 10, 10 wraps to 0 and starts the reward, and the reward's
    /// closing AnimateAdd draws the last unit to 1.
    /// </summary>
    private void AnimateAdd(float delay) {
        if (remaining == 0) {
            HintometerAnimationCompleted();
            return;
        }
        if (!fillbarParticles.gameObject.activeSelf) {
            fillbarParticles.gameObject.SetActive(true);
        }
        fillbarParticles.Play();

        // OnStart plays the step sound with the count before this step is added.
        meterImage.rectTransform
        .DOSizeDelta(new Vector2(GetFillWidth(currentAmount + 1), meterImage.rectTransform.sizeDelta.y), fillAnimationDuration).SetDelay(delay)
        .SetEase(Ease.OutCubic).OnComplete(() =>
            {
                currentAmount++;
                remaining--;
                //Check if energy is filled
                if(currentAmount == maxAmount)
                {
                    currentAmount = 0;
                    fillbarParticles.Stop();
                    fillbarParticles.gameObject.SetActive(false);
                    // Remembered so the reward can put the icon back after flying it to the hint
                    // button.
                    hintIconOrigPos = hintometerHintIcon.transform.position;
                    meterImage.rectTransform.sizeDelta = new Vector3(0, meterImage.rectTransform.sizeDelta.y);
                    OnEnergyFilled();
                }
                else
                {
                    AnimateAdd(delay * 0.6f);
                }
                // Saved after every step, so a full meter is stored as 0.
                UserProperties.Instance.playerProgress.currentHintometerEnergy = currentAmount;
                UserProperties.Instance.Save();
        }).OnStart(() => Singleton<AudioManager>.Instance.PlayHintometerStep(currentAmount));

    }

    /// <summary>
    /// Clears the flag so the next AddEnergy starts a new chain.
    /// </summary>
    private void HintometerAnimationCompleted() {
        fillbarParticles.Stop();
        isAnimatingEnergy = false;
        if (OnHintometerAnimationCompleted != null) {
            OnHintometerAnimationCompleted();
        }
    }


    public static int UserHasFilledHintometer
    {
        get { return PlayerPrefs.GetInt("UserHasFilledHintometer", 0); }
        set { PlayerPrefs.SetInt("UserHasFilledHintometer", value); }
    }

    /// <summary>
    /// Grants one hint in both branches, and each branch ends by calling AnimateAdd, so queued
    /// energy resumes only after the reward. isAnimatingEnergy stays true meanwhile, so AddEnergy
    /// only queues.
    /// </summary>
    private void OnEnergyFilled ()
    {
        float scaleFactor = 1.5f;
        float scaleDuration = 0.7f;
        float moveToHintButtonDuration = 1f;
        UserHasFilledHintometer = 1; // Only do this for the very first time the user fills the hintometer
        rewardParticles.Play();
        if (onGameScreen)
        {
            // The icon bounces to 1.5x, then flies to the hint button while scaling to 4x and back
            // to 1x; the hint is granted when the flight ends.
            hintometerHintIcon.transform.DOScale(new Vector3(scaleFactor, scaleFactor, scaleFactor), scaleDuration).SetEase(Ease.OutBounce)
                 .OnComplete(() =>
                {
                    Sequence sequence = DOTween.Sequence();

                    sequence.Append(hintometerHintIcon.transform.DOMove(hintButtonIcon.transform.position, moveToHintButtonDuration)
                                    .SetDelay(0.4f).SetEase(Ease.InOutCubic).OnComplete(() =>
                    {
                           isAnimatingHintReward = false;
                           UserMethods.GiveHints(1, HintDepositRequest.ENERGYFULL);
                           hintButtonParticleController.PlayParticlesWithDelay();
                           hintometerHintIcon.transform.position = hintIconOrigPos;
                            hintometerHintIcon.transform.localScale = new Vector3(0, 0, 0);
                            hintometerHintIcon.transform.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBounce);
                        AnimateAdd(0.2f);
                        gameController.DidFillHintometer();
                    }));
                     sequence.Join(hintometerHintIcon.transform.DOScale(new Vector3(4, 4, 4), moveToHintButtonDuration / 2).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        hintometerHintIcon.transform.DOScale(new Vector3(1, 1, 1), moveToHintButtonDuration / 2).SetEase(Ease.Linear);
                    }));
                    sequence.Play();
                });

            Singleton<AudioManager>.Instance.PlayEarnHint();
        } else {
            hintometerHintIcon.transform.DOScale(Vector3.one, scaleDuration).OnComplete(() =>
            {
                UserMethods.GiveHints(1, HintDepositRequest.ENERGYFULL);
                Singleton<MasterCommanderBase>.Instance.HintsManager.NotifyHintsGiven(1);
                AnimateAdd(0.2f);
            });
            Singleton<AudioManager>.Instance.PlayHint();
        }
            
        Tracker.TrackHintometer("filled_hint_reward", "1");
    }

    public void SetEnergy(int amount)
    {
        currentAmount = amount;
        meterImage.rectTransform.sizeDelta = new Vector2(GetFillWidth(currentAmount), meterImage.rectTransform.sizeDelta.y);
    }

    /// <summary>
    /// Example: width 500 gives 50 per step, so 3 steps are 150 wide.
    /// </summary>
    public float GetFillWidth(int amount)
    {
        return amount * (width / maxAmount);
    }

    /// <summary>
    /// Adds a tenth of a step past the fill edge and shifts from a left-edge x to a centre-based x:
    /// with width 500 at 3 steps, 150 + 5 - 250 = -95.
    /// </summary>
    public float GetAnimationDestinationXForLightning() {
        return (GetFillWidth(currentAmount) + (0.1f * width) / maxAmount) - (GetComponent<RectTransform>().GetRealSizeForRectTransform().x * 0.5f); 
    }

    public bool IsAnimatingHintometer()
    {
        return isAnimatingEnergy;
    }
}
