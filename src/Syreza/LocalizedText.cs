/*
 * UI Text that shows the localized string for its key and refreshes whenever the Localization
 * raises LocalizationChanged, subscribing in Start and unsubscribing in OnDestroy. Text set
 * through ForceSetText locks the component, so later language changes and ForceUpdate leave it
 * unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Syreza
{
	public class LocalizedText : Text
	{
		[HideInInspector]
		public string key;
		public bool forceCaps;

		Localization localization;
		bool hasForceSetText = false;

		protected override void Start()
		{
			base.Start();

			// Without a MasterCommanderBase no subscription happens and the inspector text stays
			// unformatted.
			if (null == GetLocalization())
			{
				return;
			}
			localization = GetLocalization();

			localization.LocalizationChanged += OnLocalizationChanged;
			OnLocalizationChanged(null);

			// Formats whatever text is shown now, which also covers a missing key where the
			// inspector text stayed in place.
			text = FormatString(text);
		}

		void OnDestroy()
		{
			if (null == localization)
			{
				return;
			}
			localization.LocalizationChanged -= OnLocalizationChanged;
		}

		protected virtual void OnLocalizationChanged(Language newLanguage = null)
		{
			if (hasForceSetText)
			{
				return;
			}
			if (!this.GetLocalization().ContainsKey(key))
			{
				return;
			}
			string localized = this.GetLocalization().GetString(key);
			if (localized == null)
			{
				return;
			}
			text = FormatString(localized);
		}

		protected virtual string FormatString(string localizedString)
		{
			// Turns the two-character sequence \n in translations into a real line break and drops
			// every '>'; forceCaps uppercases every language except "el".
			localizedString = localizedString.Replace ("\\n", System.Environment.NewLine);
			localizedString = localizedString.Replace (">", string.Empty);
			if (forceCaps && GetLocalization().language.value != "el")
			{
				localizedString = localizedString.ToUpper();
			}
			return localizedString;
		}

		protected virtual Localization GetLocalization()
		{
			if (MasterCommanderBase.Instance != null)
			{
				return MasterCommanderBase.Instance.Localization;
			}
			return null;
		}

		public void ForceUpdate()
		{
			OnLocalizationChanged(null);
		}

		public void ForceSetText(string text)
		{
			if (text != null)
			{
				this.text = FormatString(text);
				hasForceSetText = true;
			}
		}

		public void SetKey(string key)
		{
			this.key = key;
			ForceUpdate();
		}
	}
}
