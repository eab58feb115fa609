/*
 * Fills an alert's title, body and button labels from MessageChoiceAlertData after the base setup
 * runs. It also shows or hides the cancel button depending on whether a cancel label is given.
 * Data of any other type leaves only the base initialization in effect.
 */
using Syreza;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class MessageChoiceAlertView : WBTAlertView
{
    [SerializeField] Text titleText;
    [SerializeField] Text bodyText;
    [SerializeField] Text confirmButtonText;
    [SerializeField] Text cancelButtonText;
    [SerializeField] GameObject cancelButton;
    [SerializeField] RectTransform content;

    public override void Init(AlertViewData data)
    {
        base.Init(data);
        
        MessageChoiceAlertData messageChoiceData = data as MessageChoiceAlertData;
        if (messageChoiceData != null)
        {
            // The title and body fields are not checked for null, because SetText reads the
            // component's type; only the two button labels are skipped when unassigned.
            SetText(titleText, messageChoiceData.titleText);
            SetText(bodyText, messageChoiceData.bodyText);
            if (confirmButtonText != null) {
                SetText(confirmButtonText, messageChoiceData.confirmButtonText);
            }
            if (cancelButtonText != null) {
                SetText(cancelButtonText, messageChoiceData.cancelButtonText);
            }

            // An empty or null cancel label hides the button. If cancelButton is unassigned, the
            // else branch runs whatever the label is, so content is still resized to 660 along its
            // vertical axis.
            if (cancelButton != null && string.IsNullOrEmpty(messageChoiceData.cancelButtonText)) {
                cancelButton.SetActive(false);
            }
            else {
                if (cancelButton != null) {
                    cancelButton.SetActive(true);
                }
                if (content != null) {
                    content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 660);
                }
            }

            // A null value keeps the isDismissable that base.Init set.
            if (messageChoiceData.isDismissable.HasValue) {
                isDismissable = messageChoiceData.isDismissable.Value;
            }
        }
    }

    private void SetText(Text component, string text) {
        // This is an exact type comparison, so only a WBText itself goes through ForceSetText; a
        // subclass of WBText gets a plain text assignment.
        if (component.GetType() == typeof(WBText)) {
            ((WBText)component).ForceSetText(text);
        }
        else {
            component.text = text;
        }
    }
}
