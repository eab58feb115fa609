/*
 * Alert view with confirm and cancel actions; each one raises its event if anyone has subscribed
 * and then dismisses the view.
 */
using UnityEngine;

public class WBChoiceAlertView : WBAlertView
{
    public event System.Action OnConfirm;
    public event System.Action OnCancel;

    public virtual void Confirm()
    {
        if (OnConfirm != null)
        {
            OnConfirm();
        }
        // Dismiss runs after the handler, so the handler still sees the view open.
        Dismiss();
    }

    public virtual void Cancel()
    {
        if (OnCancel != null)
        {
            OnCancel();
        }
        Dismiss();
    }
}
