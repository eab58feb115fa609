using System.Collections.Generic;
using UnityEngine;

namespace Syreza
{
	/// <summary>
	/// One game offered in the cross promotion: its icon, titles by language, and per device OS
	/// the link that installs it and the package name or URL scheme that opens it.
	/// </summary>
	public class CrossPromoItem
	{
		private readonly global::CrossPromoManager.Game game;
		private Sprite icon;
		private readonly Dictionary<string, string> titles = new Dictionary<string, string>();
		private readonly Dictionary<global::CrossPromoManager.OS, string> downloadLinks = new Dictionary<global::CrossPromoManager.OS, string>();
		private readonly Dictionary<global::CrossPromoManager.OS, string> openURLs = new Dictionary<global::CrossPromoManager.OS, string>();

		public CrossPromoItem(global::CrossPromoManager.Game game)
		{
			this.game = game;
		}

		public void SetIcon(Sprite icon)
		{
			this.icon = icon;
		}

		public void SetTitle(string title, string language)
		{
			titles[language] = title;
		}

		public void SetDownloadLink(global::CrossPromoManager.OS os, string link)
		{
			downloadLinks[os] = link;
		}

		public void SetOpenURL(global::CrossPromoManager.OS os, string url)
		{
			openURLs[os] = url;
		}

		/// <summary>The title in English, the language every item has.</summary>
		public string GetTitle()
		{
			string title;
			return titles.TryGetValue("en", out title) ? title : null;
		}

		public global::CrossPromoManager.Game GetGameIdentifier()
		{
			return game;
		}

		public bool IsGame(global::CrossPromoManager.Game game)
		{
			return this.game == game;
		}

		/// <summary>The install link for this device's OS, or null.</summary>
		public string GetDownloadLink()
		{
			string link;
			return downloadLinks.TryGetValue(CurrentOS(), out link) ? link : null;
		}

		/// <summary>What opens the installed game on this device's OS, or null when there is none.</summary>
		public string GetOpenURL()
		{
			string url;
			return openURLs.TryGetValue(CurrentOS(), out url) ? url : null;
		}

		private static global::CrossPromoManager.OS CurrentOS()
		{
			return Application.platform == RuntimePlatform.IPhonePlayer ? global::CrossPromoManager.OS.iOS : global::CrossPromoManager.OS.Android;
		}
	}
}
