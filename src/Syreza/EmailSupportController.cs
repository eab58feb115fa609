/*
 * Opens the email share with the build's support address as recipient and an empty subject. The
 * body asks for English, then appends the player id, app version, device model and operating
 * system.
 */
using UnityEngine;
using System;
using Fenlera;
using Syreza;

namespace Syreza
{
    public class EmailSupportController : MonoBehaviour
    {
        public void OpenMailSupportDialog()
        {
            string subject   = string.Empty;
            string body      = "Please write in English." + System.Environment.NewLine + System.Environment.NewLine +
                               System.Environment.NewLine +
                               "UserId: " + UserMethods.Player.userId + System.Environment.NewLine +
                               "Version: " + AppUtils.GetVersion() + System.Environment.NewLine +
                               "Phone: " + SystemInfo.deviceModel + " " + SystemInfo.operatingSystem;
            string recipient = BuildEnvironment.Get_SupportEmail();

            Singleton<SocialManager>.Instance.EmailShare(subject, body, recipient, null, null);
        }
    }
}
