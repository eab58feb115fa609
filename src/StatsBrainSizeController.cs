using Syreza;
using UnityEngine;
using UnityEngine.UI;

public class StatsBrainSizeController : MonoBehaviour {
    public Text brainSizeText;

	// Use this for initialization
	void Start ()
	{
	    // Subscribed once and never removed, so the handler runs for this object's lifetime.
	    GetProgressManager().OnStatsUpdated += UpdateBrainSizeText;
		UpdateBrainSizeText ();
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
