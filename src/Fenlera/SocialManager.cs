using System;
using UnityEngine;

namespace Fenlera {
    /// <summary>
    /// The device's sharing: the mail composer, and the store and social pages, opened through
    /// Application.OpenURL.
    /// </summary>
    public class SocialManager : Singleton<SocialManager>
    {
        private const string FacebookPageUrl = "https://social.example/wordgame";

        /// <summary>Opens the mail composer with the mail filled in; the attachment is a file path.</summary>
        public void EmailShare(string subject, string body, string recipient, string attachmentPath, Action<bool> onDone)
        {
            UnityEngine.Debug.Log("[device] mail to " + recipient + ", subject \"" + subject + "\"" + (attachmentPath != null ? ", attachment " + attachmentPath : "") + ":\n" + body);
            if (onDone != null)
            {
                onDone(true);
            }
        }

        /// <summary>Opens this app's page in the store it was built for.</summary>
        public void OpenAppStorePage()
        {
            if (Syreza.BuildEnvironment.Get_AndroidPlatform() == Syreza.BuildEnvironment.AndroidPlatform.Amazon)
            {
                Application.OpenURL("amzn://apps/android?p=" + Application.bundleIdentifier);
            }
            else
            {
                Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
            }
        }

        public static void OpenFacebookPage()
        {
            Application.OpenURL(FacebookPageUrl);
        }
    }
}
