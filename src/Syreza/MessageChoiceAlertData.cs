/*
 * Holds the title, body and both button captions for a choice alert, plus an optional dismissable
 * flag.
 */
using Fenlera;
using UnityEngine;

namespace Syreza
{
    public class MessageChoiceAlertData : ChoiceAlertData
    {
        public string titleText;
        public string bodyText;
        public string confirmButtonText;
        public string cancelButtonText;
        public bool? isDismissable;
    }
}
