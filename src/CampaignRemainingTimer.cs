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
		String today = MasterCommander.Instance.Localization.GetString("campaign_button_todays_puzzle").ToUpper() + ": ";
		String hours = " " + MasterCommander.Instance.Localization.GetString("full_hours").ToUpper() + " ";
		String remaining = MasterCommander.Instance.Localization.GetString("campaign_button_remaining").ToUpper();

		// Truncates toward zero, so 1h59m left shows 1 and the final hour shows 0.
		int hoursLeft = (int)(nextDay - DateTime.Now).TotalHours;

		return today + hoursLeft + hours + remaining;
	}
}
