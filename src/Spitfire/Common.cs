/*
 * Reads the client settings that the server sends and exposes them as typed key lookups.
 * ReadClientSettings runs on login: it returns the settings already persisted and queues a request
 * whose response replaces them in persistence, so new values only reach later reads. Every lookup
 * rebuilds a key-value map from persistence and falls back to the caller's default when no
 * settings are stored or the key is absent.
 */
using System;
using System.Collections.Generic;
using TorroVel;
using Fenlera;

namespace Spitfire
{
    public class Common: Methods
    {
		private const String PersistenceClientSettings = "client_settings";
		                                                   	
        public static void Init()
        {
        }

        public static void InitOnLogin()
        {
            ReadClientSettings();
        }

		public static int GetClientProperty(string key, int def)
		{
			Dictionary<string,string> clientProps = ClientProperties;
			if (clientProps == null || !clientProps.ContainsKey(key))
			{
				return def;
			}
			// A present key is parsed with Int32.Parse, so def is used only when the key or the
			// settings are missing.
			return Int32.Parse(clientProps[key]);
		}

		public static string GetClientProperty (string key, string def)
		{
			Dictionary<string,string> clientProps = ClientProperties;
			if (clientProps == null || !clientProps.ContainsKey(key))
			{
				return def;
			}
			return clientProps[key];
		}

		public static int[] GetClientProperty (string key, int[] def)
		{
			Dictionary<string,string> clientProps = ClientProperties;
			if (clientProps == null || !clientProps.ContainsKey(key))
			{
				return def;
			}
			List<int> intList = new List<int>();
			// Splits on commas and keeps empty entries, e.g. "3,5,8" gives {3, 5, 8}; each entry
			// goes through Int32.Parse.
			string[] itemList = clientProps[key].Split(new string[]{","},StringSplitOptions.None);
			foreach(string num in itemList)
			{
				intList.Add(Int32.Parse(num));
			}
			return intList.ToArray();
		}

		public static string[] GetClientProperty (string key, string[] def)
		{
			Dictionary<string,string> clientProps = ClientProperties;
			if (clientProps == null || !clientProps.ContainsKey(key))
			{
				return def;
			}
			return clientProps[key].Split(new string[]{","},StringSplitOptions.None);
		}

		public static bool GetClientProperty (string key, bool def)
		{
			Dictionary<string,string> clientProps = ClientProperties;
			if (clientProps == null || !clientProps.ContainsKey(key))
			{
				return def;
			}
			// Convert.ToBoolean accepts "true" or "false" in any letter case.
			return Convert.ToBoolean(clientProps[key]);
		}

		/// <summary>
		/// Gets the client properties from the persisted client settings from Velrono.
		/// </summary>
		/// <value>The client properties.</value>
		public static Dictionary<String, String> ClientProperties
		{
			get
			{
				Settings clientSettings = Persistence.Get<Settings>(PersistenceClientSettings, null);
				if (clientSettings == null || clientSettings.properties == null) 
				{
					Debug.Log("Common - No persisted client settings");
					return null;
				}
				// Keys are added in the persisted order; null entries and empty keys are skipped,
				// and Dictionary.Add throws on a repeated key.
				Dictionary<string,string> map = new Dictionary<string, string>();
				foreach (Settings.SettingProperty prop in clientSettings.properties)
				{
					if (prop != null && !string.IsNullOrEmpty(prop.key))
					{
						map.Add(prop.key, prop.value);
					}
				}
				return map;
			}
		}

		public static List<Settings.BannerCampaign> BannerCampaigns
		{
			get
			{
				Settings clientSettings = Persistence.Get<Settings>(PersistenceClientSettings, null);
				if (clientSettings == null) 
				{
					Debug.Log("Common - No persisted client settings");
					return null;
				}
				return clientSettings.bannerCampaigns;
			}
		}

		public static Settings ReadClientSettings()
		{
			// Read before the request is queued, so the returned value is the settings from the
			// previous response, or null if none were stored.
			Settings clientSettings = Persistence.Get<Settings>(PersistenceClientSettings, null);
			QueueExecutor.QueueRequest (new RequestSettings(), (settings, error) => {
				if (error == null) { Persistence.Put(PersistenceClientSettings, settings); }
			});

			if ( clientSettings == null ) 
			{
				return null;
			}
			return clientSettings;
			
		}

    }

}
