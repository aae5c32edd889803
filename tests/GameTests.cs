/*
 * Checks Game's jobs on the scene that the GameScene fixture builds once for the class. xUnit
 * makes one GameTests object per test, and its constructor re-enters the main menu, so every test
 * starts with freshly made players. Tests set keys or pad events, run Engine.Frame, and then read
 * players, messages, handler logs or spawned children. Game.Instance, its Messenger, its saved
 * board and pad slot 1 are shared by every test in the class. Tests that change them put them
 * back: the log is unregistered, the seat's character is restored and pad B is unplugged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using core;
using input;
using player;
using Rewired;
using UnityEngine;
using Xunit;
using static LinuxPad;
using A = RewiredConsts.Action;

// The jobs that rest on Game, each from the game as the program starts it (GameScene).
public class GameTests : IClassFixture<GameScene> {
    /// <summary>
    /// Keeps each message the Messenger hands it, in arrival order, so a test can compare the whole
    /// list.
    /// </summary>
    private class Receiver : IReceiveMessages {
        public readonly List<string> Messages = new List<string>();
        public void GiveMessage(string message) { Messages.Add(message); }
    }

    /// <summary>
    /// Writes "Name on object" into a list the test owns, so several Recorders show in one list the
    /// order in which their actions ran.
    /// </summary>
    private class Recorder : shared.IDoOnGameObject {
        public List<string> Done;
        public string Name;
        public void DoOnGameObject(GameObject go) { Done.Add(Name + " on " + go.name); }
    }

    /// <summary>
    /// Logs each call with its delta time to one decimal, so one list shows both the order of
    /// plain, slow and no-pause updates within a frame and the time each was given.
    /// </summary>
    private class Handlers {
        public readonly List<string> Calls = new List<string>();
        public void Plain(float dt) { Calls.Add("plain " + dt.ToString("0.0")); }
        public void Slow(float dt) { Calls.Add("slow " + dt.ToString("0.0")); }
        public void NoPause(float dt) { Calls.Add("no-pause " + dt.ToString("0.0")); }
    }

    private readonly GameScene scene;

    public GameTests(GameScene scene) {
        this.scene = scene;
        // Runs before every test, so each starts from the players the main menu makes rather than
        // from what the last test left.
        Game.Instance.OnMainMenuEnter();
    }

    private static GameObject Prefab(string name, float width = 1f) {
        var prefab = new GameObject(name);
        // The collider's x size is the width that decides where the adjacent spawner lays the next
        // clone.
        prefab.AddComponent<BoxCollider>().size = new Vector3(width, 1f, 1f);
        Resources.Register("Test/" + name, prefab);
        return prefab;
    }

    /// <summary>
    /// Holds the key for exactly one frame; the release is only seen on the next frame the caller
    /// runs.
    /// </summary>
    private static void Tap(KeyCode key) {
        Input.SetKey(key, true);
        Engine.Frame();
        Input.SetKey(key, false);
    }

    [Fact]
    public void TheGameStartsAndTheMainMenuMakesAHumanOfEachPlayerABackupOnPadZeroAndAMenuPlayerOfAll() {
        Assert.Same(scene.Game, Game.Instance);
        Assert.Equal("English", TextByLanguage.CurrentLanguage); // nothing stored, no Steam client: language 1
        IList<PlayerProfile> players = Game.Instance.CurrentPlayers;
        Assert.Equal(ReInput.players.playerCount, players.Count);
        Assert.All(players, p => Assert.Equal((PlayerProfile.PlayerType.Human, typeof(InputSourceHuman)), (p.inputSourceType, p.inputSource.GetType())));
        PlayerProfile backup = Game.Instance.DefaultPlayerBackup;
        Assert.Equal("Pad A", Assert.Single(backup.rewiredPlayer.controllers.Joysticks).name);

        // entering the menu again remakes the players and keeps the backup
        IInputSource old = players[0].inputSource;
        Game.Instance.OnMainMenuEnter();
        Assert.Same(backup, Game.Instance.DefaultPlayerBackup);
        Input.SetKey(KeyCode.Space, true);
        Engine.Frame();
        Assert.True(Game.Instance.CurrentPlayers[0].inputSource.IsAButtonHit());
        Assert.True(Game.Instance.MenuPlayer.inputSource.IsAButtonHit());
        // The source from before the second menu entry is no longer fed, even though Space is
        // held.
        Assert.False(old.IsAButtonHit());
        Input.SetKey(KeyCode.Space, false);
        Engine.Frame();
        Assert.True(Game.Instance.MenuPlayer.inputSource.IsAButtonReleased());
    }

    [Fact]
    public void ReloadingThePlayersGivesEachTheCharacterAndInputTypeOfItsSeatOnTheSavedBoard() {
        // Rebuilds the players from the saved default board: seats of Human, AI_Easy, AI_Medium
        // and AI_Hard, with no input source on the AI seats.
        Game.Instance.ReloadCurrentPlayers();
        IList<PlayerProfile> players = Game.Instance.CurrentPlayers;
        Assert.Equal(new[] { PlayerProfile.PlayerType.Human, PlayerProfile.PlayerType.AI_Easy, PlayerProfile.PlayerType.AI_Medium,
            PlayerProfile.PlayerType.AI_Hard }, players.Select(p => p.inputSourceType));
        Assert.IsType<InputSourceHuman>(players[0].inputSource);
        Assert.Null(players[1].inputSource);
        Color blue = players[1].GetPrimaryColor();
        Assert.Equal((0x1e / 255f, 0x88 / 255f, 0xe5 / 255f), (blue.r, blue.g, blue.b));

        // a seat whose character the players file does not have
        List<PlayerData> seats = Game.Instance.Save.saveData.GetDefaultBoard().Players;
        // An unknown character makes the reload throw ArgumentException; the seat is set back to
        // "Green" so later tests in the class can still reload.
        seats[2].Character = "Nobody";
        Assert.Throws<ArgumentException>(() => Game.Instance.ReloadCurrentPlayers());
        seats[2].Character = "Green";
    }

    [Fact]
    public void APadThatConnectsGetsTheRemapSavedForItAndEveryControllerChangeRefreshesTheGame() {
        var log = new Receiver();
        Game.Instance.Messenger.Register(log);
        PlayerProfile second = Game.Instance.CurrentPlayers[1];
        // Presses button 1 on pad slot 1 for one frame and releases it for another, so the next
        // call starts unpressed; returns true only when the second player read A and not B.
        Func<bool> pressButton1 = () => {
            Event(1, EvKey, BtnSouth + 1, 1);
            Engine.Frame();
            bool a = second.inputSource.IsAButtonHit(), b = second.inputSource.IsBButtonHit();
            Event(1, EvKey, BtnSouth + 1, 0);
            Engine.Frame();
            return a && !b;
        };
        // Plugs a pad into slot 1 and waits until Rewired counts two joysticks; the pad goes to
        // the second player.
        PlugPad(1, "Pad B", 0x054c, 0x05c4, 2, 4, 0, 0);
        GameScene.FramesUntil(() => ReInput.controllers.joystickCount == 2);
        Joystick padB = Assert.Single(second.rewiredPlayer.controllers.Joysticks);
        Assert.False(pressButton1()); // nothing saved: the default map, where button 1 is B

        var remap = new SavedRemapping();
        remap.Maps.Add(FirstScene.Map(FirstScene.Element(ControllerElementType.Button, 1, A.A_Button)));
        // The remap is keyed by the pad's device instance GUID as a string and maps button 1 to
        // A_Button; the pad is then unplugged and plugged in again, and after that connect it
        // reads button 1 as A.
        Game.Instance.Save.saveData.CustomControllerMaps[padB.deviceInstanceGuid.ToString()] = remap;
        Plug(1, 0);
        GameScene.FramesUntil(() => ReInput.controllers.joystickCount == 1);
        Plug(1, 1);
        GameScene.FramesUntil(() => ReInput.controllers.joystickCount == 2);
        Assert.True(pressButton1());
        // Three controller changes since the log was registered (plug, unplug, plug) give three
        // refresh messages.
        Assert.Equal(Enumerable.Repeat("InputOutput force refresh", 3), log.Messages);
        Plug(1, 0);
        GameScene.FramesUntil(() => ReInput.controllers.joystickCount == 1);
        Game.Instance.Messenger.Unregister(log);
    }

    [Fact]
    public void TheUpdaterHoldsPlainAndSlowHandlersWhilePausedAndLetsGoOfAHandlerByAnEqualDelegate() {
        time.Updater updater = Game.Instance.Updater;
        var handlers = new Handlers();
        updater.RegisterForUpdate(handlers.Plain);
        updater.RegisterForUpdateSlow(handlers.Slow);
        updater.RegisterForUpdateNoPause(handlers.NoPause);
        // Trace: the first 0.3 frame calls no-pause, then plain; the second does the same, and
        // with 0.6 gone past the half second one slow call gets 0.6; the paused frame calls only
        // no-pause.
        Engine.Frame(0.3f);
        Engine.Frame(0.3f); // a slow update every half second, with the time since the last
        time.Time.SetPaused(true);
        Engine.Frame(0.3f);
        time.Time.SetPaused(false);
        // Each handlers.Plain makes a new delegate, equal to the registered one by target and
        // method, and that removes it, so the 1 second frame adds no calls.
        updater.UnregisterForUpdate(handlers.Plain);
        updater.UnregisterForUpdateSlow(handlers.Slow);
        updater.UnregisterForUpdateNoPause(handlers.NoPause);
        Engine.Frame(1f);
        Assert.Equal(new[] { "no-pause 0.3", "plain 0.3", "no-pause 0.3", "plain 0.3", "slow 0.6", "no-pause 0.3" }, handlers.Calls);
    }

    [Fact]
    public void ThingsAreDoneAfterTheirDelaysWithTheOvershootCarriedToTheNextAndTheEndReportedOnce() {
        var done = new List<string>();
        int ends = 0;
        var target = new GameObject("target");
        Func<float, string, DoThingsAfterTimes.ThingToDo> thing = (delay, name) =>
            new DoThingsAfterTimes.ThingToDo(delay, new Recorder { Done = done, Name = name }, target);
        // Delays of 0.1, 0.1 and 0.3 run one after another. The 0.25 frame fires the first at 0.1
        // and the second at 0.2, leaving 0.05. The 0.2 frame brings the third to 0.25 of its 0.3,
        // and the 0.1 frame brings it to 0.35, so it fires and the end callback runs once.
        new DoThingsAfterTimes(() => ends++, thing(0.1f, "first"), thing(0.1f, "second"), thing(0.3f, "third"));
        Engine.Frame(0.25f);
        Assert.Equal(new[] { "first on target", "second on target" }, done);
        Engine.Frame(0.2f); // the third waits 0.3 from the second's time, 0.25 after the first frame
        Assert.Equal(2, done.Count);
        Engine.Frame(0.1f);
        Engine.Frame(1f);
        Assert.Equal((3, 1), (done.Count, ends));

        Assert.Throws<ArgumentException>(() => thing(0f, "no delay"));
        Assert.Throws<ArgumentException>(() => new DoThingsAfterTimes(() => ends++));
    }

    [Fact]
    public void TimedSpawnersCloneOnTheirPeriodAndAQueueSpawnerTakesItsPrefabsInTurn() {
        var parent = new GameObject("timed").transform;
        GameObject a = Prefab("A"), b = Prefab("B");
        // Period of 1 second. The first 0.6 frame makes no clone. At 1.2 one clone is made and 0.2
        // is carried. The third frame stays at 0.8, and the fourth reaches 1.4 and makes the
        // second clone.
        var timed = new TimedObjectSpawner(a, parent, null, 1f, 0f, true, false);
        var counts = new List<int>();
        for (int i = 0; i < 4; i++) {
            Engine.Frame(0.6f);
            counts.Add(parent.childCount);
        }
        // Dispose stops spawning but leaves the two clones under parent, which the next spawner's
        // callbacks count.
        timed.Dispose();
        Assert.Equal(new[] { 0, 1, 1, 2 }, counts); // the 0.2 over the first period is carried to the next

        var calls = new List<string>();
        // With these settings the first frame spawns at once: the start callback sees the 2 old
        // clones and the spawn callback sees 3.
        var atOnce = new TimedObjectSpawner(a, parent, null, 5f, 2.5f, doImmediatelySpawnInsteadOfStartBelow: true,
            fudgeBeforeSpawningNotAfter: false, onStartSpawnCallback: () => calls.Add("before " + parent.childCount),
            onSpawnCallback: () => calls.Add("after " + parent.childCount));
        Engine.Frame();
        atOnce.Dispose();
        Assert.Equal(new[] { "before 2", "after 3" }, calls);

        var queued = new GameObject("queued").transform;
        // Period 1 with 1.1 frames: A spawns on the first frame, B on the second, and nothing on
        // the third once the queue is empty; a queue that is empty at construction throws.
        var queue = new TimedObjectQueueSpawner(new Queue<GameObject>(new[] { a, b }), queued, null, 1f, 0f, false, true);
        for (int i = 0; i < 3; i++) Engine.Frame(1.1f);
        queue.Dispose();
        Assert.Equal(new[] { "A(Clone)", "B(Clone)" }, queued.Cast<Transform>().Select(t => t.name));
        Assert.Throws<ArgumentException>(() => new TimedObjectQueueSpawner(new Queue<GameObject>(), queued, null, 1f, 0f, false, true));
        Engine.Frame();
    }

    [Fact]
    public void AnAdjacentSpawnerLaysClonesEdgeToEdgeAndAnInputSpawnerClonesForItsPlayerOnB() {
        var belt = new GameObject("belt").transform;
        var adjacent = new AdjacentObjectQueueSpawner(new Queue<GameObject>(new[] { Prefab("Wide", 2f), Prefab("Box") }),
            belt, true, Vector3.right, null);
        Engine.Frame();
        Engine.Frame(); // the first clone still covers the belt's start
        Transform wide = belt.GetChild(0);
        wide.position = new Vector3(1.2f, 0f, 0f);
        Engine.Frame();
        adjacent.Dispose();
        // Wide at 1.2 has its left edge at 0.2, so Box, half a unit on each side, is laid at 0.2 −
        // 0.5 = −0.3, touching it.
        Assert.Equal(new[] { "Wide(Clone) 1.2", "Box(Clone) -0.3" }, belt.Cast<Transform>().Select(t => t.name + " " + t.position.x.ToString("0.0")));

        PlayerProfile first = Game.Instance.CurrentPlayers[0];
        GameObject marked = Prefab("Marked");
        marked.AddComponent<PlayerIndex>();
        var spawned = new GameObject("spawned").transform;
        // Subscribes through the Add and Remove of player zero's B event; the 2 is the playerIndex
        // its clones get, and Backspace reads as B, so only the tap before Dispose spawns.
        var onB = new InputObjectSpawner(first.OnBButtonHit.Add, first.OnBButtonHit.Remove, marked, spawned, null, 2);
        Tap(KeyCode.Backspace);
        onB.Dispose();
        Tap(KeyCode.Backspace);
        Assert.Equal(2, Assert.Single(spawned.Cast<Transform>()).GetComponent<PlayerIndex>().playerIndex);
    }

    [Fact]
    public void MessageOnAwakeSendsItsIdAndMessageThroughTheGamesMessenger() {
        var log = new Receiver();
        Game.Instance.Messenger.Register(log);
        var message = new GameObject("door").AddComponent<MessageOnAwake>();
        // Both fields are set after AddComponent, and by the end of the next frame the registered
        // log holds "id: message".
        FirstScene.Serialize(message, "id", "door");
        FirstScene.Serialize(message, "messageToSend", "opened");
        Engine.Frame();
        Game.Instance.Messenger.Unregister(log);
        Assert.Equal(new[] { "door: opened" }, log.Messages);
    }
}
