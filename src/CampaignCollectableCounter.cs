/*
 * Shows the active campaign's collected and maximum collectable counts as upper-cased localized
 * text. Start wires two refresh triggers: the parent CampaignCollectableHelper's amount-change
 * event, and the parent view's OnWillShow. The second trigger refreshes only while the main menu
 * view is the active view.
 */
using Syreza;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Text))]
public class CampaignCollectableCounter : MonoBehaviour
{
    [SerializeField] WBViewController mainMenuWC;

    WBText text;

    CampaignCollectableHelper helper;

    void Start()
    {
        text = GetComponent<WBText>();

        helper = GetComponentInParent<CampaignCollectableHelper>();
        helper.OnCollectableAmountChanged += UpdateText;

        GetComponentInParent<WBViewController>().OnWillShow += OnWillShow;
    }

    void OnWillShow()
    {
        if (WBNavigationManager.Instance.ActiveView() == mainMenuWC)
        {
            UpdateText();
        }
    }

    void UpdateText()
    {
        DataContainer currentCampaign = DataHolder.Instance.ActiveCampaign;

        // With no active campaign, the text keeps whatever it showed before.
        if (currentCampaign == null)
        {
            return;
        }
        
        int collectedAmount = CampaignCollectableHelper.GetCollectableAmount(currentCampaign.GetCampaignKey());
        int maxAmount = CampaignCollectableHelper.GetMaxCollectableAmount(currentCampaign.GetCampaignKey());

        // For example, 3 collected out of 10 gives "3/10".
        string amount = collectedAmount.ToString() + "/" + maxAmount.ToString();  
        string totalText = Singleton<MasterCommanderBase>.Instance.Localization.GetString("campaign_challenge_x_collectables_collected");
        string collectableName = DataHolder.Instance.ActiveCampaign.GetCollectableNameForAmount(maxAmount);

        // The localized template gets the count string as argument 0 and the collectable name for
        // the maximum as argument 1. The result is then upper-cased.
        text.ForceSetText(string.Format(totalText, amount, collectableName).ToUpper());
    }
}
