using System;
using UnityEngine;

namespace Fenlera {
    /// <summary>
    /// One screen of the navigation stack: Push shows it, Pop hides it, each raising the will/did
    /// events around the change; a modal view is shown over the one below without hiding it.
    /// </summary>
    public class ViewController : MonoBehaviour
    {
        public bool isModal;

        public event Action OnWillShow;
        public event Action OnShown;
        public event Action OnWillHide;
        public event Action OnHidden;
        public event Action OnBackPressed;

        public virtual void Push(bool animated = true)
        {
            TriggerOnWillShow();
            gameObject.SetActive(true);
            TriggerOnShown();
        }

        public virtual void Pop(bool animated = true)
        {
            TriggerOnWillHide();
            gameObject.SetActive(false);
            TriggerOnHidden();
        }

        /// <summary>The back key on this view: its listeners handle it, or else it is popped.</summary>
        public void OnBackButtonPressed()
        {
            if (OnBackPressed != null)
            {
                OnBackPressed();
            }
            else
            {
                Singleton<NavigationManager>.Instance.Pop();
            }
        }

        protected void TriggerOnWillShow()
        {
            if (OnWillShow != null) OnWillShow();
        }

        protected void TriggerOnShown()
        {
            if (OnShown != null) OnShown();
        }

        protected void TriggerOnWillHide()
        {
            Singleton<NavigationManager>.Instance.OnViewWillHide(this, delegate()
            {
                if (OnWillHide != null) OnWillHide();
            });
        }

        protected void TriggerOnHidden()
        {
            if (OnHidden != null) OnHidden();
        }
    }
}
