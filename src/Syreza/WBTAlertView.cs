/*
 * Alert view that blurs the background while showing and removes the blur when hiding starts, via
 * handlers added in Init.
 */
using Fenlera;
using UnityEngine.UI;
using UnityEngine;

namespace Syreza
{
    public class WBTAlertView : ChoiceAlertViewNew
    {
        public override void Init(AlertViewData data)
        {
            base.Init(data);

            OnWillShow += delegate ()
            {
                WBNavigationManager.Instance.BlurBackground(true);
            };

            OnWillHide += delegate (AlertViewNew view)
            {
                WBNavigationManager.Instance.BlurBackground(false);
            };
        }
    }
}
