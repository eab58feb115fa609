// Stand-in for the analytics kit (Fabric.Answers): each event is written as one log line, nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogCustom(string eventName, Dictionary<string, object> attributes = null)
        {
            Write("custom " + eventName, attributes);
        }

        public static void LogLevelStart(string level, Dictionary<string, object> attributes = null)
        {
            Write("level start " + level, attributes);
        }

        public static void LogLevelEnd(string level, double? score = null, bool? success = null, Dictionary<string, object> attributes = null)
        {
            Write("level end " + level + " score=" + score + " success=" + success, attributes);
        }

        public static void LogPurchase(decimal? price, string currency, bool? success, string itemName, string itemType, string itemId, Dictionary<string, object> attributes = null)
        {
            Write("purchase " + itemName + " (" + itemType + ", " + itemId + ") " + price + " " + currency + " success=" + success, attributes);
        }

        private static void Write(string text, Dictionary<string, object> attributes)
        {
            // Attributes become a brace list after the text, e.g. {level=3, mode=easy}; a null or
            // empty set adds nothing.
            string extra = attributes == null || attributes.Count == 0 ? "" : " {" + string.Join(", ", attributes.Select(a => a.Key + "=" + a.Value)) + "}";
            Debug.Log("Analytics: " + text + extra);
        }
    }
}
