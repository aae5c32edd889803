using System;
using System.Collections.Generic;
using input;
using input.ai;
using minigame.BalloonBrouhaha;
using player;
using UnityEngine;
using Xunit;
using Press = input.ai.PressButtonsOverTime.InputState;

// The AI input framework: state machines given to a player as its input source, run by the game's Updater.
public class AiInputTests : IClassFixture<GameScene>, IDisposable {
    private const float Dt = 0.25f;
    private readonly PlayerProfile player = new PlayerProfile(0);
    private readonly Transform mover = new GameObject("AI mover").transform;

    public AiInputTests(GameScene scene) {
    }

    public void Dispose() {
        player.Dispose();
        UnityEngine.Object.Destroy(mover.gameObject);
        time.Time.SetPaused(false);
        Engine.Frame();
    }

    private IInputSource Input { get { return player.inputSource; } }

    /// <summary>The states go in bottom first; the machine is the player's input and the minigame runs.</summary>
    private StateMachine Run(params State[] statesFilo) {
        var machine = new StateMachine(statesFilo, player, PlayerProfile.PlayerType.AI_Hard);
        player.SetInputSource(machine, PlayerProfile.PlayerType.AI_Hard);
        machine.OnMinigameStart();
        return machine;
    }

    /// <summary>A frame in which the mover goes one unit per full input along x (horizontal) and z (vertical).</summary>
    private void Step() {
        Engine.Frame(Dt);
        mover.position += new Vector3(Input.GetHorizontalInput(), 0f, Input.GetVerticalInput());
    }

    [Fact]
    public void PressButtonsOverTimePressesAndReleasesOnTimeOnceTheMinigameStartsAndAfterAnUndispose() {
        var machine = new StateMachine(new State[] { new DoNothing(),
            new PressButtonsOverTime(null, new Press(0.5f, true, false), new Press(0.5f, false, true), new Press(0.25f, false, false)) },
            player, PlayerProfile.PlayerType.AI_Easy);
        player.SetInputSource(machine, PlayerProfile.PlayerType.AI_Easy);
        for (int i = 0; i < 4; i++) Engine.Frame(Dt);
        Assert.False(Input.IsAButtonHit()); // idle until the minigame starts

        machine.OnMinigameStart();
        Engine.Frame(Dt);
        // disposed twice by mistake: the second does nothing, and the undispose resumes where it stopped
        machine.Dispose();
        machine.Dispose();
        Engine.Frame(Dt);
        machine.Undispose();
        Assert.False(Input.IsAButtonHit());
        Engine.Frame(Dt);
        Assert.True(Input.IsAButtonHit());
        Engine.Frame(Dt);
        Assert.False(Input.IsAButtonReleased()); // held for half a second
        Engine.Frame(Dt);
        Assert.Equal((false, true, true), (Input.IsAButtonHit(), Input.IsAButtonReleased(), Input.IsBButtonHit()));
        Engine.Frame(Dt);
        Assert.True(Input.IsBButtonReleased());
        machine.OnMinigameEnd();

        // a machine whose last state finishes waits with an empty stack
        Run(new PressButtonsOverTime(null, new Press(Dt, true, false)));
        Assert.DoesNotContain(GameScene.Exceptions(() => { for (int i = 0; i < 3; i++) Engine.Frame(Dt); }), e => e.Contains(nameof(StateMachine)));
    }

    [Fact]
    public void InputThenWaitForConditionSendsItsInputsAgainAfterItsRetryTimeUntilTheConditionHoldsThenARandomDelayWaits() {
        bool ready = false;
        Run(new DoNothing(), new PressButtonsOverTime(null, new Press(0f, false, true), new Press(1f, false, false)), new RandomDelay(0.5f, 0.5f),
            new InputThenWaitForCondition(() => ready, 1f, new InputThenWaitForCondition.InputState(true, false, 0.5f, 0f),
                new InputThenWaitForCondition.InputState(false, false, 0f, -1f)));
        var seen = new List<(bool, float, float)>();
        for (int i = 0; i < 5; i++) {
            Engine.Frame(Dt);
            seen.Add((Input.IsAButtonHit(), Input.GetHorizontalInput(), Input.GetVerticalInput()));
        }
        Assert.Equal(new[] { (true, 0.5f, 0f), (false, 0f, -1f), (false, 0f, 0f), (false, 0f, 0f), (true, 0.5f, 0f) }, seen);

        ready = true;
        var bHits = new List<bool>();
        for (int i = 0; i < 6; i++) {
            Engine.Frame(Dt);
            bHits.Add(Input.IsBButtonHit());
        }
        // the list's last input, the condition, more than half a second's delay, then the next state
        Assert.Equal(new[] { false, false, false, false, false, true }, bHits);
    }

    [Fact]
    public void TravelAtLeastDistanceMovesAlongItsDirectionUntilTheDistanceIsCoveredThenHandsOn() {
        var done = new List<Vector3>();
        // the direction is not a unit vector: the state normalizes it
        Run(new DoNothing(), new TravelAtLeastDistance(() => new PressButtonsOverTime(null, new Press(0f, true, false), new Press(1f, false, false)),
            mover, new Vector3(0f, 0f, 3f), 2f, s => done.Add(mover.position), 0.5f, Vector3.right, Vector3.forward));
        Step();
        Assert.Equal((0f, 0.5f), (Input.GetHorizontalInput(), Input.GetVerticalInput()));
        for (int i = 0; i < 4; i++) Step();
        Assert.Equal(new[] { new Vector3(0f, 0f, 2f) }, done);
        Assert.Equal(0f, Input.GetVerticalInput());
        Step();
        Assert.True(Input.IsAButtonHit()); // the next state runs
    }

    [Fact]
    public void StayAimedAtTurnsToItsTargetPressesAOnItAndHandsOnWhenTheTargetIsGone() {
        Transform target = new GameObject("AI target").transform;
        target.position = new Vector3(5f, 0f, 0f);
        Run(new DoNothing(), new StayAimedAt(() => new PressButtonsOverTime(null, new Press(0f, false, true), new Press(1f, false, false)),
            () => mover.forward, () => target.position - mover.position, Vector3.up, 5f, 90f, false, true, StayAimedAt.PushAOnTarget));
        var hits = new List<bool>();
        for (int i = 0; i < 6; i++) {
            Engine.Frame(Dt);
            hits.Add(Input.IsAButtonHit());
            mover.rotation = Quaternion.AngleAxis(Input.GetHorizontalInput() * 90f * Dt, Vector3.up) * mover.rotation;
        }
        Assert.Equal(new[] { false, false, false, false, true, false }, hits);
        Assert.True(Vector3.Angle(mover.forward, Vector3.right) < 5f);

        // the target moves ahead to the left: it turns back to it
        target.position = new Vector3(-5f, 0f, 5f);
        Engine.Frame(Dt);
        Assert.Equal(-1f, Input.GetHorizontalInput());

        // a target that is gone makes a getter throw: the state ends and the next one runs
        UnityEngine.Object.Destroy(target.gameObject);
        target = null;
        Engine.Frame(Dt);
        Engine.Frame(Dt);
        Assert.True(Input.IsBButtonHit());
    }

    [Fact]
    public void GoToPosAndDoThingSteersToTheTargetAndDoesTheThingOnceItStaysThere() {
        int things = 0;
        // the target is higher than the mover can go: only the distance along the move axes counts
        var go = new GoToPosAndDoThing(() => new PressButtonsOverTime(null, new Press(0f, true, false), new Press(1f, false, false)),
            mover, null, new Vector3(2f, 3f, 0f), 0.3f, s => things++, 1f, direction: Vector3.right, facing: Vector3.forward, null, 0f) {
            NumSuccessesRequired = 2
        };
        Run(new DoNothing(), go);
        Step();
        Assert.Equal((1f, 0f), (Input.GetHorizontalInput(), Input.GetVerticalInput()));
        Step();
        Step();
        Assert.Equal((0f, 0), (Input.GetHorizontalInput(), things)); // there, waiting for a second update
        Step();
        Assert.Equal(1, things);
        Step();
        Assert.True(Input.IsAButtonHit());
    }

    [Fact]
    public void OrderedStatefulRunsTheFirstHeuristicThatHoldsAndLetsOnlyAnEarlierOneTakeOver() {
        bool wantsB = false;
        int plans = 0;
        var heuristics = new List<OrderedStateful.Heuristic> {
            new OrderedStateful.Heuristic(() => wantsB, () => {
                wantsB = false;
                return new List<State> { new PressButtonsOverTime(null, new Press(0f, false, true), new Press(Dt, false, false)) };
            }),
            // its first plan is empty: the machine does nothing and plans again
            new OrderedStateful.Heuristic(() => true, () => plans++ == 0 ? new List<State>()
                : new List<State> { new PressButtonsOverTime(null, new Press(0f, true, false), new Press(10f, false, false)) }),
        };
        var machine = new OrderedStateful(player, PlayerProfile.PlayerType.AI_Hard, heuristics);
        player.SetInputSource(machine, PlayerProfile.PlayerType.AI_Hard);
        machine.OnMinigameStart();
        Engine.Frame(Dt);
        Engine.Frame(Dt);
        Engine.Frame(Dt);
        Assert.True(Input.IsAButtonHit());
        Assert.Equal(2, plans);
        Engine.Frame(Dt);
        Assert.Equal(2, plans); // a plan running is not replanned by itself

        wantsB = true;
        Engine.Frame(Dt);
        Engine.Frame(Dt);
        Assert.True(Input.IsBButtonHit());
        Engine.Frame(Dt);
        Engine.Frame(Dt);
        Assert.Equal(3, plans); // B's plan over, the heuristics compete again
        Engine.Frame(Dt);
        Assert.True(Input.IsAButtonHit());
    }

    [Fact]
    public void WaitThenAPressesAAfterItsWaitEvenWhilePausedAndStopsOnceDisposed() {
        var wait = new WaitThenA(new DoNothing(), player, PlayerProfile.PlayerType.AI_Medium, 0.6f);
        player.SetInputSource(wait, PlayerProfile.PlayerType.AI_Medium);
        time.Time.SetPaused(true);
        var hits = new List<bool>();
        for (int i = 0; i < 5; i++) {
            Engine.Frame(Dt);
            hits.Add(Input.IsAButtonHit());
        }
        Assert.Equal(new[] { false, false, true, false, false }, hits);

        // the player is given another source: the old one is disposed and presses no more
        player.SetInputSource(new DoNothing(), PlayerProfile.PlayerType.AI_Medium);
        Engine.Frame(Dt); // when its wait would run out
        Assert.False(wait.IsAButtonHit());
    }

    [Fact]
    public void TheBalloonBrouhahaAIAlternatesAAndBAtThePumpsEnds() {
        float pumpA = -0.1f, pumpB = 0.5f; // A pumped past its bottom counts as at it
        Run(new BalloonBrouhahaAI(() => pumpA, () => pumpB, PlayerProfile.PlayerType.AI_Medium));
        var inputs = new List<string>();
        foreach (var (a, b) in new[] { (-0.1f, 0.5f), (0f, 1f), (1f, 0.5f), (0.5f, 0f) }) {
            pumpA = a;
            pumpB = b;
            Engine.Frame(Dt); // longer than Medium's expected delay: it acts at once
            inputs.Add((Input.IsAButtonHit() ? "A" : "") + (Input.IsAButtonReleased() ? "a" : "")
                + (Input.IsBButtonHit() ? "B" : "") + (Input.IsBButtonReleased() ? "b" : ""));
        }
        // A stays held on the second frame although the pump is at its end: at most one toggle per 0.2 s
        Assert.Equal(new[] { "A", "B", "a", "b" }, inputs);
    }

    [Fact]
    public void TheRaycasterCountsWhatItsRaysHitAndSteersAwayFromTheBad() {
        mover.position = new Vector3(100f, 50f, 100f); // away from the other tests' objects
        var good = new GameObject("good");
        good.AddComponent<BoxCollider>();
        good.transform.position = mover.position + new Vector3(0f, 0f, 4f);
        var bad = new GameObject("bad");
        bad.AddComponent<BoxCollider>();
        bad.transform.position = mover.position + new Vector3(4f, 0f, 0f);
        Engine.Frame();
        var raycaster = new Raycaster(mover, g => g == good, g => g == bad);
        raycaster.AddRays(Vector3.zero, Vector3.forward, Vector3.up, 1, 90f, 10f);

        Assert.True(raycaster.Evaluate(out GameObject[] seen)); // one each: a tie counts as good
        Assert.Equal(new[] { good }, seen);
        Vector3 away = raycaster.Evaluate(Vector3.forward, 1f, 1f);
        Assert.True((new Vector3(-1f, 0f, 2f) - away).magnitude < 1e-4f, away.ToString());

        UnityEngine.Object.Destroy(good);
        Engine.Frame();
        Assert.False(raycaster.Evaluate(out seen));
        Assert.Equal(new[] { bad }, seen);
        UnityEngine.Object.Destroy(bad);
        Engine.Frame();
        Assert.Null(raycaster.Evaluate(out seen)); // nothing hit at all

        // a ray set off to one side turns with the object: 2 to its right, facing +x, is 2 towards -z
        mover.rotation = Quaternion.AngleAxis(90f, Vector3.up);
        good = new GameObject("good");
        good.AddComponent<BoxCollider>();
        good.transform.position = mover.position + new Vector3(4f, 0f, -2f);
        Engine.Frame();
        var side = new Raycaster(mover, g => g == good, null);
        side.AddRay(new Vector3(2f, 0f, 0f), Vector3.forward, 10f);
        Assert.True(side.Evaluate(out seen));
        UnityEngine.Object.Destroy(good);
    }
}
