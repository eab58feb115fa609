/*
 * Sends tracking events through the Adjust SDK, picking the event token name by the Android store
 * platform that BuildEnvironment reports. Only the Google and Amazon values send anything, and any
 * other platform logs a message and returns. Revenue events carry an amount and a currency, while
 * the other events share one helper that takes a token for each platform.
 */
using Syreza;
using com.adjust.sdk;
using UnityEngine;

public class WB2Adjust
{
	public static void TrackRevenue(double amount, string currency)
	{
		Debug.Log("adjust TRACKING REVENUE: " + amount + " " + currency);
		string eventKey = "ADJUST_TOKEN_REVENUE_DEFAULT";
		switch (BuildEnvironment.Get_AndroidPlatform())
		{
		case BuildEnvironment.AndroidPlatform.Google:
			eventKey = "ADJUST_TOKEN_REVENUE_GOOGLE";
			break;
		case BuildEnvironment.AndroidPlatform.Amazon:
			eventKey = "ADJUST_TOKEN_REVENUE_AMAZON";
			break;
		// Any other platform logs and returns before an event is built.
		default:
			Debug.Log("AdjustEvent-TrackRevenue: platform not supported by Adjust :" + BuildEnvironment.Get_AndroidPlatform());
			return;
		}
		AdjustEvent adjustEvent = new AdjustEvent(eventKey);
		// The amount and currency are handed to the SDK as given.
		adjustEvent.setRevenue(amount, currency);
		Adjust.trackEvent(adjustEvent);
	}

	public static void TrackFirstPurchase()
	{
		Debug.Log("adjust TRACKING FIRST PURCHASE");
		WB2Adjust.AdjustFB_LogGenericEventAndroid("ADJUST_TOKEN_FIRST_PURCHASE_GOOGLE", "ADJUST_TOKEN_FIRST_PURCHASE_AMAZON");
	}

	public static void AdjustFB_EndOfTutorial()
	{
		WB2Adjust.AdjustFB_LogGenericEventAndroid("ADJUST_TOKEN_END_OF_TUTORIAL_GOOGLE", "ADJUST_TOKEN_END_OF_TUTORIAL_AMAZON");
	}

	public static void AdjustFB_LevelReached()
	{
		WB2Adjust.AdjustFB_LogGenericEventAndroid("ADJUST_TOKEN_LEVEL_REACHED_GOOGLE", "ADJUST_TOKEN_LEVEL_REACHED_AMAZON");
	}

	public static void AdjustFB_SpentCredits()
	{
		WB2Adjust.AdjustFB_LogGenericEventAndroid("ADJUST_TOKEN_SPENT_CREDITS_GOOGLE", "ADJUST_TOKEN_SPENT_CREDITS_AMAZON");
	}

	private static void AdjustFB_LogGenericEvent(string eventKey)
	{
		// Sends a bare event with no parameters.
		AdjustEvent adjustEvent = new AdjustEvent(eventKey);
		Adjust.trackEvent(adjustEvent);
	}

	private static void AdjustFB_LogGenericEventAndroid(string googlePlayKey, string amazonKey)
	{
		BuildEnvironment.AndroidPlatform android_Platform = BuildEnvironment.Get_AndroidPlatform();
		if (android_Platform != BuildEnvironment.AndroidPlatform.Google)
		{
			if (android_Platform != BuildEnvironment.AndroidPlatform.Amazon)
			{
				Debug.Log("AdjustEvent-LogGenericEvent: platform not supported by Adjust :" + BuildEnvironment.Get_AndroidPlatform());
			}
			else
			{
				WB2Adjust.AdjustFB_LogGenericEvent(amazonKey);
			}
		}
		else
		{
			WB2Adjust.AdjustFB_LogGenericEvent(googlePlayKey);
		}
	}
}
