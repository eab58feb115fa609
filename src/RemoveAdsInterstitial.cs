/*
 * Backs a remove-ads interstitial: closing pops it, and accepting pushes the store view.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlera;


public class RemoveAdsInterstitial : MonoBehaviour
{

    [SerializeField]
    Syreza.WBViewController storeViewController;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Close()
    {
        // Both choices are tracked with the ad manager's current interstitial placement.
        Tracker.TrackWB2RemoveAdsInterstitial("dismissed", Singleton<AdManager>.Instance.interstitialPlacement);
        WBNavigationManager.Instance.Pop();
    }

    public void OpenStore()
    {
        Tracker.TrackWB2RemoveAdsInterstitial("accepted", Singleton<AdManager>.Instance.interstitialPlacement);
        WBNavigationManager.Instance.Push(storeViewController);
    }
}
