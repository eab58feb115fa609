/*
 * Drives the running game through scripted commands (Program.Run followed by Player.Advance) and
 * checks alerts, toasts, the settings view, local notification scheduling, cross-promotion and
 * stats by finding scene objects and reading their texts. Effects on the device, such as opened
 * URLs, mails and scheduled notifications, are seen only through log lines starting with
 * "[device]", which the constructor gathers into this instance's list. Tests vary the served
 * client properties through StartWith text replacements. They vary saved state through PlayerPrefs
 * and files in the test's data folder before a start or restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Alerts and toasts, the settings view, local notifications, cross-promotion and stats, through the real scene.</summary>
public class AlertsSettingsTests : GameTest
{
    /// <summary>
    /// Device log lines seen by this instance. The log callback runs on any thread, so lines are
    /// added under a lock on this list.
    /// </summary>
    private readonly List<string> device = new List<string>();
    private static int Hints => UserProperties.Instance.playerProgress.hints;
    private static LocalNotificationController Notifications => MasterCommanderBase.Instance.LocalNotificationController;

    public AlertsSettingsTests()
    {
        // Only lines with the "[device]" prefix are kept. Every assertion on URLs, mails and
        // notifications reads them from this list.
        Application.logMessageReceivedThreaded += (line, stack, type) => { if (line.StartsWith("[device]")) lock (device) device.Add(line); };
    }

    /// <summary>
    /// Runs one command, then advances the player by wait seconds (1 by default), so animations and
    /// delayed callbacks have run before the next assertion.
    /// </summary>
    private static void Do(string line, float wait = 1f)
    {
        Program.Run(line);
        Player.Advance(wait);
    }

    /// <summary>
    /// A level whose second constructor argument is the given pack; the rate-us checks vary only
    /// that value.
    /// </summary>
    private static Level Pack(int pack) => new Level(0, pack, 0, false);

    /// <summary>
    /// GameObject.Find returns only active objects, so a hidden alert also counts as not shown.
    /// </summary>
    private static bool Shown(string name) => GameObject.Find(name) != null;

    /// <summary>The text of NAME, or of the object CHILD under PARENT for "PARENT/CHILD".</summary>
    private static string Text(string name)
    {
        // For "Rate Us Alert(Clone)/Body", parts[0] picks the object and parts.Last() the child's
        // name. Without a slash both are the same name, so the object's own Text matches. First
        // throws when no active Text has that name.
        string[] parts = name.Split('/');
        return Program.Find(parts[0]).GetComponentsInChildren<Text>().First(t => t.name == parts.Last()).text;
    }

    /// <summary>
    /// Strips the 25-character prefix "[device] notification at " from each scheduled-notification
    /// line. What remains is "yyyy-MM-dd HH:mm: text", which the tests match against.
    /// </summary>
    private List<string> Scheduled() => device.Where(l => l.StartsWith("[device] notification at")).Select(l => l.Substring(25)).ToList();

    /// <summary>
    /// The campaign dates as they appear in the served properties, counted in days from today:
    /// started 3 days ago, ending 27 days from now. StartWith looks for this exact text.
    /// </summary>
    private const string CampaignNow = "\"Start\": \"{{date:-3}}\", \"End\": \"{{date:+27}}\", \"ManualStart\": false, \"CountdownStart\": \"{{date:-10}}\"";
    /// <summary>
    /// Replacement that moves the campaign 20 to 50 days ahead, so no campaign runs and the plain
    /// notification sequence is scheduled instead.
    /// </summary>
    private const string CampaignLater = "\"Start\": \"{{date:20}}\", \"End\": \"{{date:50}}\", \"ManualStart\": false, \"CountdownStart\": \"{{date:10}}\"";

    [Fact]
    public void RateUsFromSettingsSendsAGoodRatingToTheStoreAndBackClosesIt()
    {
        StartGame();
        Do("tap \"Menu Settings Button\"");
        Do("tap \"Rate App Button\"");
        Assert.Equal("ENJOYING THE GAME? TAP A STAR TO RATE IT.", Text("Rate Us Alert(Clone)/Body"));
        // Back dismisses the rate alert without rating. The second round below reopens it from
        // settings.
        Do("back");
        Assert.False(Shown("Rate Us Alert(Clone)"));

        Do("tap \"Menu Settings Button\"");
        Do("tap \"Rate App Button\"");
        // Five stars turns the first button into the review button. Tapping it closes the alert
        // and opens the store page built from the bundle identifier.
        Do("tap \"Star 5\"");
        Assert.Equal("WRITE A REVIEW", Text("Button 1/Label"));
        Do("tap \"Button 1\"");
        Assert.False(Shown("Rate Us Alert(Clone)"));
        Assert.Contains("[device] open URL market://details?id=" + Application.bundleIdentifier, device);
        // 99 is well above the 2 at which IsTimeToShow already refuses, as the test below shows.
        Assert.Equal(99, PlayerPrefs.GetInt("RatePopupShown", 0));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ALowRatingAsksForFeedbackInsteadOfTheStore()
    {
        StartGame();
        // Opened directly rather than through settings. The advance lets the alert appear before
        // its stars are tapped.
        Singleton<Notifier>.Instance.ShowRateUsAlert(null, 0f);
        Player.Advance(1f);
        Do("tap \"Star 2\"");
        // With two stars the first button keeps the alert open and switches its body to the
        // feedback text. The next tap closes it, and no market URL is opened.
        Do("tap \"Button 1\"");
        Assert.Equal("TELL US HOW WE CAN MAKE THE GAME BETTER.", Text("Rate Us Alert(Clone)/Body"));
        Assert.True(Shown("Feedback"));
        Do("tap \"Button 1\"");
        Assert.False(Shown("Rate Us Alert(Clone)"));
        Assert.DoesNotContain(device, l => l.Contains("market://"));
    }

    [Fact]
    public void RateUsAfterALevelNeedsAPackPastTheMinimumFewShowsAndDaysBetween()
    {
        StartGame();
        // Trace: a null level may show; pack 7 may not, pack 8 may. After one show dated today's
        // day of year it is refused, after one show 7 days ago allowed again, and two shows refuse
        // it whatever the day.
        Assert.True(RateUsController.IsTimeToShow(null));
        Assert.False(RateUsController.IsTimeToShow(Pack(7)));
        Assert.True(RateUsController.IsTimeToShow(Pack(8)));
        PlayerPrefs.SetInt("RatePopupShown", 1);
        PlayerPrefs.SetInt("rateUsPopupShowedDayOfYear", DateTime.Now.DayOfYear);
        Assert.False(RateUsController.IsTimeToShow(Pack(8)));
        PlayerPrefs.SetInt("rateUsPopupShowedDayOfYear", DateTime.Now.AddDays(-7).DayOfYear);
        Assert.True(RateUsController.IsTimeToShow(Pack(8)));
        PlayerPrefs.SetInt("RatePopupShown", 2);
        Assert.False(RateUsController.IsTimeToShow(Pack(8)));
    }

    [Fact]
    public void AnOldInstallIsWelcomedOnceWithTheRebrandAlertAndTwoHints()
    {
        Directory.CreateDirectory(DataPath);
        // A saved-prefs file with an older installationVersion, written before the first start,
        // makes this install count as an old one.
        File.WriteAllText(Path.Combine(DataPath, "playerprefs.json"), "{ \"installationVersion\": \"1.5.2\" }");
        StartGame();
        Assert.Equal("We have a new look! Here are 2 free hints to celebrate.", Text("Rebrand Alert(Clone)/Body"));
        // 1.5 seconds lets the toast appear. The hint count is checked only after a further 3
        // seconds.
        Do("tap \"Confirm Button\"", 1.5f);
        Assert.Equal("You got 2 hints!", Text("Toast(Clone)/Message"));
        Player.Advance(3f);
        Assert.Equal(GameServer.StartHints + 2, Hints);
        // After a restart on the same data the alert stays away, so the welcome is remembered
        // across runs.
        RestartGame();
        Assert.False(Shown("Rebrand Alert(Clone)"));
    }

    [Fact]
    public void AStartOnTheHintNotificationsDayAfterTheLastPlayGivesAHintThatIsClaimedNotDismissed()
    {
        StartGame();
        // Pausing records today as the last play, so the restart right after gives no hint.
        Player.Pause(true);
        RestartGame();
        Assert.False(Shown("Message Alert(Clone)"));

        // The last play date is stored as DateTime.ToBinary text. Two days back makes the next
        // start a hint day.
        PlayerPrefs.SetString("lastPlayedDate", DateTime.Now.AddDays(-2).ToBinary().ToString());
        RestartGame();
        Assert.Equal("HERE IS A FREE HINT FOR YOU.", Text("Message Alert(Clone)/Body"));
        // Back does not dismiss the hint alert; only Confirm closes it, and it grants the hint.
        Do("back");
        Assert.True(Shown("Message Alert(Clone)"));
        Do("tap \"Confirm Button\"", 2f);
        Assert.False(Shown("Message Alert(Clone)"));
        Assert.Equal(GameServer.StartHints + 1, Hints);
    }

    [Fact]
    public void TheOptInAfterACampaignLevelTurnsNotificationsBackOn()
    {
        StartGame();
        Do("tap \"Menu Settings Button\"");
        // Notifications are turned off first, so the opt-in has something to turn back on.
        Do("tap \"Notifications Toggle\"");
        Assert.False(Notifications.HasEnabledNotifications);
        Do("back");
        Do("call Notifier Notifier.AskToEnablePushAfterPlayedCampaignLevel");
        Assert.Equal("LATER", Text("Cancel Button/Label"));
        Do("tap \"Confirm Button\"");
        Assert.True(Notifications.HasEnabledNotifications);
        // Once notifications are on, the same call shows no alert.
        Do("call Notifier Notifier.AskToEnablePushAfterPlayedCampaignLevel");
        Assert.False(Shown("Message Alert(Clone)"));
    }

    [Theory]
    [InlineData("2.0.1", true)]
    [InlineData("10.0", true)]
    [InlineData("2.0.0", false)]
    public void AMinimalVersionAboveTheAppsForcesAnUpgradeThatBackCannotClose(string minimal, bool forced)
    {
        // The app's version is 2.0.0 (the support mail shows it). 2.0.1 and 10.0 force the upgrade
        // while an equal 2.0.0 does not. "10.0" sorts below "2.0.0" as text, so the versions are
        // compared by number.
        StartWith("\"MinimalVersion\": \"1.0\"", "\"MinimalVersion\": \"" + minimal + "\"");
        Assert.Equal(forced, Shown("Force Upgrade Alert(Clone)"));
        if (!forced) return;
        Do("back");
        Assert.True(Shown("Force Upgrade Alert(Clone)"));
        Do("tap \"Confirm Button\"");
        Assert.Contains("[device] open URL market://details?id=" + Application.bundleIdentifier, device);
    }

    [Fact]
    public void SettingsTurnSoundAndNotificationsOffAndMailSupport()
    {
        StartGame();
        Do("tap \"Menu Settings Button\"");
        Do("tap \"Sound Toggle\"");
        Do("tap \"Notifications Toggle\"");
        Assert.Equal(0f, AudioListener.volume);
        Assert.False(Notifications.HasEnabledNotifications);
        Do("tap \"Contact Support Button\"");
        // Single requires exactly one mail line in the log.
        string mail = device.Single(l => l.StartsWith("[device] mail to support@"));
        Assert.Contains("UserId: " + UserMethods.Player.userId, mail);
        Assert.Contains("Version: 2.0.0", mail);

        // The restart checks that the sound and notification choices persist rather than only
        // changing the running game.
        RestartGame();
        Do("tap \"Menu Settings Button\"");
        Assert.Equal("Off", Text("Sound Toggle/Off"));
        Assert.False(Program.Find("Notifications Toggle").GetComponent<Toggle>().isOn);
        Assert.Equal(0f, AudioListener.volume);
    }

    [Fact]
    public void QuitSchedulesTheServersSequenceAtItsDaysAndHours()
    {
        // Moving the campaign later lets the plain sequence run. Quitting schedules it into the
        // device log.
        StartWith(CampaignNow, CampaignLater);
        Program.Run("quit");
        string Day(int days, string time) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd") + " " + time + ": ";
        List<string> scheduled = Scheduled();
        Assert.Equal(4, scheduled.Count);
        // Trace: four notifications, at 19:30 on days 1, 2 and 3 after today, then at 12:00 on day
        // 7.
        Assert.StartsWith(Day(1, "19:30") + "New puzzles are waiting", scheduled[0]);
        Assert.Equal(Day(2, "19:30") + "A gift for you / Open the game to collect your free hint.", scheduled[1]);
        // The spin reminder is a plain one until the daily spinner has been introduced.
        Assert.StartsWith(Day(3, "19:30") + "Keep your brain in shape", scheduled[2]);
        Assert.StartsWith(Day(7, "12:00"), scheduled[3]);
    }

    [Fact]
    public void TheSpinReminderNeedsTheSpinnerIntroducedAndNotificationsOffScheduleNothing()
    {
        StartWith(CampaignNow, CampaignLater);
        RewardsManager.DailySpinnerWasIntroduced = 1;
        // A pause schedules the same sequence as quitting. With the spinner introduced, the third
        // entry becomes the spin reminder.
        Player.Pause(true);
        Assert.StartsWith(DateTime.Today.AddDays(3).ToString("yyyy-MM-dd") + " 19:30: Your daily spin is ready", Scheduled()[2]);
        // Clearing the log first means only lines from the second pause are counted.
        device.Clear();
        Notifications.DisableNotifications();
        Player.Pause(true);
        Assert.Empty(Scheduled());
    }

    [Fact]
    public void CampaignDaysTakeTheSequencesPlaceWhileACampaignRuns()
    {
        // Without a replacement the campaign is running: started 3 days ago, today is day index 3,
        // so tomorrow is index 4, shown as "Day 5/31".
        StartGame();
        Program.Run("quit");
        List<string> scheduled = Scheduled();
        Assert.Equal(DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") + " 09:00: CHRISTMAS CHALLENGE / Day 5/31: a new puzzle is waiting for you!", scheduled[0]);
        Assert.DoesNotContain(scheduled, l => l.Contains("A gift for you"));
        // The collect reminders follow the campaign's last day (today + 27).
        Assert.StartsWith(DateTime.Today.AddDays(28).ToString("yyyy-MM-dd") + " 09:00: CHRISTMAS CHALLENGE / Your ornaments", scheduled.First(l => l.Contains("ornaments are waiting")));
    }

    [Fact]
    public void TheSisterGameButtonIsOnTheMainMenuWhenTheMoreGamesButtonIsOff()
    {
        // The first start on the changed properties still lacks the button. It only appears after
        // a restart on the same data, so the served value takes effect on a later start.
        StartWith("\"MoreGamesEnabled\": true", "\"MoreGamesEnabled\": false");
        Assert.False(Shown("Sister Game Button"));
        RestartGame();
        Assert.True(Shown("Sister Game Button"));
        Assert.False(Shown("More Games Button"));
    }

    [Fact]
    public void CrossPromoButtonAndMoreGamesOpenTheGamesStorePages()
    {
        // FromChapter 0 makes the promotion available to a new player, and game 7 heads the
        // priority list.
        StartWith("\"FromChapter\": 3, \"GameIDPriority\": [ 7,", "\"FromChapter\": 0, \"GameIDPriority\": [ 7,");
        RestartGame();
        CrossPromoItem first = CrossPromoManager.Instance.GetItems().Single(i => (int)i.GetGameIdentifier() == 7);
        CrossPromoItem second = CrossPromoManager.Instance.GetItems().Single(i => (int)i.GetGameIdentifier() == 10);
        Assert.Equal(first.GetTitle(), Text("Cross Promo Button/Label"));
        Do("tap \"Cross Promo Button\"");
        // After game 7 is tapped, the button moves on to game 10, so a tapped game is skipped.
        Assert.Contains("[device] open URL " + first.GetDownloadLink(), device);
        Assert.Equal(second.GetTitle(), Text("Cross Promo Button/Label"));

        device.Clear();
        Do("tap \"More Games Button\"");
        // The More Games list opens the same store link as the promotion for game 7.
        Do("tap \"Word Game Button\"");
        Assert.Equal("[device] open URL " + first.GetDownloadLink(), device.Last());
        Assert.Empty(Errors);
    }

    [Theory]
    [InlineData("[ 99, 7, 10 ]", 0, false, 10)]
    [InlineData("[ 99, 7, 10 ]", 0, true, 0)]
    [InlineData("[ 7, 10 ]", 1, false, 0)]
    public void CrossPromoPicksTheFirstUntappedKnownGameFromTheChapterOnForNonPayers(string priority, int fromChapter, bool payer, int shown)
    {
        // Trace: with [99, 7, 10] from chapter 0, unknown game 99 is skipped and game 7 is marked
        // opened, so game 10 shows. For a payer nothing shows. With [7, 10] from chapter 1, a new
        // player has not reached that chapter, so the button is hidden.
        StartWith("\"FromChapter\": 3, \"GameIDPriority\": [ 7, 10, 17, 1, 30, 8, 13 ]", "\"FromChapter\": " + fromChapter + ", \"GameIDPriority\": " + priority);
        // This pref marks game 7 as already opened, the same state the tap in the previous test
        // leaves.
        PlayerPrefs.SetInt("x_promo_game_opened7", 1);
        WB2IAPManager.IsPayer = payer;
        RestartGame();
        Assert.Equal(shown != 0, Shown("Cross Promo Button"));
        if (shown != 0) Assert.Equal(CrossPromoManager.Instance.GetItems().Single(i => (int)i.GetGameIdentifier() == shown).GetTitle(), Text("Cross Promo Button/Label"));
    }

    [Fact]
    public void StatsShowBrainSizeProgressAndTheRank()
    {
        StartGame();
        Do("tap \"Play Button\"");
        Do("tap \"Pack Cell(Clone)#1\"");
        Do("tap LevelCell0", 2f);
        // Solving the first level gives a brain size other than 0. Three backs then lead to the
        // stats on the menu.
        Do("swipe tile:0,1 tile:1,1 tile:0,0 tile:1,0", 4f);
        ProgressManager progress = MasterCommanderBase.Instance.ProgressManagerMain;
        string brain = progress.GetCurrentBrainSize().ToString();
        Assert.NotEqual("0", brain);
        for (int i = 0; i < 3; i++) Do("back");
        Assert.Equal(brain, Text("Player Stats/Brain"));
        // The pie rounds with {0:0} while the other panel uses Ceil. For 12.3, the pie shows "12%"
        // and the panel "13%".
        Assert.Equal(string.Format("{0:0}%", progress.TotalProgress), Text("Progress Pie/infoText"));
        // Setting rank 1 before the last back makes the rank label read NOVICE.
        progress.CurrentRank = 1;
        Do("back");
        Assert.Equal(brain, Text("Brain Size/brainSizeText"));
        Assert.Equal(Mathf.Ceil(progress.TotalProgress) + "%", Text("Progress/percentText"));
        Assert.Equal("NOVICE", Text("Rank/rankText"));
    }
}
