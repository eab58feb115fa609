/*
 * Plays the real scene through Program.Run commands and Player.Advance time steps, and checks
 * hidden rewards, the hint meter, the daily and ad spinner, and interstitials. State is read back
 * from PlayerPrefs keys, UserProperties and scene controllers. Setup writes the same statics and
 * prefs directly, and SpinnerIntroduced is called before StartGame in every test that uses it.
 * CompletePacks marks levels done without playing them, so later packs and ad rules unlock.
 * PlayLevel plays one level for real from its stored swipes. Each test ends by asserting that
 * Errors is empty.
 */
using System;
using System.Linq;
using System.Reflection;
using Fenlera;
using UnityEngine;
using Xunit;

/// <summary>Hidden rewards and the hint meter, the daily spinner, the ad spin and interstitials, through the real scene.</summary>
public class RewardsTests : GameTest
{
    private static ProgressManager Progress => DataHolder.Instance.GetMainData().GetProgressManager();
    private static int Hints => UserProperties.Instance.playerProgress.hints;
    /// <summary>
    /// Energy still missing before the meter pays out: 10 on an empty meter and 9 after one
    /// lightning.
    /// </summary>
    private static int MeterLeft => MainScene.Hintometer.AmountLeftToReward();
    private static int Watched => PlayerPrefs.GetInt("interstital_watched_count", 0);
    private static int FreeSpins => PlayerPrefs.GetInt(SpinnerButtonController.freeSpinAmountKey, 0);
    /// <summary>
    /// Unity adds "(Clone)" to the names of instantiated prefabs, so this finds a spawned alert by
    /// its prefab name.
    /// </summary>
    private static bool Alert(string name) => GameObject.Find(name + "(Clone)") != null;
    private static bool Showing(Component view) => Singleton<NavigationManager>.Instance.IsActiveView(view.GetComponent<ViewController>());
    private static Transform Wheel => MainScene.SpinnerView.GetComponentInChildren<Spinner>(true).transform;
    /// <summary>
    /// Only tiles placed on the board count. FindObjectsOfType returns active objects of the type
    /// from anywhere in the scene.
    /// </summary>
    private static WB2TileController[] Tiles => UnityEngine.Object.FindObjectsOfType(typeof(WB2TileController)).Cast<WB2TileController>().Where(t => t.onBoard).ToArray();

    private static void Do(string line, float wait = 1f)
    {
        Program.Run(line);
        // Each command is followed by simulated time, one second by default, so animations and
        // requests settle before the next step.
        Player.Advance(wait);
    }

    private static void CompletePacks(int packs)
    {
        // Levels are indexed three per pack through i / 3 and i % 3. For packs = 2, i runs 0 to 5,
        // which completes levels 0, 1, 2 of pack 0 and then of pack 1.
        for (int i = 0; i < packs * 3; i++) Progress.DidCompleteLevel(DataHolder.Instance.GetMainData().GetLevelManager().GetLevelInPack(i / 3, i % 3), 0, 1);
    }

    /// <summary>Opens a level from the main menu and swipes its words, the last swipe first.</summary>
    private static void PlayLevel(int packCell, int level, bool fromMenu = true)
    {
        // With fromMenu false, the level must already be open, for example right after the
        // previous one or after a restart.
        if (fromMenu) { Do("tap \"Play Button\""); Do("tap \"Pack Cell(Clone)#" + packCell + "\""); Do("tap LevelCell" + level, 2f); }
        string[] swipes = MainScene.Game.GetCurrentLevel().swipes;
        // Each stored swipe is a dash-separated list of tile names. For example "a-b-c" becomes
        // "swipe tile:a tile:b tile:c". Swipes are played from last to first.
        for (int i = swipes.Length - 1; i >= 0; i--) Do("swipe " + string.Join(" ", swipes[i].Split('-').Select(p => "tile:" + p)), 2f);
    }

    private static void SpinnerIntroduced(bool adInfoSeen = false)
    {
        // These statics mark the meter as filled once and the spinner as already introduced, so
        // the start shows no introduction alert.
        HintometerController.UserHasFilledHintometer = 1;
        RewardsManager.DailySpinnerWasIntroduced = 1;
        PlayerPrefs.SetInt(StoreIntroManager.spinnerInfoPref, adInfoSeen ? 1 : 0);
        // The ad spin shows once today's free spin is given.
        if (adInfoSeen) PlayerPrefs.SetInt("SpinnerRewardedToday_" + DateTime.Now.Year + "_" + DateTime.Now.DayOfYear, 1);
    }

    /// <summary>Stops the wheel with a tap and checks it rests on the slice of the prize it gives.</summary>
    private static void StopWheelOn(int slice, int slices)
    {
        Do("tap Wheel", 6f);
        // Distance from the wheel's angle to the target slice, folded into 0 to 180. The +540
        // keeps C#'s negative remainders positive. With 8 slices and slice 7 the target is 315°. A
        // wheel at 320° gives 5 % 360 = 5, then (5 + 540) % 360 = 185, then 185 - 180 = 5 degrees.
        // A wheel at 10° gives -305, then 235, then 55 degrees.
        float off = Mathf.Abs(((Wheel.eulerAngles.z - slice * 360f / slices) % 360f + 540f) % 360f - 180f);
        // The allowed error is a quarter slice plus one degree: 360 / 8 / 4 + 1 = 12.25 degrees
        // for 8 slices.
        Assert.True(off <= 360f / slices / 4f + 1f, "wheel rests " + off + " degrees off its prize");
    }

    [Fact]
    public void FindingAWordOverALightningRaisesTheMeterByOne()
    {
        StartGame();
        CompletePacks(1);
        // After one completed pack, the first level of pack cell 2 must carry exactly one
        // lightning.
        Do("tap \"Play Button\""); Do("tap \"Pack Cell(Clone)#2\""); Do("tap LevelCell0", 2f);
        Assert.Single(Tiles, t => t.HasHiddenReward() && t.GetHiddenReward() is LightningController);
        Assert.Equal(10, MeterLeft);
        // fromMenu is false because the level is already open.
        PlayLevel(2, 0, false);
        Player.Advance(3f);
        Assert.Equal(9, MeterLeft);
        // The meter counts energy upward: 1 gathered, 9 left out of 10.
        Assert.Equal(1, UserProperties.Instance.playerProgress.currentHintometerEnergy);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AFullMeterGivesAHintAndIntroducesTheSpinnerOnceWithAFreeSpin()
    {
        StartGame();
        CompletePacks(1);
        // One short of full, so the lightning in this level fills it.
        MainScene.Hintometer.SetEnergy(9);
        PlayLevel(2, 0);
        Player.Advance(8f);
        Assert.Equal(GameServer.StartHints + 1, Hints);
        // The hint from the meter reaches the server as a deposit, not only the local count.
        Assert.Contains("game/genius/hintsDeposit", Server.Received);
        Assert.Equal(10, MeterLeft);
        Assert.True(Alert("Daily Spinner Alert"));
        Do("tap \"Confirm Button\"", 2f);
        // Confirming the introduction hands out one free spin, which shows as "x1".
        Assert.Equal(1, FreeSpins);
        Assert.Equal("x1", Program.Find("Free Spins").GetComponent<UnityEngine.UI.Text>().text);

        MainScene.Hintometer.SetEnergy(9);
        PlayLevel(2, 1, false);
        Player.Advance(8f);
        Assert.Equal(GameServer.StartHints + 2, Hints);
        // A second fill still gives a hint, but no second alert and no extra spin.
        Assert.False(Alert("Daily Spinner Alert"));
        Assert.Equal(1, FreeSpins);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheDailyFreeSpinTurnsTheWheelAndGivesItsPrizeOnceADay()
    {
        SpinnerIntroduced();
        StartGame();
        Assert.Equal(1, FreeSpins);
        // Pressed without a pointer release, so the wheel spins on until the stopping tap.
        Do("call \"Daily Spinner\" SpinnerButtonController.SpinnerButtonPressed", 2f);
        Assert.True(Showing(MainScene.SpinnerView));
        Assert.Equal(8, Wheel.GetComponentsInChildren<SliceController>().Length);
        // The wheel must come to rest on slice 7, and the prize checked below is one hint.
        StopWheelOn(7, 8);
        Player.Advance(3f);
        Assert.False(Showing(MainScene.SpinnerView));
        Assert.Equal(GameServer.StartHints + 1, Hints);
        // The spin uses up the free spin.
        Assert.Equal(0, FreeSpins);

        // A restart on the same day does not bring the spin back. Moving the server clock one day
        // ahead does, so the daily rule follows server time.
        RestartGame();
        Assert.Equal(0, FreeSpins);
        Server.ClockAhead = TimeSpan.FromDays(1);
        RestartGame();
        Assert.Equal(1, FreeSpins);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheAdSpinPlaysThroughTheAdsStandInAndGivesASpin()
    {
        SpinnerIntroduced(true);
        StartGame();
        Player.Advance(4f);
        // With today's free spin recorded as given, the ad icon appears on the spinner button.
        Assert.NotNull(GameObject.Find("Ad Icon"));
        Do("tap \"Spinner Button\"", 0.5f);
        Assert.True(Showing(MainScene.SpinnerView));
        StopWheelOn(7, 8);
        Player.Advance(3f);
        Assert.Equal(GameServer.StartHints + 1, Hints);
        // Ad views are counted per UTC day under "ad_" plus the short date string. The cap tests
        // below write to the same key.
        Assert.Equal(1, PlayerPrefs.GetInt("ad_" + DateTime.UtcNow.ToShortDateString(), 0));
        Assert.Empty(Errors);
    }

    [Fact]
    public void AnInterstitialShowsAfterALevelOnceTheConfigsChapterIsReached()
    {
        StartGame();
        CompletePacks(1);
        PlayLevel(2, 0);
        Player.Advance(6f);
        Assert.Equal(0, Watched);
        // At rank 0 the first level showed no interstitial. Rank 1 reaches the chapter from which
        // the config allows them.
        Progress.CurrentRank = 1;
        PlayLevel(2, 1, false);
        Player.Advance(6f);
        Assert.Equal(1, Watched);
        // A new interstitial is loaded after the one shown.
        Assert.True(IronSource.Agent.isInterstitialReady());
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheRemoveAdsViewShowsAfterTheConfigsNumberOfAdsAndClosesOrOpensTheStore()
    {
        // StartWith swaps each old config text for the new one: no minimum interval between
        // interstitials, and the remove-ads view after 2 ads instead of 5.
        StartWith("\"MinTimeIntervalMinutes\": 4", "\"MinTimeIntervalMinutes\": 0", "\"AdsBetweenRemoveAdsInterstitial\": 5", "\"AdsBetweenRemoveAdsInterstitial\": 2");
        CompletePacks(2);
        for (int i = 0; i < 2; i++) { MainScene.Ads.TryShowInterstitial(); Player.Advance(1f); }
        Assert.Equal(2, Watched);
        Assert.False(Showing(MainScene.RemoveAdsView));
        MainScene.Ads.TryShowInterstitial();
        Player.Advance(1f);
        // The third attempt shows the remove-ads view instead of an ad and resets the watched
        // count to 0.
        Assert.True(Showing(MainScene.RemoveAdsView));
        Assert.Equal(0, Watched);
        Do("tap \"Close Button\"");
        Assert.False(Showing(MainScene.RemoveAdsView));

        // Set back to 2 so the next attempt opens the view again, this time left through its store
        // button.
        PlayerPrefs.SetInt("interstital_watched_count", 2);
        MainScene.Ads.TryShowInterstitial();
        Player.Advance(1f);
        Do("tap \"Canvas/Views/Remove Ads/Store Button\"");
        Assert.True(Showing(MainScene.StoreListView));
        Assert.Empty(Errors);
    }

    [Fact]
    public void RewardsArePlacedAfterTheFirstPackOnDistinctTilesByTheConfigAndAFilledMeterTurnsThreeIntoAFreeSpin()
    {
        // With the reward values changed, each level checked later in pack 3 carries three
        // lightnings, as asserted below.
        StartWith("\"Values\": \"0.85,0.15\"", "\"Values\": \"0,0,1\"");
        PlayLevel(1, 0);
        // A level of the first pack carries no rewards.
        Assert.DoesNotContain(Tiles, t => t.HasHiddenReward());
        CompletePacks(2);
        Progress.CurrentRank = 1;
        // Rank 1 plus a restart, so the placement is worked out when the game loads.
        RestartGame();
        Do("tap \"Play Button\""); Do("tap \"Pack Cell(Clone)#3\""); Do("tap LevelCell0", 2f);
        var rewarded = Tiles.Where(t => t.HasHiddenReward()).ToArray();
        Assert.Equal(3, rewarded.Length);
        Assert.All(rewarded, t => Assert.IsType<LightningController>(t.GetHiddenReward()));
        Level level = MainScene.Game.GetCurrentLevel();
        WB2Board board = MainScene.Game.GetComponentInChildren<WB2BoardController>().GetBoard();
        Point[] coords = MainScene.HiddenRewards.GetRewardingTilesForLevel(level, board);
        // The same tiles on every start of the program, for this board and player.
        Assert.Equal("1,0 0,0 1,2", string.Join(" ", coords.Select(c => c.x + "," + c.y)));
        // A filled meter before the restart makes the level carry a single free-spin reward
        // instead of the three lightnings.
        HintometerController.UserHasFilledHintometer = 1;
        Do("tap \"Restart Button\"", 2f);
        rewarded = Tiles.Where(t => t.HasHiddenReward()).ToArray();
        Assert.IsType<Syreza.FreeSpinReward>(Assert.Single(rewarded).GetHiddenReward());
        PlayLevel(3, 0, false);
        Player.Advance(3f);
        Assert.Equal(1, FreeSpins);
        // Once the free spin is collected, no rewarding tiles are left for this board.
        Assert.Empty(MainScene.HiddenRewards.GetRewardingTilesForLevel(level, board));
        HintometerController.UserHasFilledHintometer = 0;
        // With the flag cleared, marking one lightning as used leaves the other two of the three.
        MainScene.HiddenRewards.SetLightningStatusUsed(level, coords[1]);
        Assert.Equal(2, MainScene.HiddenRewards.GetRewardingTilesForLevel(level, board).Length);
        Assert.Empty(Errors);
    }

    [Fact]
    public void PrizesFollowTheirOddsTheFirstSpinsGiveTheHintAndAWheelOfSixUsesSixSlices()
    {
        // Group 2 gives a six-slice wheel, whose slices all carry "6x" names.
        StartWith("\"HintometerGroupAndroid\": 1", "\"HintometerGroupAndroid\": 2");
        SpinnerController spinner = MainScene.SpinnerView.GetComponent<SpinnerController>();
        spinner.Init();
        Assert.Equal(6, Wheel.GetComponentsInChildren<SliceController>(true).Length);
        Assert.All(Wheel.GetComponentsInChildren<SliceController>(true), s => Assert.StartsWith("Spinner Slice 6x", s.name));
        // GetWinningItem is private, so it is called through reflection, with the bool passed as
        // the daily flag.
        MethodInfo pick = typeof(SpinnerController).GetMethod("GetWinningItem", BindingFlags.NonPublic | BindingFlags.Instance);
        SpinnerItem Pick(bool daily) => (SpinnerItem)pick.Invoke(spinner, new object[] { daily });
        // The first picks of both kinds give item type 1, which the test name calls the hint.
        Assert.Equal(1, Pick(true).type);
        Assert.Equal(1, Pick(false).type);
        int[] won = new int[6];
        // Over 5000 draws, a weight of 17 expects 850 wins and a weight of 15 expects 750, so the
        // ranges 700 to 1000 and 600 to 900 leave room for chance.
        for (int i = 0; i < 5000; i++) won[Pick(true).id]++;
        // Weights 17,17,17,17,17,15 (sum 100).
        for (int i = 0; i < 5; i++) Assert.InRange(won[i], 700, 1000);
        Assert.InRange(won[5], 600, 900);
        Assert.Empty(Errors);
    }

    [Fact]
    public void InterstitialsKeepTheirIntervalSkipPayersAndLoadAgainAfterSettingsAreReread()
    {
        StartGame();
        CompletePacks(2);
        // Settings are reread first, and the interstitial must still load and show afterwards.
        Common.ReadClientSettings();
        Player.Advance(1f);
        MainScene.Ads.TryShowInterstitial();
        Player.Advance(1f);
        Assert.Equal(1, Watched);
        Assert.True(IronSource.Agent.isInterstitialReady());
        // A second attempt right away is held back by the interval, so the count stays 1.
        MainScene.Ads.TryShowInterstitial();
        Player.Advance(1f);
        Assert.Equal(1, Watched);

        // Removing the last-watched time lifts the interval, so only the payer flag blocks this
        // attempt.
        PlayerPrefs.DeleteKey("interstitial_last_watched");
        WB2IAPManager.IsPayer = true;
        MainScene.Ads.TryShowInterstitial();
        Player.Advance(1f);
        Assert.Equal(1, Watched);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheDailyCapStopsAdSpins()
    {
        SpinnerIntroduced(true);
        StartGame();
        Player.Advance(4f);
        Assert.True(MainScene.Ads.CanShowAd());
        // Writing VideoAdCap under today's key makes CanShowAd false, and after the next check the
        // ad icon is gone.
        PlayerPrefs.SetInt("ad_" + DateTime.UtcNow.ToShortDateString(), AdManager.VideoAdCap);
        Player.Advance(4f);
        Assert.False(MainScene.Ads.CanShowAd());
        Assert.Null(GameObject.Find("Ad Icon"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void AnAdSpinPressedWhenNoAdCanBeShownLeavesTheNextAdSpinWorking()
    {
        SpinnerIntroduced(true);
        StartGame();
        Player.Advance(4f);
        string watched = "ad_" + DateTime.UtcNow.ToShortDateString();
        // The cap is reached before the button's next availability check.
        PlayerPrefs.SetInt(watched, AdManager.VideoAdCap);
        // The tap while capped must not open the spinner view.
        Do("tap \"Spinner Button\"", 4f);
        Assert.False(Showing(MainScene.SpinnerView));
        // A new day: the count starts again.
        PlayerPrefs.DeleteKey(watched);
        Player.Advance(4f);
        Do("tap \"Spinner Button\"", 0.5f);
        Assert.True(Showing(MainScene.SpinnerView));
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheFlareStopsTurningOnceTheFreeSpinIsUsed()
    {
        SpinnerIntroduced();
        StartGame();
        // Searched with includeInactive so the flare is found even while hidden.
        Transform flare = MainScene.SpinnerButton.GetComponentsInChildren<Transform>(true).First(t => t.name == "Flare");
        Assert.True(flare.gameObject.activeSelf);
        Do("call \"Daily Spinner\" SpinnerButtonController.SpinnerButtonPressed", 2f);
        Assert.False(flare.gameObject.activeSelf);
        // The rotation taken once the flare is hidden must not change over two more seconds.
        Quaternion hidden = flare.rotation;
        Player.Advance(2f);
        Assert.Equal(hidden, flare.rotation);
        Assert.Empty(Errors);
    }
}
