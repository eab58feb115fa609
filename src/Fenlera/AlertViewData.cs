using System;

namespace Fenlera {
    /// <summary>What an alert calls back as it closes; fields, so initialisers and += both work.</summary>
    public class AlertViewData
    {
        public Action<AlertViewNew> OnWillHide;
        public Action OnHidden;
    }

    /// <summary>Callbacks of an alert with a confirm and a cancel button.</summary>
    public class ChoiceAlertData : AlertViewData
    {
        public Action OnConfirm;
        public Action OnCancel;
    }
}
