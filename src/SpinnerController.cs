/*
 * Loads the slice list from a client property, picks a prize and drives the spinner through one
 * spin, then pays out. Spin calls Init when needed, chooses the winner, hands Spinner a callback
 * and starts the spin. When the wheel settles, the callback either adds energy and pops the view
 * (type 0) or runs the hint animation that grants one hint (type 1). OnHide runs when the view
 * hides: it clears the spinner's stop guard and, after the first daily spin, asks once for push
 * permission.
 */
using System;
using System.Collections.Generic;
using Syreza;
using DG.Tweening;
using DG.Tweening.Core;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class SpinnerController : MonoBehaviour {

    public Spinner spinner;

    /// <summary>
    /// The same array Spinner receives, so indices match slice positions.
    /// </summary>
    private SpinnerItem[] spinnerItems;

    private bool inited = false;
	private bool hasData = false;

	public RectTransform spinnerContainer;
	private Vector3 spinnerContainerOrigLocalPos;

	//Hint Animation
	public Transform hintButtonIconTransform;
	public HintButtonParticleController hintButtonParticleController;
	public ParticleSystem hintParticles;

	//Sound
	public SpinnerSoundManager soundManager;

	//Notifications
	private bool dailySpin = false;
	/// <summary>
	/// PlayerPrefs key marking that the push prompt after a daily spin has already been shown.
	/// </summary>
	private string userDidSpin = "user_did_spin";
    private void Start()
    {
	    // Captured once, so Spin can undo the upward move made by AnimateAwaySpinner.
	    spinnerContainerOrigLocalPos = spinnerContainer.localPosition;

	    GetComponent<WBViewController> ().OnHidden += OnHide;
    }

    public bool IsInited()
    {
        return inited;
    }

    public void Init()
    {
        // The literal passed as the second argument lists eight segments with the single type 1
        // entry last, which matches GetHintSpinnerItem taking the last item.
        string jsonSegments = Common.GetClientProperty(GetSpinnerGroupSettingName(), "[{\n\t\"type\": 0,\n\t\"amount\": 2,\n\t\"percentage\": 12.857\n}, {\n\t\"type\": 0,\n\t\"amount\": 3,\n\t\"percentage\": 12.857\n}, {\n\t\"type\": 0,\n\t\"amount\": 4,\n\t\"percentage\": 12.857\n}, {\n\t\"type\": 0,\n\t\"amount\": 2,\n\t\"percentage\": 12.857\n}, {\n\t\"type\": 0,\n\t\"amount\": 3,\n\t\"percentage\": 12.857\n}, {\n\t\"type\": 0,\n\t\"amount\": 5,\n\t\"percentage\": 12.857\n}, {\n\t\"type\": 0,\n\t\"amount\": 2,\n\t\"percentage\": 12.857\n}, {\n\t\"type\": 1,\n\t\"amount\": 1,\n\t\"percentage\": 10\n}]");

        // On an empty setting, inited stays false and the next Spin calls Init again.
        if (jsonSegments == String.Empty)
        {
            return;
        }

        var values = JsonConvert.DeserializeObject <List<SpinnerItemData>>(jsonSegments);
        Debug.Log(jsonSegments);
        spinnerItems = new SpinnerItem[values.Count];
        for (var i = 0; i < values.Count; i++)
        {
            // The list index becomes the item id, which Spinner uses to find the slice angle.
            spinnerItems[i] = CreateSpinnerItem(values[i], i);
        }

        spinner.Init(spinnerItems);

        inited = true;
    }

    private class SpinnerItemData
    {
        public int type;
        public int amount;
        public float percentage;
    }

    private void OnHide()
    {
	    // Runs only after a daily spin, and only the first time ever, per the PlayerPrefs flag.
	    if (dailySpin)
	    {
		    if (PlayerPrefs.GetInt(userDidSpin, 0) == 0)
		    {
			    PlayerPrefs.SetInt(userDidSpin,1);
			    Notifier.Instance.AskToEnablePushAfterIntro();
		    }
	    }
        
        // Without this reset, SpinToWinningItem would return early on every later spin.
        spinner.isStopping = false;
    }

    /// <summary>
    /// A group outside 0 to 2 yields an empty name.
    /// </summary>
    public static string GetSpinnerGroupSettingName()
    {
        switch (HintometerLayoutAdjuster.GetSpinnerRewardGroup())
        {
            case 0:
                return "Spinner0";
            case 1:
                return "Spinner1";
            case 2:
                return "Spinner2";
            default:
                return string.Empty;
        }
    }

    #region SPINNER METHODS

    public void Spin(bool dailySpin = false)
    {
	    this.dailySpin = dailySpin;
	    // Puts the container back in case a previous hint win slid it away.
	    spinnerContainer.localPosition = spinnerContainerOrigLocalPos;

	    if (!inited)
        {
            Init();
        }

        // The prize is chosen before the spin starts; the wheel only shows this result.
        var winItem = GetWinningItem(dailySpin);
        spinner.SetWinItem(winItem, () => {
	        if (winItem.type == 0)
	        {
		        // text holds the amount as a string, so it is converted back to an integer here.
		        var energy = Convert.ToInt32(winItem.text);
		        HintometerController.Instance.AddEnergy(energy, 0.8f);
		        WBNavigationManager.Instance.Pop();
		        Tracker.TrackSpinnerWin(winItem.text, this.dailySpin);
	        }
	        else if(winItem.type == 1)
	        {
		        AnimateAwaySpinner();
		        AnimateUpHint();
	        }
	        
        });

        // Starts a right (negative z) spin; the wheel keeps going until a mouse release triggers
        // the stop.
        spinner.StartSpin(true, 1);

        if (soundManager != null)
        {
	        // Delays the start sound by 0.35 s, after the spin tween's own 0.15 s delay.
	        soundManager.Invoke("SpinnerStart", 0.35f);
        }
    }

    private SpinnerItem CreateSpinnerItem(SpinnerItemData data, int index)
    {
        var spinnerItem = new SpinnerItem();

        spinnerItem.id = index;
		spinnerItem.text = data.amount.ToString();
		spinnerItem.percentage = data.percentage;
		spinnerItem.type = data.type;

        return spinnerItem;
    }

    /// <summary>
    /// The first daily spin and the first non-daily spin are each forced to the hint item once,
    /// tracked by separate PlayerPrefs keys.
    /// </summary>
    private SpinnerItem GetWinningItem(bool dailySpin = false)
    {
        if (PlayerPrefs.GetInt("FirstSpin", 1) == 1 && dailySpin)
        {
            PlayerPrefs.SetInt("FirstSpin", 0);
            return GetHintSpinnerItem();
        }

        if (PlayerPrefs.GetInt("FirstSpinAfterAd", 1) == 1 && !dailySpin)
        {
            PlayerPrefs.SetInt("FirstSpinAfterAd", 0);
            return GetHintSpinnerItem();
        }

        // This is the int overload of Random.Range, so the roll is a whole number from 0 to 99.
        // Example with the default list: a roll of 30 passes 12.857 and 25.714 and stops at
        // 38.571, the third item. The method returns null if the percentages add up to less than
        // the roll.
        float percentage = Random.Range(0, 100);
        float percentageCounter = 0;

        for (var i = 0; i < spinnerItems.Length; i++)
        {
            var item = spinnerItems[i];
            percentageCounter += item.percentage;
            if (percentageCounter >= percentage)
            {
                Debug.Log("SPIN WINNER = " + i + ".(" + item.text + ")");
                return item;
            }
        }

        Debug.LogError("Failed to get winning item!");
        return null;
    }

	private SpinnerItem GetHintSpinnerItem()
	{
		// Always the last configured item, whatever its type.
		return spinnerItems[spinnerItems.Length -1];
	}


	#endregion

	#region SPINNER_ITEM_ANIMATIONS

	private void AnimateAwaySpinner()
	{
		var animTime = 0.5f;
		// The target is one container height higher, which slides the container up and out.
		var newPos = new Vector3(spinnerContainer.localPosition.x, spinnerContainer.localPosition.y + spinnerContainer.sizeDelta.y, spinnerContainer.localPosition.z);

		spinnerContainer.DOLocalMove(newPos, animTime);
	}

	private void AnimateUpHint()
	{
		//Hint sound
		soundManager.HintWin();

		// Saves the icon's local spot under its slice, then reparents it here, keeping its world
		// position, so the wheel's rotation no longer moves it.
		spinner.hintIconorigLocalPos = spinner.hintIcon.transform.GetComponent<RectTransform>().localPosition;
		var hintIcon = spinner.hintIcon;
		hintIcon.transform.SetParent(transform);

		var moveToCenterTime = 0.6f;
		// The fly-off starts 1.6 s in: the 0.6 s move to the centre plus a one-second pause.
		var delay = 1f + moveToCenterTime;

		var moveToHintButtonTime = 0.7f;
		var endSize = GetSizeScaleFromHintIcon();

		hintIcon.transform.DOMove(new Vector3(0,0, 0), moveToCenterTime);
		hintIcon.transform.DOScale(new Vector3(2,2,2), 0.3f);
		// The two scale tweens run in sequence: to 2 in 0.3 s, then to 4 with elastic easing once
		// the first ends.
		hintIcon.transform.DOScale(new Vector3(4, 4, 4), moveToCenterTime).SetEase(Ease.OutElastic).SetDelay(0.3f);
		// The background unblurs one second after the icon is upright.
		hintIcon.transform.DORotate(new Vector3(0, 0, 0), moveToCenterTime).SetEase(Ease.OutElastic).OnComplete(() => { Invoke("UnBlurBackground", 1f);  });

		Invoke("PlayHintParticles", 0.3f);

		// On the game screen, the icon flies to the hint button and shrinks to its size; elsewhere
		// it fades out in place. Both paths grant the hint, put the icon back under its slice and
		// pop the view.
		if (IsOnGameScreen())
		{
			hintIcon.transform.DOMove(hintButtonIconTransform.position, moveToHintButtonTime).SetEase(Ease.InCubic).SetDelay(delay);
			hintIcon.transform.DOScale(new Vector3(endSize, endSize, endSize), moveToHintButtonTime).SetEase(Ease.InCubic).SetDelay(delay).OnComplete(() =>
			{
				hintButtonParticleController.PlayParticlesWithDelay();
				GiveHint();
				ResetHintIcon();
				hintIcon.transform.DOScale(new Vector3(1, 1, 1), 0.05f);
				WBNavigationManager.Instance.Invoke("Pop", 0.75f);
			});
		}
		else
		{
		   hintIcon.DOFade(0, 0.5f).SetDelay(delay).OnComplete(() =>
			{
				MasterCommander.Instance.HintsManager.NotifyHintsGiven(1);
				GiveHint();
				ResetHintIcon();
				hintIcon.DOFade(1, 0.05f);
				hintIcon.transform.DOScale(new Vector3(1, 1, 1), 0.05f);
				WBNavigationManager.Instance.Pop();
			});
		}
	}

	private float GetSizeScaleFromHintIcon()
	{
		// Width ratio; a 40-wide icon and an 80-wide button give 2.
		return hintButtonIconTransform.GetComponent<RectTransform>().sizeDelta.x /spinner.hintIcon.transform.GetComponent<RectTransform>().sizeDelta.x;
	}

    private void UnBlurBackground()
    {
        WBNavigationManager.Instance.BlurBackground(false);
    }

	private void PlayHintParticles()
	{
		hintParticles.Play();
	}

	private bool IsOnGameScreen()
	{
		return HintometerController.Instance.onGameScreen;
	}

	private void ResetHintIcon()
	{
		spinner.hintIcon.transform.SetParent(spinner.hintIconParent);
		spinner.hintIcon.transform.GetComponent<RectTransform>().localPosition = spinner.hintIconorigLocalPos;

	}

	private void GiveHint()
	{
		// Grants one hint and tracks it under the stored daily flag.
		UserMethods.GiveHints(1, HintDepositRequest.SPINNERWIN, null);
		Tracker.TrackSpinnerWin("hint", dailySpin);
	}

	#endregion
}
