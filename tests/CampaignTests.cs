/*
 * Plays the christmas seasonal campaign through the real scene: the main menu's campaign button,
 * the campaign view, today's level and the end reward. It also checks the campaign state directly.
 * SetDates replaces the campaign's config with dates counted from today, so one test can walk
 * through countdown, active, last-day, collection and disabled states. Collect rewrites the
 * per-day PlayerPrefs keys under the current year's key to set how many ornaments are held.
 */
using System;
using System.Linq;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using CampaignState = DataContainer.State;

/// <summary>The seasonal campaign through the real scene: main menu block, campaign view, daily level, reward.</summary>
public class CampaignTests : GameTest
{
    private static DataContainer Christmas => DataHolder.Instance.GetCampaignWithKey("christmas");
    private static int Hints => UserProperties.Instance.playerProgress.hints;

    private static void Do(string line, float wait = 1f)
    {
        Program.Run(line);
        Player.Advance(wait);
    }

    /// <summary>
    /// True only when the view's controller is the navigation manager's active view, not merely
    /// when the view is active in the hierarchy.
    /// </summary>
    private static bool Showing(Component view) => Singleton<NavigationManager>.Instance.IsActiveView(view.GetComponent<ViewController>());

    private static string Text(string name) => Program.Find(name).GetComponent<Text>().text;

    private static string Text(string parent, string name) => Program.Find(parent).GetComponentsInChildren<Text>().First(t => t.name == name).text;

    /// <summary>
    /// Cell names count from 1 and days from 0, so day 3 is "Campaign Day(Clone)#4".
    /// </summary>
    private static CampaignLevelCell Cell(int day) => Program.Find("Campaign Day(Clone)#" + (day + 1)).GetComponent<CampaignLevelCell>();

    /// <summary>A config of the christmas campaign with dates in days from today, as the server sends them.</summary>
    private static void SetDates(int start, int countdown)
    {
        // Invariant culture keeps the "/" separators whatever the machine's culture. End is start
        // + 30, giving days 0 to 30, the 31 ornaments.
        string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
        Christmas.SetConfig(new SeasonalCampaignConfig { CampaignKey = "christmas", IsEnabled = true, Start = Day(start), End = Day(start + 30), CountdownStart = Day(countdown) });
    }

    /// <summary>Plays the main game's first level, then goes back to the main menu.</summary>
    private static void SolveTheFirstLevelAndGoBackToTheMenu()
    {
        Do("tap \"Play Button\"");
        Do("tap \"Pack Cell(Clone)#1\"");
        Do("tap LevelCell0", 2f);
        Do("swipe tile:0,1 tile:1,1 tile:0,0 tile:1,0", 4f);
        // Stops as soon as the menu is active, so it never backs out of the menu itself; it tries
        // at most five times.
        for (int i = 0; i < 5 && !Showing(MainScene.MainMenu); i++) Do("back");
    }

    /// <summary>Marks the first days of the campaign played and the others not.</summary>
    private static void Collect(int days)
    {
        // Clears all 31 day keys first, so days marked by an earlier call do not remain; keys are
        // GetKeyForYear() + ":" + day.
        for (int day = 0; day < 31; day++) PlayerPrefs.DeleteKey(Christmas.GetKeyForYear() + ":" + day);
        for (int day = 0; day < days; day++) Christmas.GetProgressManager().DidCompleteCampaignLevel(Christmas.GetKeyForYear(), day);
    }

    [Fact]
    public void PlayerOpensTheCampaignFromTheMainMenuAndSolvesTodaysLevel()
    {
        StartGame();
        SolveTheFirstLevelAndGoBackToTheMenu();
        Assert.True(Showing(MainScene.MainMenu));
        Assert.Equal("PLAY TODAY'S PUZZLE", Text("Subtitle"));
        Assert.Equal(new Color(0.08f, 0.35f, 0.22f, 1f), Program.Find("Campaign Play Button").GetComponent<Image>().color);

        Do("tap \"Campaign Play Button\"", 2f);
        Assert.True(Showing(MainScene.Campaign));
        // Whole hours left until midnight, truncated by the int cast: at 14:20 this is 9.67 hours,
        // shown as "9 HOURS LEFT".
        Assert.Equal("TODAY'S PUZZLE: " + (int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalHours + " HOURS LEFT", Text("Time Left"));
        Do("tap \"Confirm Button\"");
        int today = Christmas.LevelToday();
        // The served campaign started three days ago, so today's level index is 3.
        Assert.Equal(3, today);
        Assert.Equal(new Color(0.98f, 0.76f, 0.25f, 1f), Cell(today).bgImage.color);
        Assert.False(Cell(today).completedBG.enabled);
        Assert.Equal("0/31 ORNAMENTS COLLECTED", Text("Collectable Count"));

        Do("tap \"Play Button\"", 2f);
        Assert.True(Showing(MainScene.Game));
        Assert.Equal(new[] { "frost", "sled" }, MainScene.Game.GetCurrentLevel().words);
        Do("swipe tile:2,0 tile:2,1 tile:2,2 tile:1,2 tile:0,1", 2f);
        // The second swipe completes the level. Twelve seconds lets the completion flow return to
        // the campaign view.
        Do("swipe tile:1,1 tile:1,0 tile:0,0 tile:0,1", 12f);

        Assert.True(Showing(MainScene.Campaign));
        Assert.True(Cell(today).completedBG.enabled);
        Assert.Equal("1/31 ORNAMENTS COLLECTED", Text("Collectable Count"));
        Assert.Equal(1f, Program.Find("Collectable Icon").GetComponent<Image>().color.a);
        Assert.Equal(Vector3.one, Program.Find("Level Grid").transform.localScale);
        Assert.Equal(CampaignState.ActiveComplete, Christmas.CampaignState());
        Assert.Equal("Come back tomorrow", Text("Play Button", "Label"));
        Do("tap \"Back Button\"");
        Assert.Equal("NEXT PUZZLE TOMORROW", Text("Subtitle"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void DatesGiveTheStateTodaysLevelAndTheDaysLeftBeforeTheStart()
    {
        StartGame();
        CampaignPlayButton button = MainScene.MainMenu.GetComponentInChildren<CampaignPlayButton>(true);
        string Subtitle() => button.GetComponentsInChildren<WBText>(true).Single(t => t.name == "Subtitle").text;

        // Starting in 3 days with the countdown begun 2 days ago gives the Countdown state.
        // Tapping the button then shows the countdown alert.
        SetDates(3, -2);
        Assert.Equal(CampaignState.Countdown, Christmas.CampaignState());
        Assert.Same(Christmas, DataHolder.Instance.GetActiveorNextSeasonalCampaign());
        button.SetCampaign(Christmas);
        Assert.Equal("STARTS IN 3 DAYS", Subtitle());
        button.OnTap();
        Player.Advance(1f);
        Assert.Equal("The Christmas challenge starts soon! Solve a puzzle each day, collect ornaments and win free hints.", Text("Campaign Countdown Alert(Clone)", "Body"));
        Do("tap \"Confirm Button\"");

        SetDates(1, -2);
        button.SetCampaign(Christmas);
        Assert.Equal("STARTS TOMORROW", Subtitle());

        // Before its countdown window the campaign is not offered.
        SetDates(3, 1);
        Assert.Null(DataHolder.Instance.GetActiveorNextSeasonalCampaign());

        // Starting today makes level 0 playable.
        SetDates(0, -7);
        Assert.Equal(CampaignState.ActivePlayable, Christmas.CampaignState());
        Assert.Equal(0, Christmas.LevelToday());
        button.SetCampaign(Christmas);
        Assert.Equal("PLAY TODAY'S PUZZLE", Subtitle());

        // The last of the 31 days stays playable until its level is played, then closes.
        SetDates(-30, -37);
        Assert.Equal(30, Christmas.LevelToday());
        Assert.Equal(CampaignState.ActivePlayable, Christmas.CampaignState());
        Christmas.GetProgressManager().DidCompleteCampaignLevel(Christmas.GetKeyForYear(), 30);
        Assert.Equal(CampaignState.Disabled, Christmas.CampaignState());

        // One day later the campaign is over. A disabled config is off even inside its countdown
        // window.
        SetDates(-31, -38);
        Assert.Equal(CampaignState.Disabled, Christmas.CampaignState());
        SetDates(3, -2);
        Christmas.Config.IsEnabled = false;
        Assert.Equal(CampaignState.Disabled, Christmas.CampaignState());
        Assert.Empty(Errors);
    }

    [Fact]
    public void ARunInALaterYearStartsWithoutTheOrnamentsOfAnEarlierRun()
    {
        StartGame();
        // A run 400 days ago gets 7 ornaments under that year's key. The current run reads its own
        // year's key, so it counts 0.
        SetDates(-400, -407);
        Collect(7);
        SetDates(-3, -10);
        Assert.Equal(CampaignState.ActivePlayable, Christmas.CampaignState());
        Assert.Equal(0, CampaignCollectableHelper.GetCollectableAmount("christmas"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void SettingsArrivingBehindThePackListLeaveTheMainMenuBackgroundHidden()
    {
        StartGame();
        Do("tap \"Play Button\"");
        Assert.Null(GameObject.Find("Main Menu Background"));
        // Client settings are re-read while the pack list shows; the menu background must not come
        // back with them.
        Do("call Common.ReadClientSettings", 2f);
        Assert.True(Showing(MainScene.PackList));
        Assert.Null(GameObject.Find("Main Menu Background"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void BackToTheMenuDuringItsSlideOutKeepsTheMenuAndTheCampaignBackgrounds()
    {
        StartGame();
        SolveTheFirstLevelAndGoBackToTheMenu();
        Assert.NotNull(GameObject.Find("Campaign Background"));
        // 0.1 seconds means the back arrives while the menu is still sliding out.
        Do("tap \"Play Button\"", 0.1f);
        Do("back");
        Assert.True(Showing(MainScene.MainMenu));
        Assert.True(MainScene.MainMenu.gameObject.activeInHierarchy);
        Assert.NotNull(GameObject.Find("Campaign Background"));
        Assert.NotNull(GameObject.Find("Campaign Gradient"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void CollectablesReachRewardTiersAndTheEndRewardGivesItsHintsOnce()
    {
        StartGame();
        // Ended 10 days ago (end = start + 30 = -10), with 7 ornaments held, the campaign is in
        // Collection. Here 7 ornaments earn the 5-hint tier.
        SetDates(-40, -47);
        Collect(7);
        Assert.Equal(CampaignState.Collection, Christmas.CampaignState());
        int hints = Hints;
        DataHolder.Instance.RewardUser();
        Player.Advance(1f);
        Assert.Equal("CLAIM 5 HINTS", Text("Campaign Reward Alert(Clone)", "Label"));
        Assert.Equal("YOU COLLECTED 7 ORNAMENTS!", Text("Campaign Reward Alert(Clone)", "Body"));
        // Claiming adds the hints, reports a deposit to the server, and is followed by the
        // follow-us alert.
        Do("tap \"Confirm Button\"", 3f);
        Assert.Equal(hints + 5, Hints);
        Assert.Contains("game/genius/hintsDeposit", Server.Received);
        Assert.Equal("Follow us", Text("Campaign Follow Us Alert(Clone)", "Title"));
        Do("tap \"Cancel Button\"");

        Assert.Equal(CampaignState.Disabled, Christmas.CampaignState());
        // After the reward the state is Disabled, so a second RewardUser shows no alert and adds
        // no hints.
        DataHolder.Instance.RewardUser();
        Player.Advance(1f);
        Assert.False(Singleton<AlertViewManagerNew>.Instance.IsShowingAlert);
        Assert.Equal(hints + 5, Hints);
        Assert.Empty(Errors);
    }
}
