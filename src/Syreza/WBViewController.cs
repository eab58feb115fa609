/*
 * View controller whose push and pop run through CustomActivator animations. Modal views show and
 * hide with CustomActivate. Other views use the push activator when not yet in the navigation
 * stack and the pop activator when already in it, and hide with the mirrored choice. Hiding ends
 * by raising the hidden event and deactivating the GameObject.
 */
using UnityEngine;
using Fenlera;

namespace Syreza
{
    public class WBViewController : Fenlera.ViewController
    {
        public bool showBackButton;
        public bool showSettingsButton;

        public bool modalBlur;

        private Fenlera.CustomActivator pushActivator;
        private Fenlera.CustomActivator popActivator;

        /// <summary>
        /// Hides the base Start with an empty method.
        /// </summary>
        protected new void Start()
        {
            return;
        }

        public override void Push(bool animated = true)
        {
            if (isModal)
            {
                gameObject.CustomActivate(true, null, OnShow);
            }
            else
            {
                gameObject.SetActive(true);

                LoadActivators();

                // A view not yet in the stack is being pushed for the first time and plays the
                // push animation; one already there is being returned to and plays the pop
                // animation.
                if (!Fenlera.Singleton<Fenlera.NavigationManager>.Instance.HasViewControllerInStack(this))
                {
                    pushActivator.Show(null, delegate()
                    {
                        pushActivator.isActive = true;
                        TriggerOnShown();
                    });
                }
                else
                {
                    popActivator.Show(null, delegate()
                    {
                        popActivator.isActive = true;
                        TriggerOnShown();
                    });
                }
            }

            // OnWillShow is raised after the show has been started, whereas Pop raises OnWillHide
            // before hiding.
            TriggerOnWillShow();
        }

        public override void Pop(bool animated = true)
        {
            TriggerOnWillHide();

            if (isModal)
            {
                gameObject.CustomActivate(false, null, OnHide);
            }
            else
            {
                LoadActivators();

                // Mirrors Push: while the view is in the stack the push activator hides it,
                // otherwise the pop activator does.
                if (Fenlera.Singleton<Fenlera.NavigationManager>.Instance.HasViewControllerInStack(this))
                {
                    pushActivator.Hide(null, OnHide);
                }
                else
                {
                    popActivator.Hide(null, OnHide);
                }
            }
        }

        private void OnShow()
        {
            TriggerOnShown();
        }

        private void OnHide()
        {
            TriggerOnHidden();
            gameObject.SetActive(false);
        }

        private void LoadActivators()
        {
            // Activators are read once: the first CustomActivator is the push one and the second,
            // if present, the pop one. A single activator serves both, and with none the indexing
            // throws.
            if (pushActivator == null || popActivator == null)
            {
                Fenlera.CustomActivator[] activators = GetComponents<Fenlera.CustomActivator>();
                pushActivator = activators[0];
                if (activators.Length < 2)
                {
                    popActivator = pushActivator;
                }
                else
                {
                    popActivator = activators[1];
                }
            }
        }
    }
}
