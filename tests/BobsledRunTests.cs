/*
 * Builds Bobsled Run's track and sleds the way the scene would, then drives them with Engine.Frame
 * and simulated key input. The constructor registers seven segment prefabs under Resources and
 * only then initializes BobsledRunTrackBuilder, so that every test can ask it for composite
 * tracks. Sled attaches every component and private reference the player script uses, then
 * initializes it for a profile. Objects made per test go in built for Dispose, which also releases
 * the right arrow key. Each segment holds one checkpoint, so checkpoint indices count segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using audio;
using core;
using minigame;
using minigame.BobsledRunGame;
using player;
using shared;
using shared.initialize;
using shared.move;
using UnityEngine;
using Xunit;
using static GameScene;

// Bobsled Run as its scene holds it: the host registers the track's segment prefabs (straight pieces 20 long, each with
// ground, a kill plane below, an AI node, a checkpoint trigger and background props) and builds the players' sleds.
public class BobsledRunTests : IClassFixture<GameScene>, IDisposable {
    /// <summary>
    /// The five middle segment names; a track draws four distinct ones from these.
    /// </summary>
    private static readonly string[] Middles = { "Straight", "LeftTurn", "RightTurn", "Jump", "Chicane" };
    /// <summary>
    /// Tracks, sleds and cameras to destroy after each test.
    /// </summary>
    private readonly List<GameObject> built = new List<GameObject>();

    // The character model the scene brings in for the player: a prefab of the host's.
    private class Model : MonoBehaviour, IInitializeWithPlayerProfile {
        public void Initialize(PlayerProfile playerProfile) { }
    }

    /// <summary>
    /// Every segment is the same straight piece 20 long. Its ground spans z 0 to 20 with its top at
    /// y 0.1, over a trigger kill plane at y -10. It has one AI node at z 10, one checkpoint
    /// trigger at z 1, two props, and an end point at z 20 where the next segment starts.
    /// </summary>
    public BobsledRunTests(GameScene scene) {
        Game.Instance.ReloadCurrentPlayers();
        foreach (string name in Middles.Concat(new[] { "Start", "End" })) {
            var root = new GameObject(name);
            Child(root, "Ground", new Vector3(0f, -0.4f, 10f), typeof(BoxCollider), typeof(GroundTag)).GetComponent<BoxCollider>().size = new Vector3(100f, 1f, 20f);
            var kill = Child(root, "KillPlane", new Vector3(0f, -10f, 10f), typeof(BoxCollider), typeof(CollisionProxy)).GetComponent<BoxCollider>();
            kill.size = new Vector3(400f, 1f, 20f);
            kill.isTrigger = true;
            var node = Child(Child(root, "AINodes", Vector3.zero, typeof(BobsledRunAINodeContainer)), "Node", new Vector3(0f, 0f, 10f), typeof(BobsledRunAINode));
            var checkpoint = Child(Child(root, "Checkpoints", Vector3.zero, typeof(BobsledRunCheckpointContainer)), "Checkpoint", new Vector3(0f, 0.5f, 1f), typeof(BobsledRunCheckpoint), typeof(BoxCollider));
            checkpoint.GetComponent<BoxCollider>().size = new Vector3(100f, 2f, 0.5f);
            checkpoint.GetComponent<BoxCollider>().isTrigger = true;
            if (name == "Jump") {
                // already linked in the prefab: the builder keeps it
                checkpoint.GetComponent<BobsledRunCheckpoint>().NextAINode = node.GetComponent<BobsledRunAINode>();
            }
            var background = Child(root, "Background", Vector3.zero, typeof(BobsledRunBackgroundContainer));
            // Keeping half of the two props leaves one per segment.
            Set(background.GetComponent<BobsledRunBackgroundContainer>(), "fractionOfAssetsToKeep", 0.5f);
            Child(background, "Tree", new Vector3(8f, 0f, 5f));
            Child(background, "Rock", new Vector3(-8f, 0f, 5f));
            Child(root, "EndPoint", new Vector3(0f, 0f, 20f), typeof(BobsledRunSegmentEndPoint));
            // Each root is registered as a prefab under its segment's name.
            Resources.Register("Minigame/BobsledRunGame/Segments/" + name, root);
        }
        // Runs only after all seven prefabs are registered.
        BobsledRunTrackBuilder.Initialize();
    }

    /// <summary>
    /// Releases the arrow key that a failed steering test may leave held, then destroys the built
    /// objects and runs a frame so the destruction applies.
    /// </summary>
    public void Dispose() {
        Input.SetKey(KeyCode.RightArrow, false);
        built.ForEach(UnityEngine.Object.Destroy);
        Engine.Frame();
    }

    /// <summary>
    /// Parents without keeping the world position, so localPosition places the child relative to
    /// its parent; then adds each component type.
    /// </summary>
    private static GameObject Child(GameObject parent, string name, Vector3 localPosition, params Type[] components) {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        foreach (Type type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// Runs default-length frames until their total reaches seconds, so a partial last frame rounds
    /// up to a whole one.
    /// </summary>
    private static void Frames(float seconds) {
        for (float t = 0f; t < seconds; t += Engine.DefaultFrameTime) Engine.Frame();
    }

    /// <summary>
    /// Keeps the parent of the first segment for Dispose to destroy.
    /// </summary>
    private GameObject[] Track(RespawnToCheckpoints respawn) {
        GameObject[] track = BobsledRunTrackBuilder.GetCompositeTrackObject(respawn);
        built.Add(track[0].transform.parent.gameObject);
        return track;
    }

    /// <summary>
    /// World position of the segment's single checkpoint, used as a start point.
    /// </summary>
    private static Vector3 CheckpointOf(GameObject segment) {
        return segment.GetComponentInChildren<BobsledRunCheckpoint>().transform.position;
    }

    /// <summary>A sled as the scene holds it, set up for its player.</summary>
    private BobsledRunPlayer Sled(PlayerProfile profile, Vector3 position) {
        var sled = new GameObject("Sled");
        built.Add(sled);
        sled.transform.position = position;
        sled.AddComponent<Rigidbody>().drag = 0.12f;
        sled.AddComponent<MeshCollider>();
        sled.AddComponent<SkinnedMeshRenderer>();
        var player = sled.AddComponent<BobsledRunPlayer>();
        sled.AddComponent<PropelForward>();
        sled.AddComponent<Steer>();
        sled.AddComponent<TrackHighestCollidedCheckpoint>();
        var particles = sled.AddComponent<BobsledRunPlayerParticles>();
        Set(particles, "playerRigidbody", sled.GetComponent<Rigidbody>());
        Set(particles, "myParticleSystem", Child(sled, "Trail", Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
        Set(player, "penguinAnimator", Child(Child(sled, "Body", Vector3.zero), "Penguin", Vector3.zero, typeof(Animator)).GetComponent<Animator>());
        var model = Child(sled, "Model", Vector3.zero, typeof(Model), typeof(Projector));
        Child(model, "Head", Vector3.zero, typeof(Animator), typeof(AnimatorAlerter), typeof(PlayerFaceAnimator));
        // The model reaches the player through a container whose private target is the Model
        // component, which takes the profile.
        var container = new IInitializeWithPlayerProfileContainer();
        Set(container, "target", model.GetComponent<Model>());
        Set(player, "addPlayerObject", container);
        var camera = new GameObject("Camera");
        built.Add(camera);
        Set(player, "myCamera", camera.AddComponent<Camera>());
        Set(player, "cameraDriftyTrack", camera.AddComponent<CameraDriftyTrack>());
        Set(camera.GetComponent<CameraDriftyTrack>(), "target", sled.transform);
        Set(player, "introCameraTarget", Child(sled, "IntroCamera", new Vector3(0f, 3f, -8f)).transform);
        Set(player, "cameraPositionAfterFinishLine", Child(sled, "FinishCamera", new Vector3(0f, 2f, 6f)).transform);
        Set(player, "audioSourceContainer", Child(sled, "Audio", new Vector3(1f, 1f, 0f)).transform);
        var voice = sled.AddComponent<AudioPlayer>();
        voice.AudioEventPath = "event:/Voice/Character";
        Set(voice, "audioEventParams", new List<string> { "Voice Index" });
        Set(player, "sfxCharacterVoice", voice);
        // One frame with every component attached comes before Initialize(profile).
        Engine.Frame();
        player.Initialize(profile);
        return player;
    }

    [Fact]
    public void TheTrackIsTheStartFourDistinctShuffledMiddlesAndTheEndJoinedAtTheirEndPointsWithAINodesAndCheckpointsStitched() {
        var respawn = new GameObject("Respawn").AddComponent<RespawnToCheckpoints>();
        built.Add(respawn.gameObject);
        GameObject[] track = Track(respawn);

        // Six segments: Start, four middles, End.
        Assert.Equal("Start(Clone)", track[0].name);
        Assert.Equal("End(Clone)", track[5].name);
        string[] middles = track.Skip(1).Take(4).Select(s => s.name.Replace("(Clone)", "")).ToArray();
        Assert.Equal(4, middles.Distinct().Count());
        Assert.Subset(new HashSet<string>(Middles), new HashSet<string>(middles));
        // Each segment's end point sits on the next segment's origin, and its last AI node leads
        // to the next segment's first node. Its last checkpoint points at that same node, except
        // Jump's, which keeps the link to its own node set in the prefab.
        for (int i = 0; i < 5; i++) {
            Assert.True((track[i].GetComponentInChildren<BobsledRunSegmentEndPoint>().transform.position - track[i + 1].transform.position).magnitude < 1e-4f);
            BobsledRunAINode next = track[i + 1].GetComponentInChildren<BobsledRunAINodeContainer>().FirstNode;
            Assert.Same(next, track[i].GetComponentInChildren<BobsledRunAINodeContainer>().LastNode.GetNextNode(PlayerProfile.PlayerType.AI_Easy));
            BobsledRunAINode own = track[i].GetComponentInChildren<BobsledRunAINode>();
            Assert.Same(track[i].name == "Jump(Clone)" ? own : next, track[i].GetComponentInChildren<BobsledRunCheckpointContainer>().LastCheckpoint.NextAINode);
            // half of the two background props kept
            Assert.Single(track[i].GetComponentsInChildren<Transform>().Where(t => t.name == "Tree" || t.name == "Rock"));
        }

        // Four more tracks must give at least one other order of middles, which shows the draw is
        // shuffled.
        var orders = new HashSet<string> { string.Join(",", middles) };
        for (int i = 0; i < 4; i++) orders.Add(string.Join(",", Track(respawn).Skip(1).Take(4).Select(s => s.name)));
        Assert.True(orders.Count > 1);
    }

    [Fact]
    public void ASledSteersFromItsInputRespawnsAtItsLastCheckpointAfterTheKillPlaneAndBrakesByItsRankAtTheFinish() {
        var respawn = new GameObject("Respawn").AddComponent<RespawnToCheckpoints>();
        built.Add(respawn.gameObject);
        GameObject[] track = Track(respawn);
        // The sled starts at the first segment's checkpoint, 0.5 up.
        BobsledRunPlayer player = Sled(Game.Instance.CurrentPlayers[0], CheckpointOf(track[0]));
        var body = player.GetComponent<Rigidbody>();
        var propel = player.GetComponent<PropelForward>();
        Assert.Equal(new Rect(0f, 0.5f, 0.5f, 0.5f), player.MyCamera.rect); // player 0: the top-left quarter

        // the intro camera flies to its target and hands over to the drifty camera
        player.StartCoroutine(player.DoIntroCamera());
        // Two seconds cover the intro flight, which ends at a field of view of 90 with drifty
        // tracking turned on.
        Frames(2f);
        Assert.Equal(90f, player.MyCamera.fieldOfView);
        Assert.True(player.MyCamera.GetComponent<CameraDriftyTrack>().enabled);

        player.OnGameStart();
        // Holding right for 0.3 s after the start turns the sled and its velocity towards +x.
        Input.SetKey(KeyCode.RightArrow, true);
        Frames(0.3f);
        Input.SetKey(KeyCode.RightArrow, false);
        Assert.True(player.transform.forward.x > 0.1f && body.velocity.x > 0f); // turned right, and its way with it
        Assert.True(player.IsOnGround);
        Transform trail = player.GetComponentInChildren<ParticleSystem>().transform;
        Assert.True(trail.GetComponent<ParticleSystem>().isPlaying && Vector3.Dot(trail.forward, body.velocity.normalized) < -0.99f); // trailing behind

        var tracker = player.GetComponent<TrackHighestCollidedCheckpoint>();
        // Allows up to 300 frames for the sled to slide into the second segment's checkpoint,
        // index 1.
        for (int i = 0; i < 300 && tracker.HighestCollidedCheckpointIndex < 1; i++) Engine.Frame();
        Assert.Equal(1, tracker.HighestCollidedCheckpointIndex);

        // off the track: into the kill plane under the second segment
        player.transform.position = new Vector3(0f, -10f, 30f);
        // With its velocity cleared, the sled drops into the trigger. Within 120 frames it is put
        // back on the second segment's checkpoint with propulsion reset to 0.
        body.velocity = Vector3.zero;
        Engine.Frame();
        for (int i = 0; i < 120 && player.transform.position.y < -5f; i++) Engine.Frame();
        Assert.True((CheckpointOf(track[1]) - player.transform.position).magnitude < 1e-4f);
        Assert.Equal(0f, propel.NormalizedValue);
        Engine.Frame(); // touches the ground: full speed
        Assert.Equal(1f, propel.NormalizedValue, 3);

        var finished = new List<int>();
        // Finishing second divides the drag of 0.12 by 6, giving 0.02.
        player.OnHitFinishLine(2, finished.Add);
        Assert.Equal(0.02f, body.drag, 5); // second place keeps more speed: drag / 6
        body.velocity = Vector3.zero; // the track's friction stops it
        // 2.5 s after the finish, the callback has been given 0 once and the camera has narrowed
        // to 30.
        Frames(2.5f);
        Assert.Equal(new[] { 0 }, finished);
        Assert.Equal(30f, player.MyCamera.fieldOfView);
        player.OnGameEnd();
        // OnGameWin(false) sets IsVictorious on every animator under the sled, the model's head
        // included.
        player.OnGameWin(false);
        Assert.True(player.GetComponentsInChildren<Animator>().All(a => a.GetBool("IsVictorious")));

        // a second finish only reports again
        player.OnHitFinishLine(1, finished.Add);
        // The drag stays 0.02 and is not divided again.
        Assert.Equal(new[] { 0, 0 }, finished);
        Assert.Equal(0.02f, body.drag, 5);
    }

    [Fact]
    public void ARacerMoreThanThreeCheckpointsBehindTheLeaderGetsAHigherTopSpeed() {
        GameObject[] track = Track(new GameObject("Respawn").AddComponent<RespawnToCheckpoints>());
        IList<PlayerProfile> profiles = Game.Instance.CurrentPlayers;
        // The leader sits at the End segment's checkpoint, index 5. The others sit at checkpoints
        // 2 and 0, three and five behind.
        var racers = new List<BobsledRunPlayer> {
            Sled(profiles[0], CheckpointOf(track[5])), Sled(profiles[1], CheckpointOf(track[2])), Sled(profiles[2], CheckpointOf(track[0])),
        };
        Engine.Frame();
        // The band is made after one frame with all three sleds in place.
        var band = new BobsledRunRubberBand(racers);
        Frames(0.6f);
        // Each sled starts at a forced speed of 1, and the next 0.5 s lets the band raise the top
        // speed of any racer more than three checkpoints behind.
        racers.ForEach(r => {
            r.OnGameStart();
            r.GetComponent<PropelForward>().ForceNormalizedSpeed(1f);
        });
        Frames(0.5f);
        band.Dispose();
        band.Dispose(); // twice: let go of once

        // Only the racer five behind reaches 1.1. Three behind is not more than three, so that
        // racer stays at 1.
        float[] speeds = racers.Select(r => r.GetComponent<PropelForward>().NormalizedValue).ToArray();
        Assert.Equal(1f, speeds[1], 2); // three behind
        Assert.Equal(1.1f, speeds[2], 2); // five behind
    }
}
