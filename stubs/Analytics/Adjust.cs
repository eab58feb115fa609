// Stand-in for the attribution SDK (com.adjust.sdk): tracked events are written as one log line, nothing is sent.
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }

    public class AdjustEvent
    {
        internal readonly string token;
        internal double? revenue;
        internal string currency;

        public AdjustEvent(string eventToken) { token = eventToken; }

        public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
    }

    public class Adjust : MonoBehaviour
    {
        /// <summary>
        /// Nothing in this stub reads this field; the real component passes it to the SDK
        /// configuration it starts.
        /// </summary>
        public AdjustEnvironment environment = AdjustEnvironment.Sandbox;

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (adjustEvent == null) return;
            Debug.Log("Attribution: event " + adjustEvent.token + (adjustEvent.revenue.HasValue ? " revenue " + adjustEvent.revenue + " " + adjustEvent.currency : ""));
        }
    }
}
