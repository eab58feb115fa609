using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fenlera {
    /// <summary>
    /// Shows alerts one at a time: each is made from its prefab under this object at once (so the
    /// caller can fill it), waits in a queue while another is up, and shows when it comes first.
    /// </summary>
    public class AlertViewManagerNew : Singleton<AlertViewManagerNew>
    {
        private class Entry
        {
            public AlertViewNew view;
            public float delay;
        }

        private readonly List<Entry> queue = new List<Entry>();
        private AlertViewNew current;

        /// <summary>True from the moment an alert's turn comes until it has hidden.</summary>
        public bool IsShowingAlert
        {
            get { return current != null; }
        }

        /// <summary>Queues an alert at the end; it shows delay seconds after its turn comes.</summary>
        public AlertViewNew Show(AlertViewNew prefab, AlertViewData data, float delay = 0f)
        {
            AlertViewNew view = Create(prefab, data);
            queue.Add(new Entry { view = view, delay = delay });
            ShowNext();
            return view;
        }

        /// <summary>Queues an alert ahead of all waiting ones (the one up stays up).</summary>
        public AlertViewNew ShowFirst(AlertViewNew prefab, AlertViewData data)
        {
            AlertViewNew view = Create(prefab, data);
            queue.Insert(0, new Entry { view = view });
            ShowNext();
            return view;
        }

        /// <summary>The back key: cancels the alert that is up, if it may be dismissed.</summary>
        public void DismissCurrentAlert()
        {
            if (current == null || !current.isDismissable) return;
            ChoiceAlertViewNew choice = current as ChoiceAlertViewNew;
            if (choice != null)
            {
                choice.Cancel();
            }
            else
            {
                current.Dismiss();
            }
        }

        private AlertViewNew Create(AlertViewNew prefab, AlertViewData data)
        {
            AlertViewNew view = Instantiate(prefab, transform);
            view.gameObject.SetActive(false);
            view.Init(data);
            view.OnHidden += OnAlertHidden;
            return view;
        }

        private void ShowNext()
        {
            if (current != null || queue.Count == 0) return;
            Entry next = queue[0];
            queue.RemoveAt(0);
            current = next.view;
            if (next.delay > 0f)
            {
                StartCoroutine(ShowAfter(next.view, next.delay));
            }
            else
            {
                next.view.Show();
            }
        }

        private IEnumerator ShowAfter(AlertViewNew view, float delay)
        {
            yield return new WaitForSeconds(delay);
            view.Show();
        }

        private void OnAlertHidden(AlertViewNew view)
        {
            queue.RemoveAll(e => e.view == view);
            if (view != current) return;
            current = null;
            ShowNext();
        }
    }
}
