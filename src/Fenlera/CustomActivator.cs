using System;
using UnityEngine;

namespace Fenlera {
    /// <summary>
    /// How a game object appears and disappears (an animation in the subclasses); isActive is set
    /// once it is shown. This plain one shows and hides at once.
    /// </summary>
    public class CustomActivator : MonoBehaviour
    {
        public bool isActive;

        /// <summary>Counts the CustomActivate calls, so a hide that ends after a later show leaves the object on.</summary>
        internal int activation;

        public virtual void Show(float? delay, Action callback)
        {
            isActive = true;
            if (callback != null) callback();
        }

        public virtual void Hide(float? delay, Action callback)
        {
            isActive = false;
            if (callback != null) callback();
        }
    }
}
