/*
 * Shows at most one cross-promotion alert per call, chosen from Syreza.Common.BannerCampaigns.
 * GetActiveCampaignConfig deserializes each campaign's JSON config in list order and returns the
 * first one CanShowCampaign accepts, paired with its foreignKey, or a pair of nulls.
 * TryShowCampaign records the impression in that campaign's CampaignStats, tracks it, shows the
 * alert and wires its confirm and cancel handlers; confirming marks the campaign completed, grants
 * the configured free hints and opens the action URL. The saved stats space impressions apart and
 * retire a campaign once its action is completed or its delay list is used up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TorroVel.Settings;
using Fenlera;
using Newtonsoft.Json;

namespace Syreza
{
	public class CrossPromoManager : MonoBehaviour
	{
		[SerializeField]
		private CrossPromoAlertView crossPromoAlert;

		/// <summary>
		/// Compared with each entry of the player's applications list; a match blocks the campaign
		/// that maps to the first GameAd value.
		/// </summary>
		private static readonly int RuzzleAppId = 1;

		/// <summary>
		/// GetAdForKey maps foreign keys here: a case-insensitive match of "ruzzle" gives the first
		/// value, and any other key gives the second.
		/// </summary>
		public enum GameAd
		{
			Ruzzle,
			PotionPop
		}

		public void TryShowCampaign()
		{
			Tuple<CampaignConfig, string> activeCampaign = this.GetActiveCampaignConfig();
			if (activeCampaign.Item1 != null)
			{
				CrossPromoManager.GameAd gameAd = this.GetAdForKey(activeCampaign.Item2);
				// Saved before the alert appears, so the impression counts even when the alert is
				// dismissed.
				CampaignStats stats = CampaignStats.CampaignStatsForKey(activeCampaign.Item1.StatsKey);
				stats.LastImpression = DateTime.Now;
				stats.Impressions++;
				stats.Save();

				Singleton<Tracker>.Instance.TrackGuiShown(this.GetEventNameForAd(gameAd), string.Empty, string.Empty);

				Singleton<AlertViewManagerNew>.Instance.Show(this.crossPromoAlert, null);
				int freeHints = activeCampaign.Item1.FreeHints;
				this.crossPromoAlert.Init(gameAd, freeHints);
				// Handlers are added to the serialized alert on each call, and each lambda
				// captures this call's gameAd, stats and freeHints.
				this.crossPromoAlert.OnConfirm += delegate
				{
					Singleton<Tracker>.Instance.TrackGuiLeft(this.GetEventNameForAd(gameAd), "accept", string.Empty);

					stats.ActionCompleted = true;
					stats.Save();
					UserMethods.GiveHints(freeHints, HintDepositRequest.CROSS_PROMO_COMPLETE, null);
					string value = activeCampaign.Item1.ActionURL;
					// For the first GameAd value installed through the IsInstalledFromAmazon
					// source, a fixed store URL replaces the config's ActionURL.
					if (AppUtils.IsInstalledFromAmazon() && gameAd == CrossPromoManager.GameAd.Ruzzle)
					{
						value = "http://www.amazon.com/gp/mas/dl/android?p=com.example.rumble.free";
					}
					Application.OpenURL(value);
				};
				this.crossPromoAlert.OnCancel += delegate
				{
					Singleton<Tracker>.Instance.TrackGuiLeft(this.GetEventNameForAd(gameAd), "dismiss", string.Empty);
				};
			}
		}

		private Tuple<CampaignConfig, string> GetActiveCampaignConfig()
		{
			List<TorroVel.Settings.BannerCampaign> bannerCampaigns = Syreza.Common.BannerCampaigns;
			CampaignConfig campaignConfig = null;
			string foreignKey = null;
			// Returns a pair of nulls; TryShowCampaign checks Item1 before doing anything.
			if (bannerCampaigns == null || bannerCampaigns.Count == 0)
			{
				return Tuple.Create<CampaignConfig,string>(campaignConfig, foreignKey);
			}
			foreach (TorroVel.Settings.BannerCampaign current in bannerCampaigns)
			{
				string config = current.config;
				campaignConfig = JsonConvert.DeserializeObject<CampaignConfig>(config);
				foreignKey = current.foreignKey;
				if (this.CanShowCampaign(current, campaignConfig))
				{
					break;
				}
				// Reset so that a list whose last campaign is rejected yields nulls rather than
				// that campaign.
				campaignConfig = null;
				foreignKey = null;
			}
			return Tuple.Create<CampaignConfig,string>(campaignConfig, foreignKey);
		}

		private bool CanShowCampaign(TorroVel.Settings.BannerCampaign campaignConfig, CampaignConfig activeCampaign)
		{
			if (activeCampaign == null || campaignConfig == null)
			{
				return false;
			}

			// A frequency of 0 disables the campaign; no other frequency value is checked here.
			if (campaignConfig.frequency == 0)
			{
				return false;
			}

			CampaignStats campaignStats = CampaignStats.CampaignStatsForKey(activeCampaign.StatsKey);
			if (campaignStats == null)
			{
				return false;
			}
			if (campaignStats.ActionCompleted)
			{
				return false;
			}
			List<int> impressionDelays = activeCampaign.ImpressionDelays;
			if (impressionDelays == null)
			{
				return false;
			}
			int count = impressionDelays.Count;
			// ImpressionDelays also caps the count: with delays [0, 3, 7] a campaign can be shown
			// three times.
			if (campaignStats.Impressions >= count)
			{
				return false;
			}

			ApplicationStatistics applicationStatistics = Singleton<MasterCommanderBase>.Instance.ApplicationStatistics;
			// The first impression waits ImpressionDelays[0] days after first launch, and
			// impression n waits ImpressionDelays[n] days after the last one. Example: delays [2,
			// 5], first launch on day 0, so first shown from day 2; shown on day 4, the next is
			// allowed from day 9.
			DateTime dt = applicationStatistics.FirstLaunchDate.AddDays((double)impressionDelays[0]);
			if (campaignStats.Impressions > 0)
			{
				dt = campaignStats.LastImpression.AddDays((double)impressionDelays[campaignStats.Impressions]);
			}
			if (dt.CompareTo(DateTime.Now) > 0)
			{
				return false;
			}

			// Players who have bought anything, as recorded by GeniusIABManager.IsPayer, never see
			// campaigns.
			if (GeniusIABManager.IsPayer)
			{
				return false;
			}

			CrossPromoManager.GameAd adForKey = this.GetAdForKey(campaignConfig.foreignKey);
			if (adForKey == CrossPromoManager.GameAd.Ruzzle)
			{
				Debug.Log("Doing Ruzzle checks");
				SessionUser player = UserMethods.Player;
				if (player != null && player.applications != null)
				{
					for (int i = 0; i < player.applications.Count; i++)
					{
						int applicationId = player.applications[i];
						if (applicationId == CrossPromoManager.RuzzleAppId)
						{
							return false;
						}
					}
				}
			}
			else if (adForKey == CrossPromoManager.GameAd.PotionPop && AppUtils.IsInstalledFromAmazon())
			{
				return false;
			}
			return true;
		}

		private CrossPromoManager.GameAd GetAdForKey(string key)
		{
			if (key.Equals("ruzzle", StringComparison.OrdinalIgnoreCase))
			{
				return CrossPromoManager.GameAd.Ruzzle;
			}
			return CrossPromoManager.GameAd.PotionPop;
		}

		private string GetEventNameForAd(CrossPromoManager.GameAd gameAd)
		{
			switch (gameAd)
			{
			case CrossPromoManager.GameAd.Ruzzle:
				return "X-Promo_Ruzzle";
			case CrossPromoManager.GameAd.PotionPop:
				return "X-Promo_PotionPop";
			default:
				return "X-Promo_Unknown";
			}
		}
	}
}
