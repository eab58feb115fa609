/*
 * These tests drive the running game with text command lines through Program.Run. After each
 * command, Player.Advance moves time forward, and then the test checks UI text, drawn GUI buttons
 * and labels, server events and captured log lines. A handler on Unity's threaded log event copies
 * each message into a per-test list, so assertions can find analytics and attribution lines. The
 * development-build test switches an environment variable and clears Syreza.Environment's cached
 * instance, then undoes this in a finally block. The generator tests capture console output, parse
 * the printed JSON boards and prove them solvable with a brute-force search over swipe paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Fenlera;
using Syreza;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Language, the developer tools, analytics and the board generator, through the real program.</summary>
public class ToolsTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts with an empty list.
    /// </summary>
    private readonly List<string> log = new List<string>();

    public ToolsTests()
    {
        // Only the condition text is kept, so assertions match on message text alone.
        Application.logMessageReceivedThreaded += (condition, trace, type) => log.Add(condition);
    }

    /// <summary>
    /// Runs one command and then advances Player by wait, one by default, so later asserts see the
    /// state after that much progress.
    /// </summary>
    private static void Do(string line, float wait = 1f)
    {
        Program.Run(line);
        Player.Advance(wait);
    }

    private static Text PlayLabel => GameObject.Find("Canvas/Views/Main Menu/Buttons/Play Button/Label").GetComponent<Text>();

    private static LevelManager Levels => DataHolder.Instance.GetMainData().GetLevelManager();

    /// <summary>
    /// Clears the private static _Instance by reflection so the value cached before the change is
    /// not reused; passing null removes the variable.
    /// </summary>
    private static void UseEnvironment(string name)
    {
        System.Environment.SetEnvironmentVariable("GAME_ENVIRONMENT", name);
        typeof(Syreza.Environment).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// Sends Console.Out to a StringWriter for one command and returns what it printed. The finally
    /// restores the previous writer even if Run throws.
    /// </summary>
    private static string Output(string line)
    {
        TextWriter before = System.Console.Out;
        var writer = new StringWriter();
        System.Console.SetOut(writer);
        try { Program.Run(line); }
        finally { System.Console.SetOut(before); }
        return writer.ToString();
    }

    [Fact]
    public void SwitchingTheLanguageRefreshesTheTextsLoadsThatLanguagesLevelsAndIsKeptAfterARestart()
    {
        StartGame();
        Do("call MasterCommander MasterCommander.Localization.SetLanguage de");
        Assert.Equal("Spielen", PlayLabel.text);
        Assert.Equal("de", Levels.currentLevelSet.language);
        Do("tap \"Play Button\"");
        Assert.Equal("TIERE", GameObject.Find("Pack Name").GetComponent<Text>().text);

        // After the restart the German label must still show, so the chosen language has to
        // survive a restart.
        RestartGame();
        Assert.Equal("Spielen", PlayLabel.text);
        Do("call MasterCommander MasterCommander.Localization.SetLanguage en");
        Assert.Equal("Play", PlayLabel.text);
        Assert.Equal("en", Levels.currentLevelSet.language);

        // An unknown code falls back to the device's language.
        Do("call MasterCommander MasterCommander.Localization.SetLanguage xx false");
        Assert.Equal("en", MasterCommander.Instance.Localization.language.value);
    }

    [Fact]
    public void AForcedTextStaysWhenTheLanguageChanges()
    {
        StartGame();
        WBText play = (WBText)PlayLabel;
        // The cast needs the label to be a WBText, and the forced text must not be overwritten by
        // the later language refresh.
        play.ForceSetText("go");
        Do("call MasterCommander MasterCommander.Localization.SetLanguage en");
        Assert.Equal("go", play.text);
    }

    [Fact]
    public void TheConsoleOpensTheLogWindowAndSchedulesATestNotification()
    {
        StartGame();
        // Before the console opens, CONSOLE is the only drawn button; pressing it draws the three
        // buttons below in this order.
        Assert.Equal(new[] { "CONSOLE" }, GUI.DrawnButtons);
        Do("press CONSOLE", 0.1f);
        Assert.Equal(new[] { "LOG", "LOCAL NOTIFICATION", "CLOSE" }, GUI.DrawnButtons);
        Assert.Contains("SOLVE LEVEL", GUI.DrawnLabels);

        Do("press LOG", 0.1f);
        Assert.Contains(GUI.DrawnLabels, l => l.Contains("LevelManager DONE"));
        Do("press CLOSE", 0.1f);
        Do("press LOCAL NOTIFICATION", 0.1f);
        // The notification is seen only through its log line, which starts with the device prefix
        // and carries the message text.
        Assert.Contains(log, l => l.StartsWith("[device] notification at") && l.Contains("I came from the console!"));
    }

    [Fact]
    public void TheSolveButtonAndTheStagingMarkerShowOnlyInADevelopmentBuild()
    {
        StartGame();
        Assert.DoesNotContain("SOLVE", GUI.DrawnButtons);
        Assert.False(Program.Find("Staging Marker").GetComponent<Image>().enabled);
        // The finally puts the environment back, so a failing assert does not leave later tests in
        // the development build.
        try
        {
            UseEnvironment("Development");
            RestartGame();
            Assert.Contains("SOLVE", GUI.DrawnButtons);
            Assert.True(Program.Find("Staging Marker").GetComponent<Image>().enabled);
            Do("tap \"Play Button\"");
            Do("tap \"Pack Cell(Clone)#1\"");
            Do("tap LevelCell0", 2f);
            Do("press SOLVE", 8f);
            Assert.Contains(log, l => l.StartsWith("Analytics: level start Pack 0 {Level=1}"));
        }
        finally
        {
            UseEnvironment(null);
        }
    }

    [Fact]
    public void TrackedEventsReachTheServerAndTheAnalyticsAndAttributionLogs()
    {
        StartGame();
        Assert.Contains(Server.Events, e => e.Contains(",interstitial,load,"));
        Do("tap \"Play Button\"");
        Do("tap \"Pack Cell(Clone)#1\"");
        Do("tap LevelCell0", 2f);
        Do("press CONSOLE", 0.1f);
        Do("press SOLVE LEVEL", 8f);
        // The first comma-separated field is skipped, and the rest must be exactly 4002,
        // SolveLevelButton, 0 and an empty string.
        Assert.Contains(Server.Events, e => e.Split(',').Skip(1).SequenceEqual(new[] { "4002", "SolveLevelButton", "0", "" }));
        Assert.Contains("Analytics: level start Pack 0 {Level=0}", log);
        Assert.Contains("Analytics: custom SolveLevelButton {levelID=0, packID=0}", log);
        Assert.Contains(log, l => l.StartsWith("Analytics: level end Pack 0 score= success=True {Duration=") && l.EndsWith("hints_used=0}"));
        Assert.Equal(ProgressManager.ProgressState.Completed, DataHolder.Instance.GetMainData().GetProgressManager().GetStateForLevel(Levels.GetPack(0).levels[0]));

        // Hints and wallet entry 7 are set to zero before the hint button is tapped, and buying
        // the first store item must log both revenue and first-purchase attribution events.
        StandardPurchasingModule.PayForTests(true);
        UserProperties.Instance.playerProgress.hints = 0;
        Server.Users.Values.Single().Wallet[7] = 0;
        Do("tap \"Hint Button\"");
        Do("tap \"Store Item(Clone)#1\"", 2f);
        Assert.Contains("Attribution: event ADJUST_TOKEN_REVENUE_GOOGLE revenue 1.99 USD", log);
        Assert.Contains("Attribution: event ADJUST_TOKEN_FIRST_PURCHASE_GOOGLE", log);
    }

    [Fact]
    public void TheEndOfTutorialIsSentWhenTheLastLevelOfAPackOfChapterThreeIsSolved()
    {
        StartGame();
        ProgressManager progress = DataHolder.Instance.GetMainData().GetProgressManager();
        // Index i maps to pack i/3 and level i%3. For example, i=0..17 completes packs 0 to 5, and
        // i=18,19 complete levels 0 and 1 of pack 6, so tapping pack cell 7 and LevelCell2 opens
        // that pack's last open level.
        for (int i = 0; i < 20; i++) progress.DidCompleteLevel(Levels.GetLevelInPack(i / 3, i % 3), 0, 1);
        Do("tap \"Play Button\"");
        Do("tap \"Pack Cell(Clone)#7\"");
        Do("tap LevelCell2", 2f);
        string[] swipes = MainScene.Game.GetCurrentLevel().swipes;
        // Replays the stored swipes from the last down to index 1, turning "a-b-c" into "tile:a
        // tile:b tile:c". Swipe 0 is held back so the next assert can show the event is not sent
        // early.
        for (int i = swipes.Length - 1; i > 0; i--) Do("swipe " + string.Join(" ", swipes[i].Split('-').Select(p => "tile:" + p)));
        Assert.DoesNotContain(log, l => l.Contains("END_OF_TUTORIAL"));
        Do("swipe " + string.Join(" ", swipes[0].Split('-').Select(p => "tile:" + p)), 3f);
        Assert.Contains("Attribution: event ADJUST_TOKEN_END_OF_TUTORIAL_GOOGLE", log);
    }

    [Fact]
    public void TheGeneratorsBoardsHoldTheirWordsInSolveOrder()
    {
        StartGame();
        string printed = Output("call RandomBoardGenerator.GenerateRandomBoards CAT,DOG,OWL,BEAR,LION,WOLF,DUCK,FROG 3,4");
        // The JSON list of LevelData starts after the first "= " in the printed text.
        var boards = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LevelData>>(printed.Substring(printed.IndexOf("= ") + 2));
        // Sizes 3 and 4 give n*n tiles: 9 and 16.
        Assert.Equal(new[] { 9, 16 }, boards.Select(b => b.board.Length));
        Assert.All(boards, b => Assert.True(Solvable(new Board(b.board), b.words, 0)));
        // The two boards must not reuse any word.
        Assert.Empty(boards[0].words.Intersect(boards[1].words));
    }

    [Fact]
    public void WordsThatDoNotFitOrFillABoardGiveNoBoard()
    {
        // Ten letters cannot fill a 3 by 3 board of 9 tiles.
        Assert.Null(BoardGenerator.generate(3, "ABCDE", "FGHIJ"));
        // CAT and DOG give six letters, too few to fill 9 tiles, so no board is returned.
        Assert.Empty(RandomBoardGenerator.GenerateRandomBoards(new[] { "CAT", "DOG" }, new List<int> { 3 }));
    }

    /// <summary>Whether the words can be swiped off the board in order, the tiles falling after each.</summary>
    private static bool Solvable(Board board, string[] words, int index)
    {
        // Once all words are used, the board counts as cleared only if every character of its
        // printed form is '?'.
        if (index == words.Length) return board.asPrettyString(null).All(c => c == '?');
        return Paths(board, words[index], new List<Point>()).Any(path =>
        {
            // Each candidate path swipes a copy, so every other branch starts from the same board.
            Board next = new Board(board);
            next.swipe(path.Select(p => new Point(p)).ToList());
            return Solvable(next, words, index + 1);
        });
    }

    /// <summary>
    /// Enumerates depth first every path of distinct tiles that spells word, yielding a path only
    /// when its length matches the word.
    /// </summary>
    private static IEnumerable<List<Point>> Paths(Board board, string word, List<Point> path)
    {
        if (path.Count == word.Length) { yield return path; yield break; }
        foreach (Point p in board.getPositionsWith(word[path.Count].ToString()))
        {
            if (path.Any(q => q.x == p.x && q.y == p.y)) continue;
            // The next tile must be a king's move from the last one, at Chebyshev distance 1. For
            // example, (1,1) to (2,2) is kept, but (1,1) to (3,1) is skipped.
            if (path.Count > 0 && Math.Max(Math.Abs(path[^1].x - p.x), Math.Abs(path[^1].y - p.y)) != 1) continue;
            // Copying the path keeps sibling branches from sharing one list.
            foreach (List<Point> found in Paths(board, word, new List<Point>(path) { p })) yield return found;
        }
    }
}
