using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenlera {
    /// <summary>
    /// The stack of screens: the root at the bottom, the shown view on top. A push hides the top
    /// (unless the new view is modal) and shows the new one; a pop hides the top and shows the one
    /// below again (unless a modal was popped, which left it shown).
    /// </summary>
    public class NavigationManager : Singleton<NavigationManager>
    {
        public ViewController rootViewController;

        protected List<ViewController> viewControllerStack = new List<ViewController>();

        public event Action<ViewController> OnModalWillShow;
        public event Action<ViewController> OnModalWillHide;
        public event Action<ViewController> OnModalHidden;

        private bool rootShown;
        private ViewController hiding;

        /// <summary>The root is the stack's bottom from the start; it is shown on the first frame.</summary>
        public virtual void Awake()
        {
            if (rootViewController != null)
            {
                viewControllerStack.Add(rootViewController);
            }
        }

        /// <summary>
        /// The views start active, so that their Start wires their events before their first show;
        /// on the first frame, after every Start, the views not on the stack are hidden and the root
        /// is shown, unless a view was already pushed over it.
        /// </summary>
        void LateUpdate()
        {
            if (rootShown)
            {
                return;
            }
            rootShown = true;
            foreach (ViewController view in FindObjectsOfType(typeof(ViewController)))
            {
                if (!HasViewControllerInStack(view))
                {
                    view.gameObject.SetActive(false);
                }
            }
            if (rootViewController != null && IsActiveView(rootViewController))
            {
                InvokePushOnViewController(rootViewController);
            }
        }

        public void Push(ViewController viewController)
        {
            if (IsActiveView(viewController))
            {
                return;
            }
            // The covered view is hidden while still in the stack, the new one shown before it is
            // added: views tell a forward push from a return by whether they are in the stack.
            if (viewControllerStack.Count > 0 && !viewController.isModal)
            {
                InvokePopOnViewController(viewControllerStack[viewControllerStack.Count - 1]);
            }
            InvokePushOnViewController(viewController);
            viewControllerStack.Add(viewController);
        }

        /// <summary>
        /// Pops the top view; the one below is shown again unless a modal was popped, which left it
        /// shown. Parameterless, as it is also called through Invoke("Pop", delay).
        /// </summary>
        public void Pop()
        {
            if (viewControllerStack.Count > 1)
            {
                ViewController top = viewControllerStack[viewControllerStack.Count - 1];
                viewControllerStack.RemoveAt(viewControllerStack.Count - 1);
                InvokePopOnViewController(top);
                if (!top.isModal)
                {
                    InvokePushOnViewController(viewControllerStack[viewControllerStack.Count - 1]);
                }
            }
        }

        public void PopToRoot()
        {
            if (viewControllerStack.Count > 0)
            {
                PopToViewController(viewControllerStack[0]);
            }
        }

        /// <summary>
        /// Removes the views between the given one and the modals on top, which stay until they pop
        /// themselves (the level-complete overlay pops to the pack list under it, then pops itself);
        /// the view that was shown is hidden and the given one shown again.
        /// </summary>
        public void PopToViewController(ViewController viewController)
        {
            int index = viewControllerStack.IndexOf(viewController);
            int countBelowModals = viewControllerStack.Count;
            while (countBelowModals - 1 > index && viewControllerStack[countBelowModals - 1].isModal)
            {
                countBelowModals--;
            }
            if (index < 0 || countBelowModals - 1 == index)
            {
                return;
            }
            ViewController shown = viewControllerStack[countBelowModals - 1];
            viewControllerStack.RemoveRange(index + 1, countBelowModals - 1 - index);
            InvokePopOnViewController(shown);
            InvokePushOnViewController(viewController);
        }

        public bool HasViewControllerInStack(ViewController viewController)
        {
            return viewControllerStack.Contains(viewController);
        }

        public bool IsActiveView(ViewController viewController)
        {
            return viewControllerStack.Count > 0 && viewControllerStack[viewControllerStack.Count - 1] == viewController;
        }

        protected virtual void InvokePushOnViewController(ViewController viewControllerToPush)
        {
            if (viewControllerToPush.isModal && OnModalWillShow != null)
            {
                OnModalWillShow(viewControllerToPush);
            }
            viewControllerToPush.Push(true);
        }

        protected virtual void InvokePopOnViewController(ViewController viewControllerToPop)
        {
            if (viewControllerToPop.isModal)
            {
                if (OnModalWillHide != null)
                {
                    OnModalWillHide(viewControllerToPop);
                }
                Action hidden = null;
                hidden = delegate()
                {
                    viewControllerToPop.OnHidden -= hidden;
                    if (OnModalHidden != null)
                    {
                        OnModalHidden(viewControllerToPop);
                    }
                };
                viewControllerToPop.OnHidden += hidden;
            }
            hiding = viewControllerToPop;
            viewControllerToPop.Pop(true);
            hiding = null;
        }

        /// <summary>
        /// A view on top that pops itself (its own Pop, as the game view does on the back key), not
        /// through the navigation, leaves the stack as Pop() takes it off: its will-hide listeners run
        /// once it is off, then the view below is shown again.
        /// </summary>
        internal void OnViewWillHide(ViewController view, Action willHide)
        {
            bool poppedItself = view != hiding && IsActiveView(view) && viewControllerStack.Count > 1;
            if (poppedItself)
            {
                viewControllerStack.RemoveAt(viewControllerStack.Count - 1);
            }
            willHide();
            if (poppedItself && !view.isModal)
            {
                InvokePushOnViewController(viewControllerStack[viewControllerStack.Count - 1]);
            }
        }
    }
}
