/*
 * Shows the current rank name in upper case and redraws it on stats updates and language changes;
 * OnDestroy unsubscribes only while both singletons are alive.
 */
using Syreza;
using UnityEngine;
using UnityEngine.UI;

public class StatsRankController : MonoBehaviour {

	public Text rankText;

	// Use this for initialization
	void Start () {
	    GetProgressManager().OnStatsUpdated += UpdateRankText;
	    MasterCommander.Instance.Localization.LocalizationChanged += OnLanguageChanged;
		UpdateRankText ();
	}

	void OnDestroy () {
	    if (MasterCommander.IsAlive() && DataHolder.IsAlive())
	    {
	        GetProgressManager().OnStatsUpdated -= UpdateRankText;
	        MasterCommander.Instance.Localization.LocalizationChanged -= OnLanguageChanged;
	    }
	}

	void OnLanguageChanged (Language language) {
		UpdateRankText ();
	}

	public void UpdateRankText () {
		rankText.text = GetProgressManager().GetNameForCurrentRank(0).ToUpper();
	}

	private ProgressManager GetProgressManager()
    {
        return MasterCommander.Instance.ProgressManagerMain;
    }
}
