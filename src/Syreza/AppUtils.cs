using System;
using System.Globalization;
using UnityEngine;

namespace Syreza
{
	/// <summary>
	/// Facts about the app and the device it runs on, and opening other apps.
	/// </summary>
	public static class AppUtils
	{
		private const string AdvertisingIdentifierKey = "advertisingIdentifier";

		/// <summary>
		/// The app's version, three numbers (e.g. "2.4.0"), from the build.
		/// </summary>
		public static string GetVersion()
		{
			return typeof(AppUtils).Assembly.GetName().Version.ToString(3);
		}

		/// <summary>
		/// The device's locale as language_COUNTRY, e.g. "en_US".
		/// </summary>
		public static string GetPhoneLocale()
		{
			string name = CultureInfo.CurrentCulture.Name;
			return name == string.Empty ? "en_US" : name.Replace('-', '_');
		}

		/// <summary>
		/// The device's advertising id; the stand-in device makes one on first use and keeps it.
		/// </summary>
		public static string GetAdvertisingIdentifier()
		{
			if (!PlayerPrefs.HasKey(AdvertisingIdentifierKey))
			{
				PlayerPrefs.SetString(AdvertisingIdentifierKey, Guid.NewGuid().ToString());
				PlayerPrefs.Save();
			}
			return PlayerPrefs.GetString(AdvertisingIdentifierKey);
		}

		public static bool IsInstalledFromAmazon()
		{
			return BuildEnvironment.Get_AndroidPlatform() == BuildEnvironment.AndroidPlatform.Amazon;
		}

		/// <summary>
		/// Launches the app with this package name or URL scheme; false when it is not installed,
		/// which on the stand-in device is always so.
		/// </summary>
		public static bool OpenApp(string app)
		{
			UnityEngine.Debug.Log("[device] open app " + app + ": not installed");
			return false;
		}
	}
}
