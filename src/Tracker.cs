/*
 * Every helper ends in TrackEvent, which passes screen, element and value unchanged to
 * VelronoEvents.LogEvent. The GUI helpers differ only in event type, and omitted arguments become
 * empty strings.
 */
using UnityEngine;
using Syreza;

/// <summary>
/// Thin wrappers that fix the screen and element names sent through VelronoEvents; changing a
/// string splits the analytics series.
/// </summary>
public class Tracker
{
	public static void TrackVideoAd (string element)
	{
		TrackGuiInteraction ("4002", "incentivized_video", element);
	}

	/// <summary>
	/// Both paths send element "spinner_win", so only the screen name separates daily spins from
	/// other spins.
	/// </summary>
	public static void TrackSpinnerWin (string value, bool dailySpin)
	{
		if (dailySpin) {
			TrackDailySpinnerWin(value);
		}
		else {
			TrackGuiInteraction ("Spinner", "spinner_win", value);
		}
	}

	public static void TrackDailySpinnerWin (string value)
	{
		TrackGuiInteraction ("DailySpinner", "spinner_win", value);
	}

	public static void TrackHintometer (string element, string value)
	{
		TrackGuiInteraction ("Hintometer", element, value);
	}

	public static void TrackEnablePushAfterDailySpinner (string value)
	{
		// Sends an empty element, so the value alone carries the detail.
		TrackGuiInteraction ("DailySpinnerEnablePush", string.Empty, value);
	}

	/// <summary>
	/// RateUsController passes the star count or the feedback text as value, and an empty value for
	/// the later and close choices.
	/// </summary>
	public static void TrackRateUs (string choice, string value = "")
	{
		TrackGuiInteraction ("RateUsPopup", choice, value);
	}

	/// <summary>
	/// An instance method, unlike the others, so callers need a Tracker object.
	/// </summary>
	public void TrackCampaignStarted (string campaignKey)
	{
		TrackGuiInteraction("Campaign", "started", campaignKey);
	}

	public static void TrackInterstitialEvent(string action, string placement)
	{
		TrackGuiInteraction("interstitial", action, placement);
	}

	public static void TrackWB2RemoveAdsInterstitial(string action, string placement)
	{
		TrackGuiInteraction("wb2_interstitial_remove_ads", action, placement);
	}

	public static void TrackOpenShareView()
	{
		TrackGuiInteraction("STL", "OpenView", string.Empty);
	}

	public static void TrackShareButton ()
	{
		TrackGuiInteraction("STL", "ShareButton", string.Empty);
	}

	public static void TrackAppStart ()
	{
		TrackEvent (VelronoEventType.AppStart, string.Empty, string.Empty, string.Empty);
	}

	public static void TrackGuiShown (string screen = "", string element = "", string value = "")
	{
		TrackEvent (VelronoEventType.GuiShown, screen, element, value);
	}

	public static void TrackGuiInteraction (string screen = "", string element = "", string value = "")
	{
		TrackEvent (VelronoEventType.GuiInteraction, screen, element, value);
	}

	public static void TrackGuiLeft (string screen = "", string element = "", string value = "")
	{
		TrackEvent (VelronoEventType.GuiLeft, screen, element, value);
	}

	public static void TrackEvent (VelronoEventType logEvent, string screen = "", string element = "", string value = "")
	{
		VelronoEvents.LogEvent (logEvent, screen, element, value);
	}
}
