using System;
using System.Reflection;
using Syreza;
using TorroVel;
using UnityEngine;

namespace MagCenterTool
{
    /// <summary>
    /// The game's player tool: the terms of service a new player is asked to accept, and the language
    /// lookup; Init hands it the server queue.
    /// </summary>
    public static class MagCenter
    {
        private static QueueExecutor queueExecutor;

        public static void Init(QueueExecutor queue)
        {
            queueExecutor = queue;
        }

        public static class TermsOfService
        {
            private const string AcceptedKey = "MagCenter_TermsOfServiceAccepted";

            /// <summary>
            /// This device has no web view to show the terms in, so they count as shown in the given
            /// language and accepted: the acceptance is stored and the callback gets true.
            /// </summary>
            public static void OpenForNewPlayer(Language language, Action<bool> onClosed)
            {
                UnityEngine.Debug.Log("MagCenter: terms of service (" + language.value + ") accepted by the new player");
                PlayerPrefs.SetInt(AcceptedKey, 1);
                PlayerPrefs.Save();
                onClosed(true);
            }

            public static bool HasBeenAccepted
            {
                get { return PlayerPrefs.GetInt(AcceptedKey, 0) == 1; }
            }
        }

        public static class Utils
        {
            /// <summary>
            /// The game's Language for a code such as "sv"; English for a code it has none for.
            /// </summary>
            public static Language GetLanguage(string value)
            {
                foreach (FieldInfo field in typeof(Language).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    Language language = field.GetValue(null) as Language;
                    if (language != null && language.value == value)
                    {
                        return language;
                    }
                }
                return Language.ENGLISH;
            }
        }
    }
}
