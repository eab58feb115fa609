using System.Collections.Generic;

namespace TorroVel
{
	/// <summary>
	/// The client settings the server hands out: remote properties (key/value) and banner campaigns.
	/// </summary>
	public class Settings : Response
	{
		public List<SettingProperty> properties { get; set; }
		public List<BannerCampaign> bannerCampaigns { get; set; }

		public class SettingProperty
		{
			public string key { get; set; }
			public string value { get; set; }
		}

		public class BannerCampaign
		{
		}
	}

	[API("application/settings", description = "Read the client settings of the application.")]
	public class RequestSettings : Request<Settings>
	{
	}
}
