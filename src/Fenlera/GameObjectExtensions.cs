using System;
using UnityEngine;

namespace Fenlera {
    /// <summary>Activating and deactivating an object through its CustomActivators.</summary>
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Activating turns the object on and plays every activator's Show; deactivating plays every
        /// Hide and turns the object off once all have ended. The callback runs when all are done.
        /// Without activators the object is just set active. A missing delay is passed as 0.
        /// </summary>
        public static void CustomActivate(this GameObject gameObject, bool activate, float? delay = null, Action callback = null)
        {
            CustomActivator[] activators = gameObject.GetComponents<CustomActivator>();
            if (activators.Length == 0 || (!activate && !gameObject.activeSelf))
            {
                gameObject.SetActive(activate);
                if (callback != null) callback();
                return;
            }
            int activation = ++activators[0].activation;
            int pending = activators.Length;
            if (activate)
            {
                gameObject.SetActive(true);
            }
            foreach (CustomActivator activator in activators)
            {
                Action done = delegate()
                {
                    if (--pending > 0) return;
                    if (!activate && activators[0].activation == activation)
                    {
                        gameObject.SetActive(false);
                    }
                    if (callback != null) callback();
                };
                if (activate)
                {
                    activator.Show(delay ?? 0f, done);
                }
                else
                {
                    activator.Hide(delay ?? 0f, done);
                }
            }
        }

        /// <summary>True while the object is active in the scene (it and all its parents).</summary>
        public static bool IsActivated(this GameObject gameObject)
        {
            return gameObject.activeInHierarchy;
        }
    }
}
