using System;
using UnityEngine;

namespace Fenlera {
    /// <summary>
    /// An alert made from a prefab by AlertViewManagerNew: shown through its CustomActivators,
    /// closed by Dismiss, then destroyed; the manager then shows the next one.
    /// </summary>
    public class AlertViewNew : MonoBehaviour
    {
        /// <summary>False keeps the back key from closing it.</summary>
        public bool isDismissable = true;

        public event Action OnWillShow;
        public event Action<AlertViewNew> OnWillHide;
        public event Action<AlertViewNew> OnHidden;

        protected AlertViewData data;
        private bool dismissed;

        public virtual void Init(AlertViewData data)
        {
            this.data = data;
        }

        internal void Show()
        {
            if (OnWillShow != null) OnWillShow();
            gameObject.CustomActivate(true);
        }

        public void Dismiss()
        {
            if (dismissed) return;
            dismissed = true;
            if (OnWillHide != null) OnWillHide(this);
            if (data != null && data.OnWillHide != null) data.OnWillHide(this);
            gameObject.CustomActivate(false, null, delegate()
            {
                if (data != null && data.OnHidden != null) data.OnHidden();
                if (OnHidden != null) OnHidden(this);
                Destroy(gameObject);
            });
        }
    }

    /// <summary>An alert with a confirm and a cancel button, calling back through its ChoiceAlertData.</summary>
    public class ChoiceAlertViewNew : AlertViewNew
    {
        public void Confirm()
        {
            ChoiceAlertData choice = data as ChoiceAlertData;
            if (choice != null && choice.OnConfirm != null) choice.OnConfirm();
            Dismiss();
        }

        public void Cancel()
        {
            ChoiceAlertData choice = data as ChoiceAlertData;
            if (choice != null && choice.OnCancel != null) choice.OnCancel();
            Dismiss();
        }
    }
}
