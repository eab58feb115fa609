using UnityEngine;
using UnityEngine.SceneManagement;
using Syreza;
using Fenlera; 

// Controllers are addded to each specific added modal. 

public class CrossPromotionModalController : MonoBehaviour {

	// Use this for initialization
	void Start () { 
		 
	}
	
	// Update is called once per frame
	void Update () {       
	}

	/// <summary>
	/// Button handlers that open the installed game or send the player to its store page.
	/// </summary>
	public void OpenWordBrain() 
	{ 
		Singleton<CrossPromoManager>.Instance.OpenAppOrRedirectToAppStore(CrossPromoManager.Game.WordBrain); 
	}

	public void OpenRuzzle()
	{
		Singleton<CrossPromoManager>.Instance.OpenAppOrRedirectToAppStore(CrossPromoManager.Game.Ruzzle);
	}

	public void OpenPotionPop()
	{
		Singleton<CrossPromoManager>.Instance.OpenAppOrRedirectToAppStore(CrossPromoManager.Game.PotionPop);
	} 
	 
} 
