/*
 * Grants one free daily spin per local calendar day. It listens for EventRequest and
 * ReadStateRequest responses on the Spitfire queue executor and turns their epoch-millisecond
 * server time into a local "year_dayOfYear" key. RewardDailySpin adds a spin only when
 * IsDailySpinnerEnabled passes all its checks. It stores the key in PlayerPrefs, so later
 * responses on the same day grant nothing.
 */
using Fenlera;
using System;
using UnityEngine;


public class RewardsManager : Singleton<RewardsManager>
{

    [SerializeField]
    private Syreza.WBViewController spinnerViewController;
    [SerializeField]
    private SpinnerButtonController spinnerButtonController;

    /// <summary>
    /// Stored as an int; only 1 lets daily spins through.
    /// </summary>
    public static int DailySpinnerWasIntroduced
    {
        get { return PlayerPrefs.GetInt("DailySpinnerWasIntroduced", 0); }
        set { PlayerPrefs.SetInt("DailySpinnerWasIntroduced", value); }
    }

    string dayOfYearKey = "DailySpinnerDayOfYear";

    void Awake()
    {
        // The server time in each matching response drives the day check, so the day follows the
        // server clock in the device's time zone.
        Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests
            ((request, response) =>
            {
                var timeResponse = response as GeniusResponse;
                CheckNewDay(timeResponse.serverTime);
            }, 
            new Type[] { typeof(EventRequest) }
            );

        Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests
            ((request, response) =>
            {
                // check current day
                var userReadResp = response as UserStateResponse;
                CheckNewDay(userReadResp.serverTime);
            },
            new Type[] { typeof(ReadStateRequest) }
            );

    }

    /// <summary>
    /// epochMilliseconds are milliseconds since the epoch, not .NET ticks.
    /// </summary>
    void CheckNewDay(long epochMilliseconds)
    {
        DateTime serverDate = LocalFromEpoch(epochMilliseconds);
        RewardDailySpin(GetDayStringFromDate(serverDate));
    }

    string GetDayStringFromDate(DateTime date)
    {
        // Includes the year, so the same day number in different years gives different keys.
        return string.Empty + date.Year + "_" + date.DayOfYear;
    }

    bool GetSpinnerRewardedToday(string day)
    {
        Debug.Log("+ + + ++ GetSpinnerRewardedToday: " + day);
        return PlayerPrefs.GetInt("SpinnerRewardedToday_" + day, 0) == 1;
    }

    void SetSpinnerRewardedToday(string day)
    {
        Debug.Log("+ + + ++ SetSpinnerRewardedToday: " + day);
        PlayerPrefs.SetInt("SpinnerRewardedToday_" + day, 1);
    }

    DateTime LocalFromEpoch(long epochMilliseconds)
    {
        // The epoch is UTC midnight; converting to local time puts the day boundary at the
        // device's local midnight.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(epochMilliseconds).ToLocalTime();
    }

    public long ToUnixTime(DateTime date)
    {
        long epochTicks = new DateTime(1970, 1, 1).Ticks;
        // Subtracts the epoch's ticks from the date's UTC ticks and divides by ticks per
        // millisecond, giving the epoch milliseconds that LocalFromEpoch reads.
        return (date.ToUniversalTime().Ticks - epochTicks) / TimeSpan.TicksPerMillisecond;
    }

    public void RewardDailySpin(string day = "notSet")
    {
        // The "notSet" default falls back to the device's current local date instead of server
        // time.
        if(day.Equals("notSet")) day = GetDayStringFromDate(DateTime.Now);
        if (!IsDailySpinnerEnabled(day)) return;
        // The day is marked before the spin is added, so another call for the same key is refused.
        SetSpinnerRewardedToday(day);
        spinnerButtonController.AddFreeSpinsAvailable(1, 0.5f);
    }

    /// <summary>
    /// Checks run in order and return false at the first failure; the remote switch defaults to on.
    /// </summary>
    public bool IsDailySpinnerEnabled(string day)
    {
        if (!Common.GetClientProperty("DailySpinner", true)) return false;  // hidden remote config destroyer
        if (GetSpinnerRewardedToday(day))
        {
            Debug.Log(" + + + DailySpinnerShownToday");
            return false;
        }
        // An empty spinner group setting means the server sent no spinner data.
        if (Common.GetClientProperty(SpinnerController.GetSpinnerGroupSettingName(), string.Empty) == string.Empty)
        {
            Debug.Log(" + + + No spinner data from server");
            return false;
        }
        if (HintometerController.UserHasFilledHintometer != 1)
        {
            Debug.Log(" + + + User has not filled hintometer yet");
            return false;
        }
        if (DailySpinnerWasIntroduced != 1)
        {
            Debug.Log(" + + + DailySpinner has not been introduced yet");
            return false;
        }
        return true;
    }
}
