/*
 * Schedules local reminder notifications for the game and decides when to ask the player to turn
 * notifications on. ScheduleNotifications uses either a server-configured standard sequence or a
 * campaign's own messages. The standard path reads a JSON list from a client property, turns each
 * entry into a date and time, and fetches rotating localized text whose position is kept in
 * PlayerPrefs. The permission prompt runs as a coroutine that tracks skipped calls and elapsed
 * days in PlayerPrefs, and shows the alert only after both limits are passed. Accepting the alert
 * registers for notifications and, one second later, remote tokens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Fenlera;
using Syreza;

/// <summary>
/// One entry of the server JSON sequence: day is an offset in days from today, and an hour of 0 or
/// less means the default time is used.
/// </summary>
public class NotificationData
{
    public int day;
    public int type;
    public int amount;
    public int hour;
    public int minute;
}

public class LocalNotificationController : NotificationScheduler
{
    [SerializeField]
    private static string enableNotificationAlertLastTimeKey = "enableNotificationAlertLastTime";
    /// <summary>
    /// PlayerPrefs key counting prompt calls that were skipped since the prompt was last shown.
    /// </summary>
    private static string enableNotificationAlertTryCountKey = "enableNotificationAlertTryCount";
    /// <summary>
    /// Fallbacks used when the matching client properties are not set.
    /// </summary>
    private static int daysBetweenEnableNotificationAlert = 7;
    private static int triesBetweenEnableNotificationAlert = 15;

    private RemoteNotifications remoteNotifications;

    private int defaultNotificationHour = 19; // default 7 pm
    private int defaultNotificationMinute = 30;

    void Start() 
    {
        // Created at runtime on this GameObject; the field stays null until Start runs, which
        // RegisterForNotifications checks.
        remoteNotifications = gameObject.AddComponent<RemoteNotifications>();
    }

    public override void RegisterForNotifications()
    {
        base.RegisterForNotifications();

        if (remoteNotifications != null)
        {
            // Invoked by name with a one-second delay, so token registration runs after the base
            // registration rather than in the same call.
            remoteNotifications.Invoke("RegisterTokens", 1f);
        }
    }

    public void DisableNotifications()
    {
        HasEnabledNotifications = false;
    }

    public override void ScheduleNotifications()
    {
        // With no active or upcoming campaign, or one not yet started, the server sequence is
        // used. A started campaign schedules its messages only when its time until start equals
        // zero; otherwise nothing is scheduled.
        DataContainer currentCampaignData = DataHolder.Instance.GetActiveorNextSeasonalCampaign();
  
        // Schedule standard notifications
        if(currentCampaignData == null 
            || !currentCampaignData.HaveStartedCampaign())
        {
            ScheduleStandardNotifications();
            return;
        }
        var timeUntilCampaignStart = currentCampaignData.GetTimeUntilStartChallenge();
            
        if(TimeSpan.Equals(timeUntilCampaignStart, TimeSpan.Zero))
        {
            ScheduleCampaignNotifications(currentCampaignData);
        }
    }

    private void ScheduleStandardNotifications()
    {
        NotificationData[] notifications = GetNotificationSequence();
        
        if (notifications != null)
        {
            foreach(NotificationData notification in notifications)
            {
                // if type is spin, check if user has got daily reward
                if (notification.type == NotificationType.DailySpin && RewardsManager.DailySpinnerWasIntroduced == 0)
                {
                    // Only the freshly deserialized entry is changed, so the server config is read
                    // again unchanged on the next call.
                    notification.type = NotificationType.Soft;
                }

                // calculate day
                DateTime notificationTime = DateTime.Now.AddHours(24 * notification.day);

                // Add hours and minutes to the notification
                TimeSpan time = new TimeSpan(defaultNotificationHour, defaultNotificationMinute, 0);
                // Example: {day:2, hour:0} becomes 19:30 on the date two days from now, and
                // {day:2, hour:8, minute:15} becomes 08:15 on that date. Because the test is hour
                // > 0, a midnight entry falls back to the default time and its minute is ignored.
                if(notification.hour > 0)
                {
                    time = new TimeSpan(notification.hour, notification.minute, 0);
                }
                // Date drops the current time of day before the fixed time is added.
                notificationTime = notificationTime.Date.Add(time);

                // The caller always treats index 0 as title and 1 as body, so on iOS the body from
                // GetNotificationText lands in alertTitle.
                string[] text = GetNotificationText(notification);
                string alertTitle = text[0];
                string alertBody = text[1];

                ScheduleLocalNotification(notificationTime, alertTitle, alertBody);
            }
        }
    }

    /// <summary>
    /// Schedules one message for each remaining campaign day at 09:00, then a set of collect
    /// reminders every other day at the same hour.
    /// </summary>
    public void ScheduleCampaignNotifications(DataContainer campaignData)
    {
        const int hourOfNotification = 9; 

        int notificationDaysRemaining = campaignData.DaysRemaining();
        int campaignDayTimer = campaignData.DaysSinceCampaignStarted();
        string[] notificationMessages = campaignData.GetNotificationStrings();

        // Schedule standard campaign notifications
        int i = 1;
        // Example: a campaign started 2 days ago with length 5 gives days 3 and 4.
        // notificationMessages[3] fires tomorrow at 09:00 and [4] the day after, so the array
        // needs at least GetCampaignLength entries.
        for (int day = (campaignDayTimer + 1); day < campaignData.GetCampaignLength(); day++)
        {
            string alertTitle = CampaignLocalisation.GetLocalisedCampaignKey("campaign_name", true);
            string alertBody = notificationMessages[day];

            DateTime notificationTime = DateTime.Now.AddDays(i).Date.AddHours(hourOfNotification);
            ScheduleLocalNotification(notificationTime, alertTitle, alertBody);
            i += 1;
        }

        // Schedule secondary campaign notifications
        i = notificationDaysRemaining + 1;
        // Secondary messages start DaysRemaining + 1 days from today and are two days apart. With
        // 3 days remaining and two strings, they fire 4 and 6 days from today at 09:00.
        var secondaryCampaignNotification = campaignData.GetCollectNotificationStrings();

        if (secondaryCampaignNotification != null)
        {
            for (int j = 0; j < secondaryCampaignNotification.Length; j++)
            {
                string alertTitle = CampaignLocalisation.GetLocalisedCampaignKey("campaign_name", true);
                string alertBody = secondaryCampaignNotification[j];

                DateTime notificationTime = DateTime.Now.AddDays(i).Date.AddHours(hourOfNotification);

                ScheduleLocalNotification(notificationTime, alertTitle, alertBody);
                i += 2;
            }
        }
    }

    // Present the is notifications enable alert if needed.
    // Happens only after "daysBetweenEnableNotificationAlert" days and "triesBetweenEnableNotificationAlert" game tries.
    private bool IsTimeToPresentAlert()
    {
        // Checks if is the first time to present the alert.
        if(!PlayerPrefs.HasKey(enableNotificationAlertLastTimeKey)) 
        {
            return true;
        }
        
        // Checks different ways to present the alert
        DateTime lastTimeToPresentTheAlert;
        if(!DateTime.TryParse(PlayerPrefs.GetString(enableNotificationAlertLastTimeKey, string.Empty), out lastTimeToPresentTheAlert))
        {
            // An unreadable stored value counts as never shown, so the day gap becomes very large
            // and only the try count can hold the prompt back.
            lastTimeToPresentTheAlert = DateTime.MinValue;     
        }
        
        int enableNotificationAlertTryCount = PlayerPrefs.GetInt(enableNotificationAlertTryCountKey, 0);
        // Days truncates, so 7 days and 23 hours counts as 7.
        int spendDaysFromLastTimeToPresentTheAlert = (DateTime.Now - lastTimeToPresentTheAlert).Days;

        // get client properties
        int dayBetweenEnableNotificationAlert = Common.GetClientProperty("daysBetweenEnableNotificationAlert", LocalNotificationController.daysBetweenEnableNotificationAlert);
        int triesBetweenEnableNotificationAlert = Common.GetClientProperty("triesBetweenEnableNotificationAlert", LocalNotificationController.triesBetweenEnableNotificationAlert);

        // Both limits must be exceeded. With the defaults, 8 days and 15 tries return true, while
        // 7 days or 14 tries return false.
        if (spendDaysFromLastTimeToPresentTheAlert <= dayBetweenEnableNotificationAlert
        || enableNotificationAlertTryCount < triesBetweenEnableNotificationAlert) 
        {
            return false;
        }
        
        return true;
    }
    
    public void AskUserToEnableNotifications(float delay = 0f)
    {
    }    

    /// <summary>
    /// Each call made too early adds one try. A call that passes the limits while another alert is
    /// on screen changes nothing, so a later call tries again.
    /// </summary>
    public IEnumerator AskUserToEnableNotificationsCR(float delay = 0f)
    {
        yield return new WaitForSeconds(delay);
        
        if(this.HasEnabledNotifications)
        {
            yield break;
        }
        
        if(!IsTimeToPresentAlert())
        {
            // Adds one more try for next time.
            int enableNotificationAlertTryCount = PlayerPrefs.GetInt(enableNotificationAlertTryCountKey, 0);
            PlayerPrefs.SetInt(enableNotificationAlertTryCountKey, enableNotificationAlertTryCount + 1);
            PlayerPrefs.Save();

            yield break;
        }
        
        if (!Singleton<AlertViewManagerNew>.Instance.IsShowingAlert) 
        {
            // The counter and timestamp are reset before the alert appears, so the prompt counts
            // as shown whether or not the player accepts.
            PlayerPrefs.SetInt(enableNotificationAlertTryCountKey, 0);
            // Stored through ToString in the current culture's format and read back by
            // DateTime.TryParse in IsTimeToPresentAlert.
            PlayerPrefs.SetString(enableNotificationAlertLastTimeKey, DateTime.Now.ToString());
            PlayerPrefs.Save();

            Singleton<Notifier>.Instance.ShowEnableNotificationsAlert(() =>
            {
                RegisterForNotifications();
            });
        }
    }

    /// <summary>
    /// Gets the notification sequence as stored on the server
    /// </summary>
    /// <returns></returns>
    public NotificationData[] GetNotificationSequence()
    {
        // An empty property returns null, which ScheduleStandardNotifications treats as nothing to
        // schedule; otherwise the value must be a JSON array of NotificationData objects.
        string serverData = Common.GetClientProperty("NotificationConfig", string.Empty);
        if (serverData == string.Empty)
        {
            return null;
        }
        return JsonConvert.DeserializeObject<List<NotificationData>>(serverData).ToArray();
    }

    /// <summary>
    /// Retrieves the notification text in sequence from the dictionary
    /// </summary>
    /// <param name="notification"></param>
    private string[] GetNotificationText(NotificationData notification)
    {
        // Unknown types leave both title and body empty.
        var notificationMessage = new string[2];

        string alertTitle = string.Empty;
        string alertBody = string.Empty;

        switch (notification.type)
        {
            case NotificationType.Soft:
                alertTitle = GetNextNotificationString("notification_title_soft");
                alertBody = GetNextNotificationString("notification_body_soft");
                break;
            case NotificationType.DailySpin:
                alertTitle = GetNextNotificationString("notification_title_spin");
                // Spin and hint bodies use one fixed key, while their titles and both soft texts
                // rotate.
                alertBody = MasterCommanderBase.Instance.Localization.GetString("notification_body_spin");
                break;
            case NotificationType.Hint:
                alertTitle = GetNextNotificationString("notification_title_hint");
                alertBody = MasterCommanderBase.Instance.Localization.GetString("notification_body_hint");
                break;
            default:
                break;
        }

        // On iOS the title and body are swapped in the returned array.
        if(Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            // iOS
            notificationMessage[0] = alertBody;
            notificationMessage[1] = alertTitle;
        } 
        else 
        {
            // Other
            notificationMessage[0] = alertTitle;
            notificationMessage[1] = alertBody;
        }

        return notificationMessage;
    }

    /// <summary>
    /// Gets the next message by key.
    /// </summary>
    /// <returns>The next notification string.</returns>
    /// <param name="key">Key.</param>
    string GetNextNotificationString(string key)
    {
        // The rotation index is stored in PlayerPrefs under the bare key and starts at 0.
        int messageIndex = PlayerPrefs.GetInt(key, 0);
        // Example: with notification_title_soft_0 and _1 defined and a stored index of 2, key _2
        // is missing, so _0 is returned and 1 is stored. Over repeated calls this gives _0, _1,
        // _0, _1.
        string messageKey = key + "_" + messageIndex;

        // Check if this is the last value, and reset index.
        if(!MasterCommanderBase.Instance.Localization.ContainsKey(messageKey))
        {
            // Reset to zero.
            messageIndex = 0;
        }

        // So that content is guaranteed from the known list.
        messageKey = key + "_" + messageIndex;
        string returnValue = MasterCommanderBase.Instance.Localization.GetString(messageKey);

        // Advance the key index.
        messageIndex++;
        // Saved on every call, so the position survives restarts.
        SetNoticationMessageIndex(key, messageIndex);

        return returnValue;
    }

    /// <summary>
    /// Sets the notication message index.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    void SetNoticationMessageIndex(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
