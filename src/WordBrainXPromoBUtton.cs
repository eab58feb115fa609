/*
 * Cross-promotion button for WordBrain, shown only when "WBCrossPromoButton" is on and
 * "MoreGamesEnabled" is off. Awake finds the parent WBViewController, and Start subscribes to its
 * will-show and will-hide events. Show tracks the impression and pops the button in; Hide shrinks
 * it and then deactivates it. OnDestroy unsubscribes. OpenWBCrossPromo opens the installed app or
 * falls back to the install link, and tracks which of the two happened.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Fenlera; 
using Syreza;

public class WordBrainXPromoButton : MonoBehaviour {

	public GameObject crossPromoButton; 

	public MainMenuViewController menuController; 	

	private WBViewController viewController; 	 

	// WordBrain app identifier	
	private const string WB_APP_ID = "se.meldenix.wordbrain"; 	
	private const string WB_URL = "https://app.adjust.com/TRACKER_TOKEN"; 		

	
	void Awake()
	{
		if( crossPromoButton == null )
		{
			Debug.LogError("No Cross Promo Button attatched");
		}

		// Get parent WBViewController and handle show/hide events 
		// for the Cross Promo button
		viewController = base.gameObject.GetComponentInParent<WBViewController>();
	} 

	// Use this for initialization
	void Start () 
	{
		var isEnabled = Common.GetClientProperty<bool>("WBCrossPromoButton", false);
		var isMoreGamesEnabled = Common.GetClientProperty<bool>("MoreGamesEnabled", false);
		if(isEnabled && !isMoreGamesEnabled)
		{
			this.gameObject.SetActive(true);			
			viewController.OnWillShow += Show;
			viewController.OnWillHide += Hide;			
		} else {
			this.gameObject.SetActive(false);
		}
	} 

	private void Show () 
	{ 
		Tracker.TrackGuiShown("X-PromoButton_WB", "", "");
		
		crossPromoButton.SetActive(true); 		 
		// Killing running tweens first stops a pending hide from deactivating the button after it
		// has been shown again.
		DOTween.Kill(crossPromoButton.transform, false);
		crossPromoButton.transform.localScale = Vector3.zero; 
		crossPromoButton.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack); 
	} 

	private void Hide () 
	{ 
		DOTween.Kill(crossPromoButton.transform, false);
		crossPromoButton.transform.DOScale(0, 0.3f).SetEase(Ease.InExpo).OnComplete(()=>{
			crossPromoButton.SetActive(false); 
		});
	} 	

	public void OpenWBCrossPromo()
	{ 
		string accept = "open"; 
		var isOpen = AppUtils.OpenApp(WB_APP_ID);	
		if (!isOpen)
		{
			accept = "install";
			Application.OpenURL(WB_URL);	
		}

		Tracker.TrackGuiInteraction("X-PromoButton_WB", "accept", accept); 	
	}

	void OnDestroy()
	{ 
		if( viewController != null )
		{
			viewController.OnWillShow -= Show;
			viewController.OnWillHide -= Hide;
		}
	} 
} 
