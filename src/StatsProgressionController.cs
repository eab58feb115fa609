/*
 * Shows total progress as percentage text and two radial fills, and redraws them on stats updates
 * and language changes. OnDestroy removes the handlers only while both singletons still report
 * alive.
 */
using Syreza;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StatsProgressionController : MonoBehaviour {

	public Text percentText;
	public Image innerCircle;
	public Image outerCircle;

	// Use this for initialization
	void Start () {
        GetProgressManager().OnStatsUpdated += UpdateProgress;
        MasterCommander.Instance.Localization.LocalizationChanged += OnLanguageChanged;
		UpdateProgress();
	}

	void OnDestroy () {
	    if (MasterCommander.IsAlive() && DataHolder.IsAlive())
	    {
	        GetProgressManager().OnStatsUpdated -= UpdateProgress;
	        MasterCommander.Instance.Localization.LocalizationChanged -= OnLanguageChanged;
	    }
	}

    void OnLanguageChanged(Language lang)
    {
        UpdateProgress();
    }

	public void UpdateProgress () {

	    float progress = GetProgressManager().TotalProgress;
	    UpdateGraphics(progress);
	    percentText.text = StringFormatValue(progress);
	}

    private string StringFormatValue(float value)
    {
		// Rounded up, so 42.3 shows as 43%.
		float rounded = Mathf.Ceil(value);

        string formattedValue = rounded.ToString("0");

        if (formattedValue.EndsWith(".0"))
        {
            if (formattedValue.Length > 3)
                formattedValue = formattedValue.Substring(0, 2);
            else
                formattedValue = formattedValue.Substring(0, 1);
        }

        return formattedValue + "%";
    }

    void UpdateGraphics(float completedPercent) {
	    // Treats progress as 0 to 100, so 50 fills half the circle. The inner fill jumps straight
	    // there, while the outer fill tweens over one second.
	    float fillAmount = completedPercent / 100f;
	    innerCircle.fillAmount = fillAmount;
	    outerCircle.DOFillAmount(fillAmount, 1f);
	}

	private ProgressManager GetProgressManager()
    {
        return MasterCommander.Instance.ProgressManagerMain;
    }
}
