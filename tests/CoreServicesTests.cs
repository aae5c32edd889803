/*
 * Exercises the core services one test at a time: file logging with rollover, the messenger's
 * delivery order, YAML saving and loading, weighted random selection read from a YAML resource,
 * command stacks and pausing, language text with noun and adjective agreement, display settings,
 * monster goal scoring and reverting a monster to its clone. Temp files and folders are named with
 * a fresh GUID so separate runs do not collide. Tests that change static state, such as the
 * language, the pause flag or the board's location data, set it back before returning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using board.monster;
using core;
using core.command;
using core.random;
using UnityEngine;
using Xunit;

public class CoreServicesTests {
    /// <summary>
    /// Adds each message to a shared list with its own name in front, so one list records the order
    /// in which the receivers were called.
    /// </summary>
    private class Receiver : IReceiveMessages {
        public string Name;
        public List<string> Log;
        public void GiveMessage(string message) { Log.Add(Name + ":" + message); }
    }

    [Fact]
    public void LoggerWritesEveryConsoleMessageToFilesOfAtMost5001Lines() {
        string folder = Path.Combine(Path.GetTempPath(), "logs-" + Guid.NewGuid());
        Logger.EnableLogging(folder);
        Logger.Log("hello");
        Debug.LogWarning("from the console");
        // With "hello" and the warning this makes 5001 lines, which fills the first file exactly,
        // so the next message has to start a second file.
        for (int i = 0; i < 4999; i++) Logger.Error("error " + i);
        Logger.Log("next file");
        Logger.DisableLogging();
        // Sent after logging is disabled, so it must reach no file; finding exactly two files with
        // 1 and 5001 lines proves it was dropped.
        Logger.Log("console only");
        // Sorting by line count puts the one-line file first, whatever order the file names come
        // in.
        string[][] files = Directory.GetFiles(folder).Select(File.ReadAllLines).OrderBy(l => l.Length).ToArray();
        Assert.Equal(new[] { 1, 5001 }, files.Select(l => l.Length));
        Assert.Matches(@"^\[Log, \d{7}\.\d{2}\]next file$", files[0][0]);
        // Line index 1 of the full file is the Debug.LogWarning call, which shows that messages
        // sent straight to Unity's console are written too.
        Assert.Matches(@"^\[Warning, \d{7}\.\d{2}\]from the console$", files[1][1]);
    }

    [Fact]
    public void MessagesReachReceiversNewestFirstAndEmptyOnesNoOne() {
        var log = new List<string>();
        var messenger = new Messenger();
        messenger.Register(new Receiver { Name = "old", Log = log });
        messenger.Register(new Receiver { Name = "new", Log = log });
        // "new" was registered last but has to log first; the empty message that follows must add
        // nothing to the log.
        messenger.SendMessage("hi");
        messenger.SendMessage("");
        Assert.Equal(new[] { "new:hi", "old:hi" }, log);
    }

    [Fact]
    public void YamlLoadsAResourceAndAFileAndSavesBack() {
        var monster = new MonsterInstanceData(MonsterData.GetMonster("Avocowboy"));
        // Draining changes happiness, so the round trip is checked on a changed value that must
        // read back as 4.
        monster.DrainHappiness();
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".yaml");
        YamlHandler.SaveYaml(monster, file);
        MonsterInstanceData loaded = YamlHandler.LoadYaml<MonsterInstanceData>(file);
        Assert.Equal(monster.Name, loaded.Name);
        Assert.Equal(4, loaded.CurrentHappiness);
        loaded.GetColorsForGoals(out Color32 food, out _, out _);
        Assert.Equal(210, food.r);
        // A missing file throws FileNotFoundException rather than returning a default object.
        Assert.Throws<FileNotFoundException>(() => YamlHandler.LoadYaml<MonsterInstanceData>(file + ".missing"));
    }

    [Fact]
    public void SelectorFromYamlPicksInProportionToChances() {
        string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Test");
        Directory.CreateDirectory(folder);
        // Writes the resource as a YAML list of Chance and Outcome pairs under the base
        // directory's Resources folder, which the loader reads by the path "Test/Chances" with no
        // extension.
        File.WriteAllText(Path.Combine(folder, "Chances.yaml"), "- Chance: 0.25\n  Outcome: rare\n- Chance: 0.75\n  Outcome: common\n");
        RandomSelector<string> selector = RandomSelectorFromYaml.CreateRandomSelectorFromYaml<string>("Test/Chances");
        core.Random.SetSeed(7);
        string[] picks = Enumerable.Range(0, 4000).Select(_ => selector.Select()).ToArray();
        // A quarter of 4000 picks is 1000; the range of 900 to 1100 allows for sampling spread.
        Assert.InRange(picks.Count(p => p == "rare"), 900, 1100);
        core.Random.SetSeed(7);
        // Draws made inside a RandomTemp scope with another seed must not move the main sequence:
        // after reseeding with 7, the first 20 picks have to repeat exactly.
        using (new RandomTemp(99)) core.Random.Range(0, 10);
        Assert.Equal(picks.Take(20), Enumerable.Range(0, 20).Select(_ => selector.Select()));
        // A chance of zero is rejected with ArgumentException.
        Assert.Throws<ArgumentException>(() => selector.Add(0d, "never"));
    }

    [Fact]
    public void CommandStackRunsAllOrItsTopAndPausableOnesWaitForTheClock() {
        var log = new List<string>();
        var stack = new CommandStack(new ExecuteCommand(() => log.Add("a")), new ExecuteCommandPausable(() => log.Add("b")));
        // Both commands run, logging "a" then "b".
        stack.Execute();
        stack.ShouldExecuteOnlyTop = true;
        // With only the top running, just the pausable command logs, so the top is the command
        // given last.
        stack.Execute();
        time.Time.SetPaused(true);
        // While time is paused the pausable top command is skipped, so the log stays at a, b, b.
        stack.Execute();
        time.Time.SetPaused(false);
        Assert.Equal(new[] { "a", "b", "b" }, log);
        float sum = 0f;
        // a command that removes itself as it runs still lets the next one run
        CommandStack<float> withArgs = null;
        ICommand<float> once = null;
        // once is declared before it is assigned so its lambda can pass itself to Remove; withArgs
        // is captured the same way and is set before Execute runs.
        once = new ExecuteWithArgsCommand<float>(1, args => withArgs.Remove(once));
        withArgs = new CommandStack<float>(once, new ExecuteWithArgsPausable<float>(1, args => sum += args[0]));
        // The first command removes itself during this call, and the second still receives 2, so
        // sum becomes 2.
        withArgs.Execute(2f);
        Assert.Equal(2f, sum);
        // Calling Execute with no arguments throws ArgumentException.
        Assert.Throws<ArgumentException>(() => withArgs.Execute());
    }

    [Fact]
    public void TextComesInTheChosenLanguageWithNounAndAdjectiveAgreement() {
        TextByLanguage.Initialize("Language/AllText");
        var title = new GameObject("Title").AddComponent<ui.TextPlus>();
        // The component is given a key, not text; it shows the translation and follows later
        // language changes.
        title.text = "Dreams_name";
        TextByLanguage.ChangeLanguage((int)Language.English);
        Assert.Equal("Snoozy Smoothies", title.text);
        // An unknown key comes back unchanged.
        Assert.Equal("NoSuchKey", TextByLanguage.Get("NoSuchKey"));
        string[] expected = { "Shiny Crown", "Brillante Corona", "Glänzende Krone", "Glänzende Krone", "Couronne Brillante" };
        // The nouns carry gender markers such as |fem|; both German forms must produce the same
        // "Glänzende Krone".
        string[] nouns = { "Crown", "|fem|Corona", "|fem|Krone", "|neu||fem|Krone", "|fem|Couronne" };
        Language[] languages = { Language.English, Language.Spanish, Language.German, Language.German, Language.French };
        for (int i = 0; i < 5; i++) {
            TextByLanguage.ChangeLanguage((int)languages[i]);
            TextByLanguage.ForceAddKey("LootCrown", nouns[i]);
            Assert.Equal(expected[i], TextByLanguage.CombineNounAndAdjective("LootCrown", "LootShiny"));
        }
        // The loop ends on French, and the title, which still holds its key, shows the French text
        // without being set again.
        Assert.Equal("Smoothies Somnolents", title.text);
        TextByLanguage.ChangeLanguage((int)Language.English);
        UnityEngine.Object.Destroy(title.gameObject);
    }

    [Fact]
    public void DisplaySettingsReachTheScreen() {
        PlayerPrefs.SetInt(DisplayManager.ScreenWidthKey_c, 1280);
        PlayerPrefs.SetInt(DisplayManager.ScreenHeightKey_c, 720);
        PlayerPrefs.SetInt(DisplayManager.FullscreenKey_c, 0);
        PlayerPrefs.SetInt(DisplayManager.VSyncKey_c, 0);
        // The refresh rate is read first, because applying the other settings must leave it
        // unchanged.
        int refreshRate = Screen.currentResolution.refreshRate;
        DisplayManager.UpdateDisplay();
        Assert.Equal((1280, 720, false, 0), (Screen.width, Screen.height, Screen.fullScreen, QualitySettings.vSyncCount));
        Assert.Equal(refreshRate, Screen.currentResolution.refreshRate);
    }

    [Fact]
    public void MonsterGoalsAreScoredAtLocationsAndWildTakesTheFirstOpenGoal() {
        MonsterScorer.OnNewBoardStart();
        var scorer = new MonsterScorer();
        var cow = new MonsterInstanceData(MonsterData.GetMonster("Avocowboy"));
        // The first visit to Coaster meets a goal; a second visit to the same place scores
        // nothing.
        Assert.True(scorer.ScoreForLocation(cow, "Coaster"));
        Assert.False(scorer.ScoreForLocation(cow, "Coaster"));
        Assert.True(scorer.ScoreForLocation(cow, "Diner"));
        Assert.Equal(new[] { "Diner<PROMPT>", "Coaster", "Diner<PROMPT>" }, cow.VisitedLocations);
        var lion = new MonsterInstanceData(MonsterData.GetMonster("Violion"));
        Assert.True(scorer.ScoreForLocation(lion, "Pier"));
        // Pier meets the lion's first goal only.
        Assert.Equal(new[] { true, false }, lion.GoalsMet);
        Assert.Equal("Monster/shared/typeFire", Types.Fire.IconResourcesPath());
        // Loads two board spaces as location data; a monster created after this gets three goals,
        // and Diner meets the first.
        MonsterScorer.LoadLocationDataForCurrentBoard(new SpaceBase[] { Space("Diner"), Space("Pier") });
        var cowOnBoard = new MonsterInstanceData(MonsterData.GetMonster("Avocowboy"));
        Assert.True(scorer.ScoreForLocation(cowOnBoard, "Diner"));
        Assert.Equal(new[] { true, false, false }, cowOnBoard.GoalsMet);
        // Clears the static scorer state again so later tests start from an empty board.
        MonsterScorer.OnNewBoardStart();
    }

    [Fact]
    public void AMonsterRevertedToItsCloneGetsBackItsHappinessAndKeepsItsNameAndIcon() {
        core.Random.SetSeed(7);
        // Repeats under a fixed seed so that several newly made monsters are checked, not just
        // one.
        for (int i = 0; i < 10; i++) {
            var cow = new MonsterInstanceData(MonsterData.GetMonster("Avocowboy"));
            string name = cow.Name;
            MonsterInstanceData clone = cow.Clone();
            cow.DrainHappiness();
            cow.RevertToClone(clone);
            // Reverting restores happiness to 5 and keeps the name the monster had before it was
            // cloned.
            Assert.Equal((name, 5), (cow.Name, cow.CurrentHappiness));
            var lion = new MonsterInstanceData(MonsterData.GetMonster("Violion"));
            Assert.Equal(lion.IconResourcesPath(), lion.Clone().IconResourcesPath());
        }
    }

    /// <summary>
    /// Builds a SpaceLocation on a new GameObject and writes its private locationName by
    /// reflection, the way a scene file would.
    /// </summary>
    private static SpaceLocation Space(string locationName) {
        var space = new GameObject(locationName).AddComponent<SpaceLocation>();
        typeof(SpaceLocation).GetField("locationName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(space, locationName);
        return space;
    }
}
