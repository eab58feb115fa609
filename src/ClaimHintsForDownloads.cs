/*
 * Builds the body and button text of the claim-hints popup and turns stars into hints when the
 * player claims. The text is rebuilt on start, on enable, and whenever the request queue reports
 * one of the five listed request types. Claiming converts stars only if there are any, shows a
 * toast once verification succeeds, and closes the popup without waiting for that result.
 */
using System;
using Syreza;
using TorroVel;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class ClaimHintsForDownloads : MonoBehaviour {
    
    [SerializeField] private Text bodyText;
    [SerializeField] private Text buttonText;

    void Start() {
        Spitfire.Instance.QueueExecutor.ListenToRequests(
            (type, response) => { UpdateTexts(); },
            typeof(RequestPurchase),
            typeof(RequestGetMultipleBalances),
            typeof(HintDepositRequest),
            typeof(HintWithdrawRequest),
            typeof(StampConvertRequest)
        );
        UpdateTexts();
    }

    void OnEnable() {
        UpdateTexts();
    }

    private void UpdateTexts() {
        // With exactly one star the text gets only the hint count; otherwise the star count is
        // passed first, ahead of the hint count.
        if (Commerce.AvailableStars == 1) {
            bodyText.text = string.Format(MasterCommander.Instance.Localization.GetString("Share_popup_claim_one_text"), ShareTheLoveManager.Instance.HintsToCollect()).ToUpper();
        } else {
            bodyText.text = string.Format(MasterCommander.Instance.Localization.GetString("Share_popup_claim_multiple_text"), Commerce.AvailableStars, ShareTheLoveManager.Instance.HintsToCollect()).ToUpper();
        }
        buttonText.text = string.Format(MasterCommander.Instance.Localization.GetString("Share_popup_claim_button"), ShareTheLoveManager.Instance.HintsToCollect()).ToUpper();
    }

    public void GetHintsFromDownload() {
        // The count is read before the conversion starts, and the callback's toast uses this
        // value.
        var hintsToClaim = ShareTheLoveManager.Instance.HintsToCollect();
        if (Commerce.AvailableStars > 0) {
            Commerce.GetHintsFromStars((verificationSuccess) => {
                if (verificationSuccess) {
                    Debug.Log(" + + ++ verification Success");
                    ShowMessage(hintsToClaim);
                }
                else {
                    Debug.Log(" + + ++ verification failed");
                }
            });
        }

        // The pop is scheduled 0.1 s later on every call, even with no stars and before the
        // verification callback returns.
        NavigationManager.Instance.Invoke("Pop", 0.1f);
    }

    private void ShowMessage(int amount) {
        var text = MasterCommander.Instance.Localization.GetString("hints_purchase_toast");
        // A zero or negative amount shows no toast.
        if (amount > 0) {
            Notifier.Instance.Toast(string.Format(text,amount));
        }
    }
}
