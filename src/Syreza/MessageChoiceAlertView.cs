/*
 * Fills the generic alert's labels from MessageChoiceAlertData after base initialization, so these
 * values override whatever the base sets.
 */
using Fenlera;
using UnityEngine.UI;
using UnityEngine;

namespace Syreza
{
    public class MessageChoiceAlertView : WBTAlertView
    {
        [SerializeField] Text titleText;
        [SerializeField] Text bodyText;
        [SerializeField] Text confirmButtonText;
        [SerializeField] Text cancelButtonText;  

        public override void Init(AlertViewData data)
        {
            base.Init(data);
            MessageChoiceAlertData alertData = data as MessageChoiceAlertData;

            // Data of any other type leaves labels and dismissal unchanged, and unassigned button
            // labels are skipped.
            if (alertData != null)
            {
                titleText.text = alertData.titleText;
                bodyText.text = alertData.bodyText;

                if (confirmButtonText != null)
                {
                    confirmButtonText.text = alertData.confirmButtonText;
                }
                if (cancelButtonText != null)
                {
                    cancelButtonText.text = alertData.cancelButtonText;
                }
            }

            // A nullable without a value keeps the view's existing dismissal setting.
            if (alertData != null && alertData.isDismissable.HasValue)
            {
                isDismissable = alertData.isDismissable.Value;
            }
        }
    }
}
