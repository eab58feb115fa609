/*
 * Holds the key-to-text table for one language, loaded from the XML resource lang/<value>/strings.
 * The constructor applies the saved language, or the system language when none is saved, without
 * saving it back. SetLanguage resolves a code, reloads the table, optionally stores the choice and
 * raises LocalizationChanged. GetString logs and returns null when no table is loaded, and returns
 * the key itself when the key is missing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;

namespace Syreza{
	public class Localization{

		private Dictionary<string, string> lookUp;
		public delegate void LocalizationListener(Language newLanguage);
		public event LocalizationListener LocalizationChanged;
		private ArrayList localizedStrings = new ArrayList();
		public Language language = Language.ENGLISH;
		/// <summary>
		/// Marker in string values that LoadXml replaces with the platform newline.
		/// </summary>
		private static String LINE_BREAK = "{BR}";
	
		public Localization() 
		{
			LoadLanguageSetting ();
		}

		public bool ContainsKey (string key)
		{
			if(lookUp == null)
			{
				Debug.LogError("No dictionary loaded into Localization");
				return false;
			}

			return lookUp.ContainsKey(key);
		}

		public String GetString (String key) {

			if(lookUp == null)
			{
				Debug.LogError("No dictionary loaded into Localization");
				return null;
			}

			try 
			{
				return lookUp[key];
			}
			catch (KeyNotFoundException e)
			{
				Debug.LogError("Failed to get localized String for key: " + key + ", Exception: " + e.Message);
				// Returning the key gives callers readable text instead of null.
				return key;
			}
		}

		private void LoadXml() {
			string langFilePath = "lang/" + language.value + "/strings";
			
			TextAsset stringsFile = (TextAsset) Resources.Load(langFilePath, typeof(TextAsset));
			// On a missing file the earlier table stays in place, since lookUp is replaced only
			// after the file loads.
			if(stringsFile == null){
				Debug.LogError("Localization.LoadXml(): Could not load localisation file at path " + langFilePath);
				return;
			}
			XmlDocument doc = new XmlDocument();
			// A null resolver keeps XmlDocument from fetching external resources such as DTDs
			// while parsing.
			doc.XmlResolver = null;
			doc.LoadXml(stringsFile.text); 
			XmlNode root = doc.DocumentElement;
		
			lookUp = new Dictionary<string, string>();

			foreach (XmlNode n in root.ChildNodes) {
				if(n.Attributes != null && n.Attributes["name"] != null){
					// When names repeat, the first entry wins; nodes without a name attribute are
					// skipped.
					if (lookUp.ContainsKey(n.Attributes["name"].Value))
					{
						continue;
					}
					String val = n.InnerText;
					val = val.Replace(LINE_BREAK, System.Environment.NewLine);
					
					lookUp.Add(n.Attributes["name"].Value, val);
				}
			}
		}

		private Language GetLanguageFromLocale()
		{
			switch (Application.systemLanguage)
			{
			case SystemLanguage.English:
				return Language.ENGLISH;
			case SystemLanguage.French:
				return Language.FRENCH;
			case SystemLanguage.Swedish:
				return Language.SWEDISH;
			case SystemLanguage.Spanish:
				return Language.SPANISH;
			case SystemLanguage.Italian:
				return Language.ITALIAN;
			case SystemLanguage.German:
				return Language.GERMAN;
			case SystemLanguage.Norwegian:
				return Language.NORWEIGAN;
			case SystemLanguage.Dutch:
				return Language.DUTCH;
			case SystemLanguage.Danish:
				return Language.DANISH;
			case SystemLanguage.Portuguese:
				return Language.PORTUGUESE;
			case SystemLanguage.Turkish:
				return Language.TURKISH;
			// Unlisted system languages fall back to English. Finnish, Polish, Russian and Greek
			// can only be reached through SetLanguage.
			default:
				return Language.ENGLISH;
			}
		}

		public void SetLanguage(string lang, bool shouldSave = true) 
		{
			
			// Codes are tested in this order and the first isLanguage match wins; an unmatched
			// code falls back to the system language.
			if (Language.GERMAN.isLanguage(lang)) 
			{
				language = Language.GERMAN;
			}
			else if (Language.SPANISH.isLanguage(lang)) 
			{
				language = Language.SPANISH;
			}
			else if (Language.FINNISH.isLanguage(lang)) 
			{
				language = Language.FINNISH;
			}
			else if (Language.FRENCH.isLanguage(lang)) 
			{
				language = Language.FRENCH;
			}
			else if (Language.ITALIAN.isLanguage(lang)) 
			{
				language = Language.ITALIAN;
			}
			else if (Language.DUTCH.isLanguage(lang)) 
			{
				language = Language.DUTCH;
			}
			else if (Language.POLISH.isLanguage(lang)) 
			{
				language = Language.POLISH;
			}
			else if (Language.RUSSIAN.isLanguage(lang)) 
			{
				language = Language.RUSSIAN;
			}
			else if (Language.SWEDISH.isLanguage(lang)) 
			{
				language = Language.SWEDISH;
			}
			else if (Language.TURKISH.isLanguage(lang)) 
			{
				language = Language.TURKISH;
			}
			else if (Language.DANISH.isLanguage(lang)) 
			{
				language = Language.DANISH;
			}
			else if (Language.GREEK.isLanguage(lang)) 
			{
				language = Language.GREEK;
			}
			else if (Language.ENGLISH.isLanguage(lang)) 
			{
				language = Language.ENGLISH;
			}
			else if (Language.NORWEIGAN.isLanguage(lang)) 
			{
				language = Language.NORWEIGAN;
			}
			else if (Language.PORTUGUESE.isLanguage(lang)) 
			{
				language = Language.PORTUGUESE;
			}
			else 
			{
				language = GetLanguageFromLocale();
			}
			
			LoadXml ();
			if (shouldSave) {
				SaveLanguageSetting();
			}

			// Raised even when the language did not change. During construction no listener can be
			// attached yet, so the warning is logged then.
			if(LocalizationChanged != null)
			{
				LocalizationChanged(language);
			}
			else
			{
				Debug.LogWarning("Localisation was changed but the LocalizationChanged listener is null.");
			}
		}

		public void LoadLanguageSetting()
		{
			String userLanguage = Fenlera.UserPropertiesBase<global::UserProperties>.Instance.settings.language;
			if (userLanguage == null) 
			{
				// Null means no choice has been saved, so the system language's Chars is used.
				// Because shouldSave is false, nothing is written at startup.
				userLanguage = GetLanguageFromLocale().Chars;
			}
			SetLanguage(userLanguage, false);
		}

		private void SaveLanguageSetting()
		{
			Fenlera.UserPropertiesBase<global::UserProperties>.Instance.settings.language = language.value;
			Fenlera.UserPropertiesBase<global::UserProperties>.Instance.Save();
		}
	}
}
