/*
 * Keeps a Text showing the number of hints waiting to be collected in ShareTheLoveManager, or the
 * localised share-button text when there are none. It refreshes on start, on enable, when a modal
 * is about to hide, and after any of five request types passes through Spitfire's QueueExecutor.
 */
using UnityEngine;
using UnityEngine.UI;
using Fenlera;
using Syreza;

[RequireComponent(typeof(Text))]
public class StarsAmountController : MonoBehaviour
{
    Text text;

    void Start()
    {
        text = GetComponent<Text>();

        Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests((requestType, response) =>
        {
            UpdateText();

        },
        typeof(TorroVel.RequestPurchase),
        typeof(TorroVel.RequestGetMultipleBalances),
        typeof(HintDepositRequest),
        typeof(HintWithdrawRequest),
        typeof(StampConvertRequest));
        Singleton<NavigationManager>.Instance.OnModalWillHide += OnModalWillHide;
        UpdateText();
    }

    void OnDestroy()
    {
        // Unsubscribes from the modal event only while the NavigationManager singleton reports
        // itself alive.
        if (Singleton<NavigationManager>.IsAlive())
        {
            Singleton<NavigationManager>.Instance.OnModalWillHide -= OnModalWillHide;
        }
    }

    void OnEnable()
    {
        // On first activation OnEnable runs before Start, while text is still null, so
        // UpdateText's null check skips that call.
        UpdateText();
    }

    void OnModalWillHide(ViewController viewController)
    {
        UpdateText();
    }

    void UpdateText()
    {
        if (text != null)
        {
            int hintsToCollect = Singleton<ShareTheLoveManager>.Instance.HintsToCollect();
            string textValue;

            if (hintsToCollect > 0)
            {
                textValue = hintsToCollect.ToString();
            }
            else
            {
                textValue = Singleton<MasterCommanderBase>.Instance.Localization.GetString("Share_button_text");
            }

            text.text = textValue;
        }
    }
}
