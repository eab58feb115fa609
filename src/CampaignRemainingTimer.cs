/*
 * Returns a countdown label for the seasonal campaign, or null when DataHolder has none. The label
 * joins a localized, upper-cased today's-puzzle heading, the whole hours left until local
 * midnight, and a localized remaining suffix.
 */
using UnityEngine;
using Fenlera;
using Syreza;
using System;

public class CampaignRemainingTimer : TimerSource {

	public override string GetTimeLeft() {
		
		DataContainer activeSeasonalCampaign = DataHolder.Instance.GetActiveorNextSeasonalCampaign();
		// Null means no seasonal campaign is active or counting down, and no text is returned.
		if (activeSeasonalCampaign == null) {
			return null;
		}

		DateTime nextDay = DateTime.Today.AddDays(1);
		String todayText = MasterCommander.Instance.Localization.GetString("campaign_button_todays_puzzle").ToUpper() + ": ";
		String hoursText = " " + MasterCommander.Instance.Localization.GetString("full_hours").ToUpper() + " ";
		String remainingText = MasterCommander.Instance.Localization.GetString("campaign_button_remaining").ToUpper();

		// The cast truncates, so 5.9 hours left reads 5.
		int hoursLeft = (int)(nextDay - DateTime.Now).TotalHours;

		return todayText + hoursLeft + hoursText + remainingText;
	}
}
