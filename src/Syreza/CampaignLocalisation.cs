namespace Syreza
{
	/// <summary>
	/// Localised strings of the seasonal campaign: the variant of a key for the active or next
	/// campaign (key + "_" + campaign key) when the strings have one, else the key itself.
	/// </summary>
	public static class CampaignLocalisation
	{
		public static string GetLocalisedCampaignKey(string key, bool upperCase)
		{
			Localization localization = Fenlera.Singleton<MasterCommanderBase>.Instance.Localization;
			DataContainer campaign = Fenlera.Singleton<DataHolder>.Instance.GetActiveorNextSeasonalCampaign();
			if (campaign != null && localization.ContainsKey(key + "_" + campaign.GetCampaignKey()))
			{
				key = key + "_" + campaign.GetCampaignKey();
			}
			string text = localization.GetString(key);
			return upperCase ? text.ToUpper() : text;
		}
	}
}
