/*
 * Drives the Dreams minigame through the shared GameScene fixture. The long test builds the scene
 * by hand, sets every serialized field by reflection, then steps the engine in tenth-second frames
 * through the intro, spawning, play and finish. Two shorter tests check each clone's voice
 * parameter and the two AI input sources. Objects made without a parent go into the built list and
 * are destroyed in Dispose, together with any unparented audio players, followed by one frame so
 * the destruction takes effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using audio;
using core;
using input;
using minigame;
using minigame.common;
using minigame.Dreams;
using player;
using shared;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameScene;

// Dreams as its scene holds it: the host builds the controller with its views, spawner regions and templates, and
// registers the player prefab (a sleeper in the waking view and a self in the dream, each a collider with a proxy).
public class DreamsTests : IClassFixture<GameScene>, IDisposable {
    /// <summary>
    /// Length of a single frame in seconds, the same step Frames uses.
    /// </summary>
    private const float Dt = 0.1f;
    private readonly List<GameObject> built = new List<GameObject>();

    public DreamsTests(GameScene scene) {
        // Runs before every test, because xUnit creates a new instance of the class for each test.
        Game.Instance.ReloadCurrentPlayers(); // Human, AI_Easy, AI_Medium, AI_Hard
    }

    public void Dispose() {
        // Also gathers every UnparentedAudioOnPlay in the scene, since these are found by type
        // rather than through a built root.
        built.AddRange(UnityEngine.Object.FindObjectsOfType<UnparentedAudioOnPlay>().Select(a => a.gameObject));
        built.ForEach(UnityEngine.Object.Destroy);
        // Unity's Destroy takes effect at the end of a frame, so one frame clears the objects
        // before the next test.
        Engine.Frame();
    }

    /// <summary>
    /// Creates an object at a local position under parent and adds the components in order; only
    /// root objects are tracked, because children are destroyed with their root.
    /// </summary>
    private GameObject Make(string name, Vector3 position, Transform parent = null, params Type[] components) {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        foreach (Type type in components) go.AddComponent(type);
        if (parent == null) built.Add(go);
        return go;
    }

    /// <summary>
    /// Spawned nightmares are parented under the region that threw them, so counting the children
    /// counts that region's spawns.
    /// </summary>
    private static int NightmaresIn(Collider region) {
        return region.GetComponentsInChildren<DreamsNightmare>().Length;
    }

    [Fact]
    public void TheIntroEndsTheSpawnersThrowFruitAndNightmaresFasterAndTheHitPlayersAreRankedByHowLongTheySlept() {
        // A fixed seed makes the random spawn periods and throw speeds the same on every run,
        // which the timed checks below depend on.
        core.Random.SetSeed(7);
        var log = new List<string>();
        // Captures every engine log line so that the spawner warning and the results message can
        // be checked.
        Application.LogCallback listen = (text, stack, type) => log.Add(type + ": " + text);
        Application.logMessageReceived += listen;

        var prefab = new GameObject("Player");
        var waking = Make("Waking", Vector3.zero, prefab.transform, typeof(BoxCollider), typeof(CollisionProxy));
        var dreaming = Make("Dreaming", Vector3.zero, prefab.transform, typeof(BoxCollider), typeof(CollisionProxy));
        var dreamsPlayer = prefab.AddComponent<DreamsPlayer>();
        Set(dreamsPlayer, "waking", waking.GetComponent<CollisionProxy>());
        Set(dreamsPlayer, "dreaming", dreaming.GetComponent<CollisionProxy>());
        // Set as a double, 100.0, to match the field it is written to.
        Set(dreamsPlayer, "maxHealth", 100.0);
        Resources.Register("Minigame/Dreams/Player", prefab);

        var root = Make("Dreams", Vector3.zero);
        // the fruit thrown up under the first sleeper, with its chopped halves and sounds, and the nightmare: prefabs
        var fruits = new GameObject("Fruits");
        var fruitObject = Make("Fruit", Vector3.zero, fruits.transform, typeof(BoxCollider), typeof(Rigidbody), typeof(MeshRenderer), typeof(RotateWithOscillation));
        // One empty material slot; the thrown fruit is later checked to carry one of the outside
        // materials there.
        fruitObject.GetComponent<MeshRenderer>().materials = new Material[1];
        var fruit = fruitObject.AddComponent<DreamsFruit>();
        var chopped = Make("Chopped", Vector3.zero, fruitObject.transform);
        Make("Half", Vector3.zero, chopped.transform, typeof(Rigidbody));
        foreach (string sfx in new[] { "sfxOnBounce", "sfxOnBlock" }) {
            var player = Make(sfx, Vector3.zero, fruitObject.transform).AddComponent<UnparentedAudioOnPlay>();
            player.AudioEventPath = "event:/Sfx/Hit";
            Set(fruit, sfx, player);
        }
        Set(fruit, "mainFruitRenderer", fruitObject.GetComponent<MeshRenderer>());
        Set(fruit, "fruitRenderersChopped", new Renderer[0]);
        Set(fruit, "rotator", fruitObject.GetComponent<RotateWithOscillation>());
        Set(fruit, "myRigidbody", fruitObject.GetComponent<Rigidbody>());
        Set(fruit, "chopped", chopped);
        // The Fruits container is registered and used as wakingDodgeBaseObject, rather than the
        // fruit itself.
        Resources.Register("Test/Dreams/Fruits", fruits);
        var nightmare = new GameObject("Nightmare");
        foreach (Type type in new[] { typeof(BoxCollider), typeof(Rigidbody), typeof(MeshRenderer), typeof(DreamsNightmare) }) nightmare.AddComponent(type);
        // A real material is needed because a spawned nightmare's first material must take its
        // region's colour.
        nightmare.GetComponent<MeshRenderer>().materials = new[] { new Material() };
        Resources.Register("Test/Dreams/Nightmare", nightmare);

        // eight regions far out around the dream arena (0, 0, 100), each throwing outwards
        var regions = Enumerable.Range(0, 8).Select(i => {
            // AngleAxis turns right by 45 degrees per index, so the eight regions sit 60 units out
            // from (0, 0, 100) at even angles, and each region's velocity points away from the
            // centre.
            var direction = Quaternion.AngleAxis(45f * i, Vector3.up) * Vector3.right;
            var region = Make("Region " + i, new Vector3(0f, 0f, 100f) + 60f * direction, root.transform, typeof(BoxCollider));
            region.GetComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
            region.GetComponent<BoxCollider>().isTrigger = true;
            return new DreamsController.SpawnerRegion { bounds = region.GetComponent<BoxCollider>(), color = new Color(i / 8f, 0f, 1f, 1f), velocity = direction };
        }).ToArray();

        var canvas = Make("Canvas", Vector3.zero, root.transform, typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        var camera = Make("WakingCamera", new Vector3(0f, 5f, -10f), root.transform, typeof(Camera)).GetComponent<Camera>();
        // Four health bars whose containers start inactive; the intro must switch every container
        // on.
        var bars = Enumerable.Range(0, 4).Select(i => {
            var container = Make("Health " + i, Vector3.zero, canvas.transform);
            container.SetActive(false);
            return Make("Fill", Vector3.zero, container.transform, typeof(Image)).GetComponent<Image>();
        }).ToArray();
        var animators = Enumerable.Range(0, 2).Select(i => Make("Animator " + i, Vector3.zero, root.transform, typeof(Animator)).GetComponent<Animator>()).ToArray();

        // Kept so the thrown fruit's material can be checked against this set.
        var outside = Enumerable.Range(0, 4).Select(i => new Material()).ToArray();
        var controller = root.AddComponent<DreamsController>();
        var fields = new Dictionary<string, object> {
            { "mainCanvas", canvas }, { "dreamContainer", Make("Dream", new Vector3(0f, 0f, 100f), root.transform).transform },
            { "wakingSpawnPositions", Enumerable.Range(0, 4).Select(i => new Vector3(5f * i, 1.4f, 0f)).ToArray() },
            { "dreamSpawnPositions", Enumerable.Range(0, 4).Select(i => new Vector3(8f * i - 12f, 0f, 100f)).ToArray() },
            { "dodgeMeBaseObject", nightmare }, { "wakingDodgeBaseObject", fruits },
            { "fruitWakingMaterials_outside", outside },
            { "fruitWakingMaterials_inside", Enumerable.Range(0, 4).Select(i => new Material()).ToArray() },
            { "spawnerRegions", regions },
            { "timesToActivateSpawners", new List<float> { 10f, 20f, 30f, 40f, 50f } }, // one time too many
            { "treeRustleAnimator", animators[0] }, { "cloudIntroAnimator", animators[1] },
            { "animatorAlerter", root.AddComponent<AnimatorAlerter>() },
            { "screenFadeCover", Make("Fade", Vector3.zero, canvas.transform, typeof(Image)).GetComponent<Image>() },
            { "wakingCamera", camera.transform }, { "wakingCameraPostIntroTarget", Make("Target", new Vector3(0f, 3f, -6f), root.transform).transform },
            { "ambienceSFXPlayers", new AudioPlayer[0] }, { "playerWakingHealthBars", bars },
        };
        // Writes each field by name through GameScene.Set, which searches base classes too.
        foreach (var field in fields) Set(controller, field.Key, field.Value);

        // the scene wakes: a player object each, the computer players driven by their two AIs
        Engine.Frame(Dt);
        IList<PlayerProfile> profiles = Game.Instance.CurrentPlayers;
        DreamsPlayer[] players = root.GetComponentsInChildren<DreamsPlayer>();
        Assert.Equal(4, players.Length);
        Assert.IsType<InputSourceHuman>(profiles[0].inputSource);
        Assert.All(profiles.Skip(1), p => Assert.IsType<InputMultiSource>(p.inputSource));
        // Each player's dream collider is the target that nightmares are dropped on later.
        Transform[] dreamers = players.Select(p => p.GetComponentsInChildren<CollisionProxy>().First(c => c.gameObject.name == "Dreaming").transform).ToArray();

        // the intro fades in, moves the camera, shows the health bars and plays the clouds
        Frames(5.5f);
        // After 5.5 s the camera is orthographic and the cloud animator's Play flag is set.
        Assert.True(camera.orthographic && animators[1].GetBool("Play"));
        Assert.All(bars, b => Assert.True(b.transform.parent.gameObject.activeSelf));
        // Raises by hand the animation event that ends the intro and starts the spawners.
        root.GetComponent<AnimatorAlerter>().Alert("Intro ended");
        // Eight regions with four active at the start leaves four extra spawners against five
        // activation times, which triggers this warning.
        Assert.Contains("Warning: The number of spawner activation times doesn't match the number of extra spawners.", log);
        Assert.Equal(new[] { "Snoozy Smoothies", "Awake: press A to catch the fruit as it falls." },
            canvas.GetComponentsInChildren<Text>().Select(t => t.text).Take(2));

        // the spawners start at once: a nightmare from each side region, in its colour, and a fruit thrown up that
        // bounces off the sleeper above it and hurts it
        Engine.Frame(Dt);
        Assert.True(animators[0].GetBool("Play"));
        // Regions 0 to 3 each throw one nightmare at once; regions 4 to 7 throw nothing yet.
        for (int i = 0; i < 8; i++) Assert.Equal(i < 4 ? 1 : 0, NightmaresIn(regions[i].bounds));
        var first = regions[1].bounds.GetComponentInChildren<DreamsNightmare>();
        // A nightmare's velocity is three times its region's direction, and it starts inside the
        // region's box.
        Assert.Equal(3f * regions[1].velocity, first.GetComponent<Rigidbody>().velocity);
        Assert.Equal(regions[1].color, first.GetComponent<MeshRenderer>().materials[0].color);
        Assert.True(regions[1].bounds.bounds.Contains(first.transform.position));
        var thrown = root.GetComponentInChildren<DreamsFruit>().GetComponent<Rigidbody>();
        // The fruit is thrown upward at a speed of either 2 or 3.
        Assert.Contains(thrown.velocity.y, new[] { 2f, 3f });
        Assert.Contains(thrown.GetComponent<MeshRenderer>().materials[0], outside);
        Frames(0.5f);
        // Half a second later the first sleeper's bar reads 0.95, meaning 5 of 100 health was lost
        // when the fruit hit.
        Assert.Equal(0.95f, bars[0].fillAmount, 3);
        // After bouncing off the sleeper the fruit moves toward negative z.
        Assert.True(thrown.velocity.z < 0f);
        // The shortest nightmare period is 2 − 0.8 = 1.2 s, so at 1.1 s no region has thrown a
        // second one.
        Frames(0.5f); // 1.1 s in: the nightmare period is 2 ± 0.8
        Assert.All(regions.Take(4), r => Assert.Equal(1, NightmaresIn(r.bounds)));
        // The shortest fruit period is 2.5 s, so one fruit is still all there is.
        Assert.Single(root.GetComponentsInChildren<DreamsFruit>()); // the fruit period is 5 ± 2.5
        Frames(2f);
        // At 3.1 s the longest nightmare period, 2.8 s, has passed, so each active region has
        // thrown at least twice.
        Assert.All(regions.Take(4), r => Assert.True(NightmaresIn(r.bounds) >= 2));

        // instructions for 6 s, then ready, go: the game starts and its time runs
        Frames(4.2f);
        Assert.Equal("Go!", canvas.GetComponentsInChildren<Text>().Single().text);
        // the first sleeper swats the next fruit as it comes: blocked, it is chopped and goes
        DreamsFruit swatted = null;
        // Runs up to 105 frames, or 10.5 s. fruitCount is read once, so the first fruit beyond the
        // starting count is the one swatted.
        for (int fruitCount = root.GetComponentsInChildren<DreamsFruit>().Length, i = 0; i < 105; i++) {
            Engine.Frame(Dt);
            // Space is released every frame and pressed only on the frame the new fruit appears,
            // so the press lasts exactly one frame.
            Input.SetKey(KeyCode.Space, false);
            DreamsFruit[] all = root.GetComponentsInChildren<DreamsFruit>();
            if (swatted == null && all.Length > fruitCount) {
                swatted = all.Last();
                Input.SetKey(KeyCode.Space, true);
            }
        }
        // Once blocked, the swatted fruit ends at z 10 with its main renderer hidden.
        Assert.Equal(10f, swatted.transform.position.z);
        Assert.False(swatted.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(5, regions.Count(r => NightmaresIn(r.bounds) > 0)); // one more region after 10 s of game
        // The waking spawner's period has dropped from 5 s to 4.25 s.
        Assert.Equal(4.25f, Get<TimedObjectSpawner>(controller, "wakingSpawner").spawnPeriod, 3);

        // nightmares reach the dreamers: the third first, the first a second later, the others together
        void Hit(params int[] hit) {
            // Drops copies of the nightmare prefab at each target's position, runs one frame for
            // the collisions, then removes the copies; each player hit has its dreamer switched
            // off.
            var shots = hit.Select(i => UnityEngine.Object.Instantiate(nightmare, dreamers[i].position, Quaternion.identity, null)).ToList();
            Engine.Frame(Dt);
            shots.ForEach(UnityEngine.Object.Destroy);
            Assert.All(hit, i => Assert.False(dreamers[i].gameObject.activeSelf));
        }
        Hit(2);
        Frames(1f);
        Hit(0);
        Frames(1f);
        Hit(1, 3);
        // Waits for the finish after the last two players are hit together.
        Frames(2.2f);
        Assert.True(animators[1].GetBool("Finish"));
        // Indexed by player: player 2, hit first, gets 3; player 0, hit a second later, gets 2;
        // players 1 and 3, hit together last, share 0.
        Assert.Equal(new List<int> { 2, 0, 3, 0 }, Get<RankByFinish>(controller, "rankByFinish").playerRankings);
        // At the finish the canvas renders in front of the waking camera at a plane distance of 6.
        Assert.Equal((RenderMode.ScreenSpaceCamera, camera, 6f), (canvas.renderMode, canvas.worldCamera, canvas.planeDistance));
        Assert.Contains(log, l => l.StartsWith("Log: Snoozy Smoothies results:\n  player 2 finished at "));
        Frames(5.2f);
        // Once the results have passed, the computer players' input sources are cleared to null.
        Assert.All(profiles.Skip(1), p => Assert.Null(p.inputSource));
        Application.logMessageReceived -= listen;
    }

    [Fact]
    public void EachCloneOfThePlayerPrefabVoicesItsOwnWinOrLoss() {
        var prefab = new GameObject("Voiced");
        var voice = prefab.AddComponent<AudioPlayer>();
        voice.AudioEventPath = "event:/Voice/Character";
        // Names the event parameter that the player writes its voice index into.
        Set(voice, "audioEventParams", new List<string> { "Voice Index" });
        Set(prefab.AddComponent<DreamsPlayer>(), "sfxCharacterVoice", voice);
        // Two clones of one prefab, each initialized with its own profile, must keep separate
        // audio event instances.
        DreamsPlayer[] players = Game.Instance.CurrentPlayers.Take(2).Select(p => {
            var player = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity, null).GetComponent<DreamsPlayer>();
            built.Add(player.gameObject);
            player.Initialize(p);
            return player;
        }).ToArray();
        // One frame so the players start up before the game outcome is set.
        Engine.Frame(Dt);
        players[0].OnGameWin(false);
        players[1].OnGameLose();
        // The winner's instance reads 1 and the loser's reads 2.
        Assert.Equal(new[] { 1f, 2f }, players.Select(p => Parameter(Instance(p.GetComponent<AudioPlayer>()), "Voice Index")));
    }

    [Fact]
    public void TheWakingAIHoldsAWhileFruitIsInItsBoxAndTheDreamingAIFleesNightmaresAndPushesOffWalls() {
        var profile = new PlayerProfile(0);
        profile.SetInputSource(null, PlayerProfile.PlayerType.AI_Hard);
        var dreamer = Make("Dreamer", new Vector3(50f, 0f, 50f));
        var multi = new InputMultiSource();
        // The waking AI's detector is a child of a sleeper at (50, 0, 0); the dreaming AI's
        // detector follows the dreamer at (50, 0, 50), which is also given as its start position.
        var waking = new DreamsAI_Waking(profile, Make("AIDetector", Vector3.zero, Make("Sleeper", new Vector3(50f, 0f, 0f)).transform));
        var dreaming = new DreamsAI_Dreaming(profile, Make("AIDetector", Vector3.zero, dreamer.transform), dreamer.transform.position);
        // The A button comes from the waking AI, and both movement axes come from the dreaming AI.
        multi.AddIAHit(waking);
        multi.AddIAReleased(waking);
        multi.AddIHorizontal(dreaming);
        multi.AddIVertical(dreaming);
        profile.SetInputSource(multi, PlayerProfile.PlayerType.AI_Hard);
        // Steps one frame at a time and records whether A was hit and whether it was released on
        // each frame.
        List<(bool, bool)> Presses(int frames) {
            return Enumerable.Range(0, frames).Select(i => { Engine.Frame(Dt); return (multi.IsAButtonHit(), multi.IsAButtonReleased()); }).ToList();
        }

        // a fruit in the box: A goes down within the hard AI's quarter second, and stays down
        var fruit = Make("Fruit", new Vector3(50f, 1f, 0f), null, typeof(BoxCollider), typeof(Rigidbody), typeof(DreamsFruit));
        // Over 0.6 s exactly one frame reports A hit; holding the button down gives no further
        // hits.
        Assert.Equal(1, Presses(6).Count(p => p.Item1));
        // undisposed by mistake while running: it still updates once a frame, so one dispose stops it
        multi.Undispose();
        // After this Dispose the source reports nothing, even though the fruit leaves the box and
        // would otherwise release A.
        multi.Dispose();
        fruit.transform.position = new Vector3(50f, 100f, 0f);
        Assert.DoesNotContain(Presses(2), p => p.Item1 || p.Item2);
        multi.Undispose();
        // Once undisposed, the release caused by the fruit leaving is reported on the first frame
        // and not repeated.
        Assert.Equal(new[] { (false, true), (false, false) }, Presses(2));
        // a fruit destroyed in the box lets A go
        fruit.transform.position = new Vector3(50f, 1f, 0f);
        Presses(4);
        UnityEngine.Object.Destroy(fruit);
        // Destroying the fruit while it is in the box releases A within three frames.
        Assert.Contains((false, true), Presses(3));

        // a nightmare 2 to the right: away to the left, by 1 / 2^1.2, give or take the hard AI's 0.1 wobble
        var nightmare = Make("Nightmare", new Vector3(52f, 0f, 50f), null, typeof(BoxCollider), typeof(Rigidbody), typeof(DreamsNightmare));
        Presses(2);
        // 2^1.2 is about 2.3, so the push is about −0.435, and the band allows for the 0.1 wobble.
        Assert.InRange(multi.GetHorizontalInput(), -0.55f, -0.3f);
        Assert.InRange(multi.GetVerticalInput(), -0.15f, 0.15f);
        // a second one destroyed 2 ahead of it is fled no more
        var gone = Make("Nightmare", new Vector3(50f, 0f, 52f), null, typeof(BoxCollider), typeof(Rigidbody), typeof(DreamsNightmare));
        Presses(2);
        UnityEngine.Object.Destroy(gone);
        Presses(2);
        // With the second nightmare destroyed, the vertical input returns to near zero.
        Assert.InRange(multi.GetVerticalInput(), -0.15f, 0.15f);

        // far right of the arena: back left at full input, until a wall there pushes it off
        nightmare.transform.position = new Vector3(0f, 0f, -100f);
        dreamer.transform.position = new Vector3(70f, 0f, 50f);
        Presses(2);
        Assert.True(multi.GetHorizontalInput() < -0.85f);
        // A thin wall tagged WallTag just left of the dreamer cancels the pull back, bringing
        // horizontal input near zero.
        var wall = Make("Wall", new Vector3(69.5f, 0f, 50f), null, typeof(BoxCollider), typeof(WallTag));
        wall.GetComponent<BoxCollider>().size = new Vector3(0.2f, 5f, 20f);
        Presses(1);
        Assert.InRange(multi.GetHorizontalInput(), -0.2f, 0.2f);
        // Disposes the profile so its input source stops updating after the test.
        profile.Dispose();
    }
}
