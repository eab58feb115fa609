/*
 * Shows the localized get-more-hints label in upper case with the hint balance in place of %d, and
 * leaves the text untouched while a purchase is pending.
 */
using Syreza;

public class StoreButtonTextController : HintAmountController
{
    public override void UpdateHintText()
    {
        if (IAPOverlayController.isWaitingForPurchase)
        {
            return;
        }

        if (hintText != null)
        {
            hintText.ForceSetText(MasterCommander.Instance.Localization.GetString("store_button_get_more_hints").Replace("%d", "" + MasterCommander.Instance.HintsManager.HintBalance()).ToUpper());
        }
    }
}
