using Syreza;
using UnityEngine;
using UnityEngine.UI;

public class StatsBrainSizeController : MonoBehaviour {
    public Text brainSizeText;

	// Use this for initialization
	void Start ()
	{
	    // Subscribed once and removed in OnDestroy, as the progress manager can outlive this object.
	    GetProgressManager().OnStatsUpdated += UpdateBrainSizeText;
		UpdateBrainSizeText ();
    }

	void OnDestroy ()
	{
	    if (MasterCommander.IsAlive() && DataHolder.IsAlive()) GetProgressManager().OnStatsUpdated -= UpdateBrainSizeText;
	}

    public void UpdateBrainSizeText()
    {
        brainSizeText.text = GetProgressManager().GetCurrentBrainSize().ToString();
    }

	private ProgressManager GetProgressManager()
    {
        return MasterCommander.Instance.ProgressManagerMain;
    }
}
