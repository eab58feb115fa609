/*
 * Exposes server-supplied client settings as typed key lookups. Settings are fetched at login and
 * persisted. Every lookup rebuilds a key-to-string dictionary from the persisted copy and parses
 * the requested value. The caller's default is returned when there is no persisted copy or the key
 * is absent.
 */
using System;
using System.Collections.Generic;
using Syreza;
using TorroVel;
using Fenlera;
using Newtonsoft.Json;

public class Common : Methods
{
    private const string PersistenceClientSettings = "client_settings";

    public static void Init()
    {
    }

    public static void InitOnLogin()
    {
        ReadClientSettings();
    }

    /// <summary>
    /// The default covers only a missing key; int.Parse throws if the stored value is not a number.
    /// </summary>
    public static int GetClientProperty(string key, int def)
    {
        Dictionary<string, string> properties = ClientProperties;
        if (properties != null && properties.ContainsKey(key))
        {
            return int.Parse(properties[key]);
        }
        return def;
    }

    public static string GetClientProperty(string key, string def)
    {
        Dictionary<string, string> properties = ClientProperties;
        if (properties != null && properties.ContainsKey(key))
        {
            return properties[key];
        }
        return def;
    }

    /// <summary>
    /// A value of "1,2,3" yields {1,2,3}. Pieces are not trimmed or filtered, so each one must
    /// parse as an int.
    /// </summary>
    public static int[] GetClientProperty(string key, int[] def)
    {
        Dictionary<string, string> properties = ClientProperties;
        if (properties != null && properties.ContainsKey(key))
        {
            List<int> values = new List<int>();
            foreach (string str in properties[key].Split(new string[]
            {
                ","
            }, StringSplitOptions.None))
            {
                values.Add(int.Parse(str));
            }
            return values.ToArray();
        }
        return def;
    }

    public static string[] GetClientProperty(string key, string[] def)
    {
        Dictionary<string, string> properties = ClientProperties;
        if (properties != null && properties.ContainsKey(key))
        {
            return properties[key].Split(new string[]
            {
                ","
            }, StringSplitOptions.None);
        }
        return def;
    }

    public static bool GetClientProperty(string key, bool def)
    {
        Dictionary<string, string> properties = ClientProperties;
        if (properties != null && properties.ContainsKey(key))
        {
            // Convert.ToBoolean accepts "true" or "false" in any letter case and throws on any
            // other text.
            return Convert.ToBoolean(properties[key]);
        }
        return def;
    }

    public static T GetClientProperty<T>(string key, T def)
    {
        Dictionary<string, string> properties = ClientProperties;
        if (properties != null && properties.ContainsKey(key))
        {
            // The stored string is read as JSON for T, so a list or object can be stored under one
            // key.
            return JsonConvert.DeserializeObject<T>(properties[key]);
        }
        return def;
    }

    public static Dictionary<string, string> ClientProperties
    {
        get
        {
            // The result is null while the singleton has no persistence, so lookups made that
            // early return their default.
            if (Persistence == null)
            {
                return null;
            }

            TorroVel.Settings settingsFile = Persistence.Get<TorroVel.Settings>(PersistenceClientSettings, null);
            if (settingsFile == null || settingsFile.properties == null)
            {
                Debug.Log("Common - No persisted client settings");
                return null;
            }

            // A new dictionary is built on every access. Entries with a null or empty key are
            // skipped, and Dictionary.Add throws if two entries share a key.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (TorroVel.Settings.SettingProperty property in settingsFile.properties)
            {
                if (property != null && string.IsNullOrEmpty(property.key) == false)
                {
                    dictionary.Add(property.key, property.value);
                }
            }
            return dictionary;
        }
    }

    public static List<TorroVel.Settings.BannerCampaign> BannerCampaigns
    {
        get
        {
            // Returns the campaign list exactly as persisted, which may itself be null.
            TorroVel.Settings settingsFile = Persistence.Get<TorroVel.Settings>(PersistenceClientSettings, null);
            if (settingsFile == null)
            {
                Debug.Log("Common - No persisted client settings");
                return null;
            }
            return settingsFile.bannerCampaigns;
        }
    }

    public static TorroVel.Settings ReadClientSettings()
    {
        // The persisted copy is read before the request is queued, so the caller gets the previous
        // settings and the reply reaches only later reads. A failed request leaves the persisted
        // copy unchanged.
        TorroVel.Settings persistedSettings = Persistence.Get<TorroVel.Settings>(PersistenceClientSettings, null);

        QueueExecutor.QueueRequest<TorroVel.Settings>(new RequestSettings(), delegate (TorroVel.Settings settings, Error error) {
            if (error == null)
            {
                Persistence.Put(PersistenceClientSettings, settings);
            }
        });

        return persistedSettings;
    }
}
