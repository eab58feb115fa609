/*
 * Plays the main progression through the real scene: pack list, level list, levels, hints and the
 * board's tile rules. It also calls the progress manager directly to set up or check level, pack
 * and chapter states. Tiles and answer tiles are read from scene components. Saved state is
 * checked after a restart or straight from the persisted user properties.
 */
using System.Linq;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = ProgressManager.ProgressState;
using Type = ProgressManager.LevelCompleteType;

/// <summary>The main progression through the real scene: pack list, level list, levels, hints.</summary>
public class ProgressionTests : GameTest
{
    private static ProgressManager Progress => DataHolder.Instance.GetMainData().GetProgressManager();
    private static LevelManager Levels => DataHolder.Instance.GetMainData().GetLevelManager();
    private static int Hints => UserProperties.Instance.playerProgress.hints;

    private static void Do(string line, float wait = 1f)
    {
        Program.Run(line);
        Player.Advance(wait);
    }

    private static bool Showing(Component view) => Singleton<NavigationManager>.Instance.IsActiveView(view.GetComponent<ViewController>());

    /// <summary>
    /// The alpha of a chapter's rank cell: 1 when it is open, less when faded.
    /// </summary>
    private static float Alpha(int chapter) => GameObject.Find("RankCell" + chapter).GetComponent<CanvasGroup>().alpha;

    /// <summary>
    /// Single throws unless the pack cell has exactly one "Solved Icon" image.
    /// </summary>
    private static bool Solved(int packCell) => Program.Find("Pack Cell(Clone)#" + packCell).GetComponentsInChildren<Image>().Single(i => i.name == "Solved Icon").enabled;

    /// <summary>
    /// Removed tiles stay in the scene, so only tiles still on the board are counted.
    /// FindObjectsOfType sees only active objects.
    /// </summary>
    private static WB2TileController[] Tiles => Object.FindObjectsOfType(typeof(WB2TileController)).Cast<WB2TileController>().Where(t => !t.tileData.isRemovedFromBoard).ToArray();

    private static string Swiped => GameObject.Find("Swiped Word").GetComponent<Text>().text;

    /// <summary>From the main menu into the pack list, a pack and one of its levels.</summary>
    private static void OpenLevel(int packCell, int level)
    {
        Do("tap \"Play Button\"");
        Do("tap \"Pack Cell(Clone)#" + packCell + "\"");
        Do("tap LevelCell" + level, 2f);
    }

    /// <summary>Swipes the level's words as its solution does, the last swipe first.</summary>
    private static void Solve(Level level)
    {
        // A swipe is stored as "x,y-x,y-…", and each point becomes "tile:x,y". For example
        // "0,1-1,1" becomes "swipe tile:0,1 tile:1,1". Swipes run from last to first.
        for (int i = level.swipes.Length - 1; i >= 0; i--)
        {
            Do("swipe " + string.Join(" ", level.swipes[i].Split('-').Select(p => "tile:" + p)));
        }
    }

    [Fact]
    public void PlayerFinishesTheFirstPackAndKeepsProgressAndHintsAfterRestart()
    {
        StartGame();
        Do("tap \"Play Button\"");
        Assert.True(Showing(MainScene.PackList));
        Assert.Equal(1f, Alpha(0));
        // Only chapter 0 starts open; later chapters are faded.
        Assert.True(Alpha(1) < 1f && Alpha(2) < 1f);
        Assert.False(Solved(1));

        Do("tap \"Pack Cell(Clone)#1\"");
        Assert.True(Showing(MainScene.LevelList));
        Do("tap LevelCell0", 2f);
        Assert.True(Showing(MainScene.Game));
        Assert.Equal("bear", MainScene.Game.GetCurrentLevel().words[0]);

        // Swiping "bear" shows the level-complete view. Three more seconds lead to level 1.
        Do("swipe tile:0,1 tile:1,1 tile:0,0 tile:1,0", 2.5f);
        Assert.True(Showing(MainScene.LevelComplete));
        Player.Advance(3f);
        Assert.True(Showing(MainScene.Game));
        Assert.Equal(1, MainScene.Game.GetCurrentLevel().levelId);

        Do("tap \"Hint Button\"");
        Assert.Equal(GameServer.StartHints - 1, Hints);
        Solve(MainScene.Game.GetCurrentLevel());
        Player.Advance(6f);
        Assert.Equal(2, MainScene.Game.GetCurrentLevel().levelId);
        Solve(MainScene.Game.GetCurrentLevel());
        Player.Advance(10f);
        Assert.True(Showing(MainScene.PackList));
        Assert.True(Solved(1));
        Assert.False(Solved(2));
        Assert.Empty(Errors);

        // After the restart, the completed pack, the next pack's position and the spent hint are
        // all read back from saved data.
        RestartGame();
        Assert.Equal(State.Completed, Progress.GetStateForPack(Levels.GetPack(0)));
        Assert.Equal(0, Progress.CurrentLevelInPack(Levels.GetPack(1)));
        Assert.Equal(GameServer.StartHints - 1, Hints);
        Do("tap \"Play Button\"");
        Assert.True(Solved(1));
        Assert.Empty(Errors);
    }

    [Fact]
    public void BoardTakesOnlyNeighboursClearsAWrongWordAndDropsTilesAfterARightOne()
    {
        StartGame();
        // Rank 1 opens the second chapter, so pack cell 3 can be played.
        Progress.CurrentRank = 1;
        OpenLevel(3, 0);
        Level level = MainScene.Game.GetCurrentLevel();
        Assert.Equal(new[] { "rain", "cloud" }, level.words);

        // l at 0,0; u at 2,2 is not next to it and is skipped; o at 1,0 is.
        Program.Run("swipe tile:0,0 tile:2,2 tile:1,0");
        // "LO": the u is skipped, so only neighbouring tiles join a swipe.
        Assert.Equal("LO", Swiped);
        Player.Advance(1f);
        // The wrong word is cleared: all 9 tiles remain and none stays selected.
        Assert.Equal(9, Tiles.Length);
        Assert.DoesNotContain(Tiles, t => t.Selected);

        // "rain" removes four tiles, leaving 5. The rest fall into the lower rows, so row 2 is
        // empty.
        Do("swipe tile:2,1 tile:2,0 tile:1,1 tile:0,1");
        string At(int x, int y) => Tiles.Single(t => t.tileData.x == x && t.tileData.y == y).tileData.letter;
        Assert.Equal(5, Tiles.Length);
        Assert.Equal(new[] { "c", "l", "d", "o", "u" }, new[] { At(0, 1), At(0, 0), At(1, 1), At(1, 0), At(2, 0) });
        Assert.DoesNotContain(Tiles, t => t.tileData.y == 2);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AScoredWordsParticlesGoBackToTheirPoolOnceTheyHaveDiedOut()
    {
        StartGame();
        Progress.CurrentRank = 1;
        OpenLevel(3, 0);
        Do("swipe tile:2,1 tile:2,0 tile:1,1 tile:0,1", 7f);
        // With includeInactive true, systems returned to the pool are counted even though they are
        // stopped and hidden.
        Assert.Equal(4, GameObject.Find("WordParticles").GetComponentsInChildren<ParticleSystem>(true).Length);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AWordOrderThatBlocksTheBoardShowsTheStuckNoteAndRestartBringsTheBoardBack()
    {
        StartGame();
        Progress.CurrentRank = 1;
        // Completing pack 2's first two levels lets level 2 of pack cell 3 open directly.
        Progress.DidCompleteLevel(Levels.GetLevelInPack(2, 0), 0, 1);
        Progress.DidCompleteLevel(Levels.GetLevelInPack(2, 1), 0, 1);
        OpenLevel(3, 2);
        Level level = MainScene.Game.GetCurrentLevel();
        Assert.Equal(new[] { "river", "leaf" }, level.words);

        // "river" through the other r and e leaves no "leaf" on the board.
        Do("swipe tile:0,2 tile:1,1 tile:0,0 tile:1,0 tile:2,1", 2f);
        // Five letters gone leaves 4 tiles, with no way left to form "leaf".
        Assert.Equal(4, Tiles.Length);
        Assert.True(GameObject.Find("Board Stuck Note") != null);
        // Restart brings back all 9 tiles and hides the note, and the level can still be solved.
        Do("tap \"Restart Button\"", 2f);
        Assert.Equal(9, Tiles.Length);
        Assert.Null(GameObject.Find("Board Stuck Note"));
        Solve(level);
        Player.Advance(2f);
        Assert.Equal(State.Completed, Progress.GetStateForLevel(level));
        Assert.Empty(Errors);
    }

    [Fact]
    public void AWordThatBlocksTheBoardWhileTheNextWordPulsesLeavesNoAnswerHighlighted()
    {
        StartGame();
        Progress.CurrentRank = 1;
        Progress.DidCompleteLevel(Levels.GetLevelInPack(2, 0), 0, 1);
        OpenLevel(3, 1);
        Assert.Equal(new[] { "sun", "sky", "sea" }, MainScene.Game.GetCurrentLevel().words);

        // "sun" starts the pulse on "sky"; "sea" then leaves no "sky" on the board.
        Do("swipe tile:1,1 tile:2,2 tile:2,1", 0.5f);
        Do("swipe tile:1,1 tile:0,1 tile:0,0", 2f);
        Assert.True(GameObject.Find("Board Stuck Note") != null);
        // Every answer tile must be back to white once the board is stuck.
        Assert.All(MainScene.Game.GetComponentsInChildren<WB2AnswerTileController>(), t => Assert.Equal(Color.white, t.image.color));
        Assert.Empty(Errors);
    }

    [Fact]
    public void SkipMovesToTheNextLevelAndASecondSkipDuringTheCooldownIsRefused()
    {
        StartGame();
        OpenLevel(1, 0);
        // Skip completes level 0 and moves to level 1. The timer then shows a cooldown starting
        // "00:59:".
        Do("tap \"Skip Level Button\"", 5f);
        Assert.Equal(State.Completed, Progress.GetStateForLevel(Levels.GetLevelInPack(0, 0)));
        Assert.Equal(1, MainScene.Game.GetCurrentLevel().levelId);
        Assert.StartsWith("00:59:", GameObject.Find("Skip Timer").GetComponent<Text>().text);

        // The second skip is refused: the level stays 1 and stays Unlocked, not Completed.
        Do("tap \"Skip Level Button\"", 5f);
        Assert.Equal(1, MainScene.Game.GetCurrentLevel().levelId);
        Assert.Equal(State.Unlocked, Progress.GetStateForLevel(Levels.GetLevelInPack(0, 1)));

        // The back key leaves the game view.
        Do("back");
        Assert.True(Showing(MainScene.LevelList));
        Assert.Empty(Errors);
    }

    [Fact]
    public void CompletingLevelsReportsLevelNonePackAndChapterAndUnlocksTheNextChapter()
    {
        StartGame();
        // Trace: a new level gives Level and a repeat gives None. The last level of pack 0 gives
        // Pack. Pack 2 stays locked until the last level of pack 1, which gives Chapter. That
        // raises the rank to 1 and unlocks pack 2 but not pack 4.
        Type Complete(int pack, int level) => Progress.DidCompleteLevel(Levels.GetLevelInPack(pack, level), 0, 1);

        Assert.Equal(Type.Level, Complete(0, 0));
        Assert.Equal(Type.None, Complete(0, 0));
        Assert.Equal(Type.Level, Complete(0, 1));
        Assert.Equal(Type.Pack, Complete(0, 2));
        Assert.Equal(State.Completed, Progress.GetStateForPack(Levels.GetPack(0)));
        Assert.Equal(Type.Level, Complete(1, 0));
        Assert.Equal(Type.Level, Complete(1, 1));
        Assert.Equal(State.Locked, Progress.GetStateForPack(Levels.GetPack(2)));
        Assert.Equal(Type.Chapter, Complete(1, 2));

        Assert.Equal(1, Progress.CurrentRank);
        Assert.Equal(State.Completed, Progress.GetStateForPack(Levels.GetPack(1)));
        Assert.Equal(State.Unlocked, Progress.GetStateForPack(Levels.GetPack(2)));
        Assert.Equal(State.Locked, Progress.GetStateForPack(Levels.GetPack(4)));
        Do("tap \"Play Button\"");
        Assert.Equal(1f, Alpha(1));
        Assert.True(Alpha(2) < 1f);
        Assert.Empty(Errors);
    }

    [Fact]
    public void CompletingAPackShowsThePackImageUntilTheIconFlipsToTheTick()
    {
        StartGame();
        Progress.DidCompleteLevel(Levels.GetLevelInPack(0, 0), 0, 1);
        Progress.DidCompleteLevel(Levels.GetLevelInPack(0, 1), 0, 1);
        OpenLevel(1, 2);
        Solve(MainScene.Game.GetCurrentLevel());
        // Sixty 0.1-second steps sample 6 seconds, since the pack image shows only briefly. It
        // must appear at some step and be gone at the end.
        bool shown = false;
        for (int i = 0; i < 60; i++)
        {
            Player.Advance(0.1f);
            shown |= GameObject.Find("Pack Image") != null;
        }
        Assert.True(shown);
        Assert.Null(GameObject.Find("Pack Image"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ALevelBelowANewlyReachedRankIsNotTimed()
    {
        StartGame();
        // At rank 1 a chapter-0 level is below the rank, so no time is stored and the key reads 0.
        Progress.CurrentRank = 1;
        OpenLevel(1, 0);
        Assert.Equal(0, MainScene.Game.GetCurrentLevel().chapterId);
        Player.Advance(3f);
        Assert.Equal(0, PlayerPrefs.GetInt("levelTimeKey_0_0"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void WordsFoundInPack1Level12AreNotTakenAsFoundInPack11Level2()
    {
        StartGame();
        // Both calls succeed, although pack 1 level 12 and pack 11 level 2 would read the same
        // with their numbers joined without a separator.
        Assert.True(DiscoveredWordsController.Instance.TryDiscoverWord("cat", new[] { "cat" }, 1, 12));
        Assert.True(DiscoveredWordsController.Instance.TryDiscoverWord("cat", new[] { "cat" }, 11, 2));
        Assert.Empty(Errors);
    }

    [Fact]
    public void AHintRefusedForLackOfHintsRevealsNothingAndTheNextHintShowsTheFirstLetter()
    {
        StartGame();
        OpenLevel(1, 0);
        UserProperties.Instance.playerProgress.hints = 0;
        // With no hints, UseHint is called directly; it must reveal nothing.
        Do("call Answers WB2AnswerController.UseHint");

        UserProperties.Instance.playerProgress.hints = 1;
        Do("tap \"Hint Button\"");
        var shown = MainScene.Game.GetComponentsInChildren<WB2AnswerTileController>().Where(t => t.text.gameObject.activeSelf);
        // With one hint, exactly one tile shows, holding "B", the first letter of "bear".
        Assert.Equal("B", Assert.Single(shown).letter);
        Assert.Empty(Errors);
    }

    [Fact]
    public void HintRevealsALetterSpendsOneSavesAndReportsItAndOpensTheStoreWhenNoneAreLeft()
    {
        StartGame();
        OpenLevel(1, 0);
        Server.Received.Clear();
        int shown() => MainScene.Game.GetComponentsInChildren<WB2AnswerTileController>().Count(t => t.text.gameObject.activeSelf);
        Assert.Equal(0, shown());

        Do("tap \"Hint Button\"");
        Assert.Equal(1, shown());
        Assert.Equal(GameServer.StartHints - 1, Hints);
        // Reads the saved progress from the userproperties folder under the persistent data path,
        // to show the spent hint is written to disk.
        var saved = new TorroVel.FilePersistence(Application.persistentDataPath + "/userproperties/", System.Text.Encoding.UTF8.GetBytes(Application.bundleIdentifier));
        Assert.Equal(GameServer.StartHints - 1, saved.Get<PlayerProgress>("PlayerProgress", null).hints);
        Assert.Contains("game/genius/hintsWithdraw", Server.Received);

        UserProperties.Instance.playerProgress.hints = 0;
        Server.Received.Clear();
        // With no hints left, the tap opens a store view instead. No letter is revealed (still 1)
        // and no withdraw is reported.
        Do("tap \"Hint Button\"");
        Assert.True(Showing(MainScene.StoreGridView) || Showing(MainScene.StoreListView));
        Assert.Equal(1, shown());
        Assert.DoesNotContain("game/genius/hintsWithdraw", Server.Received);
        Assert.Empty(Errors);
    }
}
