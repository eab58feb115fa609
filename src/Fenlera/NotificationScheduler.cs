using System;
using UnityEngine;

namespace Fenlera {
    /// <summary>
    /// Local notifications: the player's opt-in (kept in PlayerPrefs) and, each time the app goes
    /// to the background, a fresh schedule from ScheduleNotifications. The device's notification
    /// service is a stand-in that writes what it was asked to the log.
    /// </summary>
    public class NotificationScheduler : MonoBehaviour
    {
        private const string EnabledKey = "notificationsEnabled";

        /// <summary>The kinds of notification in the server's notification sequence.</summary>
        public static class NotificationType
        {
            public const int Soft = 0;
            public const int Hint = 1;
            public const int DailySpin = 2;
            // The hint notification invites the player to collect a free hint: its day is the one
            // on which Notifier's hint reward is given, and it is scheduled with the hint texts.
            public const int HintReward = Hint;
        }

        public bool HasEnabledNotifications
        {
            get { return PlayerPrefs.GetInt(EnabledKey, 0) == 1; }
            set
            {
                PlayerPrefs.SetInt(EnabledKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        /// <summary>Asks the device for permission to notify; the stand-in device grants it.</summary>
        public virtual void RegisterForNotifications()
        {
            UnityEngine.Debug.Log("[device] notification permission asked and granted");
            HasEnabledNotifications = true;
        }

        /// <summary>Schedules this game's notifications; subclasses fill it in.</summary>
        public virtual void ScheduleNotifications()
        {
        }

        public void ScheduleLocalNotification(DateTime fireDate, string title, string body)
        {
            UnityEngine.Debug.Log("[device] notification at " + fireDate.ToString("yyyy-MM-dd HH:mm") + ": " + title + " / " + body);
        }

        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                UnityEngine.Debug.Log("[device] pending notifications cancelled");
                if (HasEnabledNotifications)
                {
                    ScheduleNotifications();
                }
            }
        }
    }
}
