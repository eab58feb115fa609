/*
 * Marked obsolete. Fills the Text on this object with the localized string for key and tells a
 * ResizeWidthToText on the same object to refit.
 */
using UnityEngine;
using UnityEngine.UI;
using Syreza;

namespace Syreza
{
	[RequireComponent(typeof(Text))]
	[System.Obsolete("Depricated, use LocalizedText instead")]
	public class LocalizedString : MonoBehaviour
	{
		void Start () 
		{
			text = GetComponent<Text>();
			UpdateText();
		}

		public void UpdateText()
		{
			string localized = Fenlera.Singleton<MasterCommanderBase>.Instance.Localization.GetString(key);
			if(localized != null)
			{
				SetText(localized);
			}
			else
			{
				// GetString returns null only when no table is loaded, and the raw key is then
				// shown.
				SetText(key);
			}
		}

		public void SetText(string localized)
		{
			// Before Start assigns text, calls do nothing.
			if(text != null)
			{
				// Replaces the two-character sequence backslash-n with a newline and removes every
				// '>'. Upper-casing is skipped when the language value is "el".
				localized = localized.Replace("\\n", System.Environment.NewLine);
				localized = localized.Replace(">","");
				if(caps && Fenlera.Singleton<MasterCommanderBase>.Instance.Localization.language.value != "el")
				{
					localized = localized.ToUpper();
				}
				
				text.text = localized;

				NotifyResize();
			}
		}


		private void NotifyResize()
		{
			ResizeWidthToText resize = GetComponent<ResizeWidthToText>();
			if(resize != null)
			{
				resize.UpdateWidth();
			}
		}

		public string key;
		[SerializeField]
		private bool caps;
		private Text text;
	}
}
