/*
 * Shows or hides its game object on Start from the "MoreGamesEnabled" client property, hidden by
 * default, and logs a GUI interaction when TrackClick is called.
 */
using Fenlera;
using Syreza;

public class MoreGamesButton : UnityEngine.MonoBehaviour {

	// Use this for initialization
	void Start () {
        SetVisibility();
    }

    // Update is called once per frame
    void Update () {
		
	}

    private void SetVisibility()
    {
        var isEnabled = Common.GetClientProperty<bool>("MoreGamesEnabled", false);
        if (isEnabled)
            this.gameObject.SetActive(true);
        else
            this.gameObject.SetActive(false);

        
    }

    public void TrackClick()
    { 
        Tracker.TrackGuiInteraction("X-PromoButton_MoreGames", "", "");
    }
}
