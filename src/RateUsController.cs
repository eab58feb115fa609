/*
 * Drives the rate-us popup as a small state machine. Start shows the stars and a "later" button; a
 * star tap moves to a positive or bad state by threshold; Button1 and Button2 act on the current
 * state. The show count and last-shown day of year live in PlayerPrefs, and IsTimeToShow checks
 * them against client properties. Rating or sending feedback sets the count to 99, so the count
 * check fails whenever the configured limit is 99 or less. Every exit reports a choice through
 * Tracker and closes the WBTAlertView on this object.
 */
using UnityEngine;
using UnityEngine.UI;
using Syreza;
using System;

public class RateUsController : MonoBehaviour
{
	public Image[] stars;
	public Color defaultColor;
	public Color selectedPositiveColor;
	public Color selectedColor;
	public Color buttonDefaultColor;
	public Color buttonPositiveColor;
	public Color buttonNegativeColor;
	public Text bodyText;
	public Text button1Text;
	public Image button1Image;
	public GameObject starsGO;
	public Text button2;
	public Text feedbackText;

	Localization localization;
	PopupState state;
	WBTAlertView alertView;
	int starsAmount;
	/// <summary>
	/// A rating of this many stars or more counts as positive; with 3, three to five stars lead to
	/// the store path.
	/// </summary>
	int positiveRatingThreshold = 3;

	void Start ()
	{
		alertView = GetComponent<WBTAlertView> ();
		localization = Fenlera.Singleton<MasterCommanderBase>.Instance.Localization;

		// The show is counted when the popup starts, whether or not the user interacts.
		WillShowPopup ();
		SetState (PopupState.Start);
	}

	void WillShowPopup ()
	{
		RatePopupShown = RatePopupShown + 1;
		DayOfYearShowed = DateTime.Now.DayOfYear;
	}

	public static bool IsTimeToShow (Level level)
	{
		bool shouldShow = false;

		// A null level allows the popup without any other check.
		if (level == null) {
			return true;
		}
			
		int daysBetweenShows = Common.GetClientProperty ("RateUsPopupDaysBetween", 7);
		int currentDayOfYear = DateTime.Now.DayOfYear;
		int lastDayOfYear = DayOfYearShowed;
		// Handles a year rollover by moving the stored day back 365 days. E.g. stored 360 and
		// today 3 give 3 - (-5) = 8 days.
		if (lastDayOfYear > currentDayOfYear) {
			lastDayOfYear -= 365;
		}
		// -1 means never shown, which is treated as one day past the interval.
		int daysFromLastShow = DayOfYearShowed == -1 ? daysBetweenShows + 1 : currentDayOfYear - lastDayOfYear;
		bool timePassForShow = daysFromLastShow >= daysBetweenShows;
		// Defaults are fewer than 2 shows, pack id above 7, and 7 days between shows; client
		// properties override them.
		bool wasNotShownTooManyTimes = RatePopupShown < Common.GetClientProperty ("RateUsPopups", 2);
		bool isPastMinPack = level.packId > Common.GetClientProperty ("RateUsPopupMinPack", 7);

		Debug.Log((" + + + IsTimeToShow " + timePassForShow + ", " + wasNotShownTooManyTimes + ", " + isPastMinPack));
		if (wasNotShownTooManyTimes && isPastMinPack && timePassForShow) {
			shouldShow = true;
		}

		return shouldShow;
	}

	static int RatePopupShown {
		get { 
			return PlayerPrefs.GetInt ("RatePopupShown", 0);
		}
		set { 
			PlayerPrefs.SetInt ("RatePopupShown", value);
		}
	}

	static int DayOfYearShowed {
		get { 
			return PlayerPrefs.GetInt ("rateUsPopupShowedDayOfYear", -1);
		}
		set { 
			PlayerPrefs.SetInt ("rateUsPopupShowedDayOfYear", value);
		}
	}

	public void TouchStar (Image touchedStar)
	{
		for (int i = 0; i < stars.Length; i++) {
			Image star = stars [i];
			if (touchedStar == star) {
				// Star index i means i+1 stars, so touching stars[1] with threshold 3 gives 2
				// stars and BadRating1. SetState runs before SetStars, so the colours reflect the
				// new count.
				if (i + 1 >= positiveRatingThreshold) {
					SetState (PopupState.PositiveRating);
				} else {
					SetState (PopupState.BadRating1);
				}
				SetStars (i + 1);
			}
		}
	}

	void SetStars (int starsAmount)
	{
		this.starsAmount = starsAmount;
		// Stars below the count take the positive or plain selected colour; the rest go back to
		// the default.
		Color newStarColor = starsAmount >= positiveRatingThreshold ? selectedPositiveColor : selectedColor;
		for (int i = 0; i < stars.Length; i++) {
			Image star = stars [i];
			star.color = i >= starsAmount ? defaultColor : newStarColor;
		}
	}

	/// <summary>
	/// Start: later. PositiveRating: submit rating. BadRating1: advance to the feedback form.
	/// BadRating2: submit feedback.
	/// </summary>
	public void Button1 ()
	{
		if (state == PopupState.Start) {
			OnLaterClicked ();
		} else if (state == PopupState.PositiveRating) {
			OnSubmitRatingClicked ();
		} else if (state == PopupState.BadRating1) {
			SetState (PopupState.BadRating2);
		} else if (state == PopupState.BadRating2) {
			OnSubmitFeedbackClicked ();
		}
	}

	public void Button2 ()
	{
		// The second button is shown only in BadRating2, where it dismisses the popup.
		if (state == PopupState.BadRating2) {
			OnLaterClicked ();
		}
	}

	void SetState (PopupState state)
	{
		// Each call first restores the shared layout (stars on, second button and feedback
		// hidden), so each case toggles only what differs.
		this.state = state;
		starsGO.SetActive (true);
		button2.transform.parent.gameObject.SetActive (false);
		feedbackText.transform.parent.gameObject.SetActive (false);

		switch (state) {
		case PopupState.Start:
			bodyText.text = localization.GetString ("RATE_RUZZLE_POPUP_SUBTITLE").ToUpper ();
			button1Text.text = localization.GetString ("RATE_RUZZLE_POPUP_MAYBE_LATER").ToUpper ();
			button1Image.color = buttonDefaultColor;
			SetStars (0);
			break;
		case PopupState.PositiveRating:
			bodyText.text = localization.GetString ("RATE_RUZZLE_POPUP_WE_LIKE_YOU").ToUpper ();
			button1Text.text = localization.GetString ("RATE_RUZZLE_POPUP_SUBMIT_REVIEW").ToUpper ();
			button1Image.color = buttonPositiveColor;
			break;
		case PopupState.BadRating1:
			bodyText.text = localization.GetString ("RATE_RUZZLE_POPUP_SUBTITLE").ToUpper ();
			button1Text.text = localization.GetString ("RATE_RUZZLE_POPUP_FEEDBACK").ToUpper ();
			button1Image.color = buttonNegativeColor;
			break;
		case PopupState.BadRating2:
			bodyText.text = localization.GetString ("RATE_RUZZLE_POPUP_IMPROVE_US").ToUpper ();
			button1Text.text = localization.GetString ("RATE_RUZZLE_POPUP_SUBMIT").ToUpper ();
			button1Image.color = buttonNegativeColor;
			starsGO.SetActive (false);
			feedbackText.transform.parent.gameObject.SetActive (true);
			button2.transform.parent.gameObject.SetActive (true);
			break;
		default:
			break;
		}
	}

	public void OnSubmitRatingClicked ()
	{
		// Records the star count, marks the user as rated and closes the popup, then opens the
		// store page.
		Tracker.TrackRateUs ("Rating", starsAmount.ToString ());
		DidRate ();
		alertView.Cancel();
		Social.Instance.OpenAppStorePage ();
	}

	public void OnLaterClicked ()
	{
		Tracker.TrackRateUs ("RateUsLater", string.Empty);
		alertView.Cancel();
	}

	public void OnCloseClicked ()
	{
		Tracker.TrackRateUs ("RateUsClosed", string.Empty);
		alertView.Cancel();
	}

	public void OnSubmitFeedbackClicked ()
	{
		Tracker.TrackRateUs ("Feedback", feedbackText.text);
		DidRate ();
		alertView.Cancel();
	}

	void DidRate ()
	{
		RatePopupShown = 99;
	}

	enum PopupState
	{
		Start,
		PositiveRating,
		BadRating1,
		BadRating2,
	}
}
