/*
 * Exercises the audio player components through real FMOD event instances. Each test builds
 * GameObjects at z 1000 with Make or Body and attaches a player whose private fields it fills with
 * Set. It advances the game with Engine.Frame, then reads the instance's playing state,
 * parameters, timeline position and volume. Every object made is listed for Dispose, which also
 * resets the time scale and deletes any Save.yaml left in the persistent data path. Timeline
 * positions are in milliseconds, so one second of frames moves a playing event by 1000.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using audio;
using core;
using FMOD.Studio;
using shared;
using UnityEngine;
using Xunit;
using static GameScene;

// The audio jobs on objects built as a scene would hold them, in the game as the program starts it, with the events of
// the placeholder bank StreamingAssets/Audio.bank.
public class AudioTests : IClassFixture<GameScene>, IDisposable {
    /// <summary>
    /// Every object Make creates, so that Dispose can destroy all of them even when a test stops
    /// partway.
    /// </summary>
    private readonly List<GameObject> made = new List<GameObject>();

    public AudioTests(GameScene scene) {
    }

    /// <summary>
    /// Runs after each test. It puts the time scale back to 1 for the tests that change it, and
    /// destroys the made objects with a frame so the destruction takes effect. It deletes Save.yaml
    /// so that flags and audio settings saved here do not reach the next test.
    /// </summary>
    public void Dispose() {
        time.Time.timeScale = 1f;
        foreach (GameObject go in made) UnityEngine.Object.Destroy(go);
        Engine.Frame();
        string save = Path.Combine(Application.persistentDataPath, "Save.yaml");
        if (File.Exists(save)) File.Delete(save);
    }

    /// <summary>A place away from the objects of the other tests.</summary>
    private static Vector3 At(float x, float y = 0f) {
        return new Vector3(x, y, 1000f);
    }

    /// <summary>
    /// Names each object by its index in made, so the third one is "test 2", and places it with At.
    /// </summary>
    private GameObject Make(float x, float y = 0f) {
        var go = new GameObject("test " + made.Count);
        go.transform.position = At(x, y);
        made.Add(go);
        return go;
    }

    /// <summary>
    /// A kinematic body whose box is size wide in x and z and 1 high, for grounds and hitters that
    /// stay where they are put.
    /// </summary>
    private GameObject Body(float x, float y = 0f, float size = 1f) {
        GameObject go = Make(x, y);
        go.AddComponent<BoxCollider>().size = new Vector3(size, 1f, size);
        go.AddComponent<Rigidbody>().isKinematic = true;
        return go;
    }

    /// <summary>
    /// Adds a player of type T on a new object at x, sets its event path and fills its private
    /// audioEventParams list with the given parameter names. Set returns the player, so the result
    /// comes back typed.
    /// </summary>
    private T Player<T>(string path, float x = 0f, params string[] parameters) where T : AudioPlayer {
        var player = Make(x).AddComponent<T>();
        player.AudioEventPath = path;
        return Set(player, "audioEventParams", new List<string>(parameters));
    }

    /// <summary>
    /// A new container whose private target field points at the given object, as a scene's
    /// reference would.
    /// </summary>
    private static T Container<T>(UnityEngine.Object target) where T : new() {
        return Set(new T(), "target", target);
    }

    /// <summary>
    /// The event's timeline position in milliseconds; it stays -1 if the call writes nothing.
    /// </summary>
    private static int Position(EventInstance e) {
        int position = -1;
        e.getTimelinePosition(ref position);
        return position;
    }

    private static float Volume(EventInstance e) {
        e.getVolume(out float volume);
        return volume;
    }

    [Fact]
    public void APlayerPlaysFromItsStartFadesThroughVolumeFollowsTheGameClockStopsAndIsReleasedWithItsObject() {
        // The player sits at x 1, so its 3D position x reads 1, and its Volume parameter starts at
        // 1.
        var player = Player<AudioPlayOnStart>("event:/Sfx/Engine", 1f, "Volume");
        Engine.Frame();
        EventInstance e = Instance(player);
        e.get3DAttributes(out FMOD.ATTRIBUTES_3D at);
        Assert.Equal((true, 1f, 1f), (Playing(e), Parameter(e, "Volume"), at.position.x));
        // the pitch follows the game's time scale from the next frame's end
        time.Time.timeScale = 0.5f;
        Engine.Frame(0.5f);
        Engine.Frame(0.5f);
        e.getPitch(out float pitch);
        Assert.Equal(0.5f, pitch);
        time.Time.timeScale = 1f;
        Engine.Frame(0.5f);

        // Half of the event's length puts the timeline at 5000 ms, so this event is 10 s long. The
        // parameter and the 3D position take effect on the instance without a frame.
        player.SetPlaybackPosition(0.5f);
        player.SetParameter("Volume", 0.3f);
        player.SetSourcePosition(new Vector3(4f, 5f, 6f));
        e.get3DAttributes(out at);
        Assert.Equal((5000, 0.3f, 6f), (Position(e), Parameter(e, "Volume"), at.position.z));

        // a fading stop fades, then stops; playing again while playing does nothing
        player.Stop(false, 0.5f);
        // After 0.25 s of the 0.5 s fade the Volume parameter reads 0.5, halfway from 1 to 0,
        // while the timeline has moved 250 ms to 5250.
        Engine.Frame(0.25f);
        player.PlayIfNotAlready(1f);
        Assert.Equal((true, 0.5f, 5250), (Playing(e), Parameter(e, "Volume"), Position(e)));
        Engine.Frame(0.25f);
        Assert.Equal((false, 0f), (Playing(e), Parameter(e, "Volume")));
        // Once stopped, PlayIfNotAlready starts over from 0 and fades in over its 1 s, so 0.25 s
        // later Volume is 0.25 and the position is 250.
        player.PlayIfNotAlready(1f);
        Engine.Frame(0.25f);
        Assert.Equal((true, 0.25f, 250), (Playing(e), Parameter(e, "Volume"), Position(e)));
        player.Stop(true);
        Assert.False(Playing(e));

        // Destroying the object releases the instance, which then reports itself invalid.
        UnityEngine.Object.Destroy(player.gameObject);
        Engine.Frame();
        Assert.False(e.isValid());
    }

    [Fact]
    public void APlayerWithoutAnEventPathStaysSilentUntilInitializedWithOne() {
        // With an empty path, the first frame creates no instance and Instance stays null.
        var player = Player<AudioPlayer>("");
        Engine.Frame();
        Assert.Null(Instance(player));
        player.AudioEventPath = "event:/Sfx/Hit";
        // A new path is followed by Initialize, and only after that by Play, which then plays the
        // instance.
        player.Initialize();
        player.Play();
        Assert.True(Playing(Instance(player)));
    }

    [Fact]
    public void APlayerThatPlaysOnReenableGoesOnWhileInactiveAndStartsOverWhenActiveAgain() {
        var player = Player<AudioPlayOnStartAndReenable>("event:/Sfx/Loop");
        Engine.Frame();
        EventInstance e = Instance(player);
        // Deactivated for a full second, the event keeps running and reaches 1000 ms. Reactivating
        // restarts it at 0 at once, before any frame.
        player.gameObject.SetActive(false);
        Engine.Frame(1f);
        Assert.Equal((true, 1000), (Playing(e), Position(e)));
        player.gameObject.SetActive(true);
        Assert.Equal((true, 0), (Playing(e), Position(e)));
    }

    [Fact]
    public void GroundAudioSetsSpeedFromTheGroundBodyBetweenMinAndMaxAndEasesItByTheFalloff() {
        // A ground box 10 wide lies below the player, and its kinematic velocity of 6 along x is
        // the speed the player reads.
        GameObject ground = Body(0f, 0f, 10f);
        ground.GetComponent<Rigidbody>().velocity = new Vector3(6f, 0f, 0f);
        var player = Player<AudioPlayOnGround>("event:/Sfx/Ground", 0f);
        player.transform.position = At(0f, 2f);
        // The ray runs 3 down from y 2 and reaches the ground's top. A speed of 6 between minSpeed
        // 2 and maxSpeed 10 gives Speed (6 - 2) / (10 - 2) = 0.5.
        Set(Set(Set(player, "raycastVector", new Vector3(0f, -3f, 0f)), "minSpeed", 2f), "maxSpeed", 10f);
        Engine.Frame();
        EventInstance e = Instance(player);
        Assert.Equal((true, 0.5f), (Playing(e), Parameter(e, "Speed")));
        // With a falloff set, a new ground speed of 10 (target Speed 1) is not taken at once:
        // after 0.25 s Speed has moved only from 0.5 to 0.625. The velocity now runs along z, so
        // the speed is not read from x alone.
        Set(player, "speedFalloff", 4f);
        ground.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 10f);
        Engine.Frame(0.25f);
        Assert.Equal(0.625f, Parameter(e, "Speed"));
    }

    [Fact]
    public void CollisionAudioSetOnAProxyInTheScenePlaysOnItsContactsOnceAnObjectOrOnlyInsideItsRegion() {
        // once ignores repeat contacts. inRegion plays only while it touches an object carrying
        // the type given by its full name, audio.AudioTag.
        var once = Set(Player<AudioPlayCollision>("event:/Sfx/Hit", 0f), "shouldIgnoreRepeats", true);
        var inRegion = Set(Player<AudioPlayCollisionInRegion>("event:/Sfx/Hit", 10f), "targetRegionTypeName", "audio.AudioTag");
        foreach (AudioPlayer player in new AudioPlayer[] { once, inRegion }) {
            player.gameObject.AddComponent<BoxCollider>();
            // Each player gets a collider to be hit, and a CollisionProxy that hands its contacts
            // to the player as a scene handler.
            Set(player.gameObject.AddComponent<CollisionProxy>(), "sceneHandlers", new List<MonoBehaviour> { player });
        }
        // From the first frame, hitter overlaps once and other overlaps inRegion.
        GameObject hitter = Body(0f), other = Body(10f);
        Engine.Frame();
        EventInstance e = Instance(once);
        Assert.Equal((true, false), (Playing(e), Playing(Instance(inRegion))));
        once.Stop(true);
        // Moving hitter away and back makes a new contact, which once ignores after its stop.
        hitter.transform.position = At(5f);
        Engine.Frame();
        hitter.transform.position = At(0f);
        Engine.Frame();
        Assert.False(Playing(e));

        // a contact with the region object only marks it; contacts while it touches play
        Body(10f, 0f, 3f).AddComponent<AudioTag>();
        Engine.Frame();
        Assert.False(Playing(Instance(inRegion)));
        // other leaves, then touches again at 10.5 while the tagged body, 3 wide at x 10, still
        // covers inRegion, so this contact plays.
        other.transform.position = At(15f);
        Engine.Frame();
        other.transform.position = At(10.5f);
        Engine.Frame();
        Assert.True(Playing(Instance(inRegion)));
    }

    [Fact]
    public void AlertsPlayTheMessagedPlayerIgnoringCaseAndTheAnimationEventOfTheirTag() {
        // The alerter sits on a child object. The animation event is given the parent, and both
        // players listen to the same alerter.
        GameObject alerterObject = Make(0f);
        Make(0f).transform.parent = alerterObject.transform;
        var alerter = alerterObject.transform.GetChild(0).gameObject.AddComponent<minigame.AnimatorAlerter>();
        var messaged = Player<AudioPlayerMessaged>("event:/Sfx/Hit");
        Set(Set(messaged, "expectedMessages", new[] { "Hit" }), "targetObservable", Container<IObservableContainer>(alerter));
        var target = Player<AudioPlayer>("event:/Sfx/Hit");
        var animationEvent = Make(0f).AddComponent<AudioAnimationEvent>();
        Set(Set(Set(animationEvent, "goWithAlerter", alerterObject), "audioTag", "jump"), "targetAudio", Container<IPlayAndStopContainer>(target));
        Engine.Frame();
        // The tag "jumped" does not match "jump", and the message is not "Hit", so neither player
        // plays.
        alerter.Alert("Play audio jumped");
        Assert.Equal((false, false), (Playing(Instance(messaged)), Playing(Instance(target))));
        // "HIT" matches the expected "Hit" whatever its case, and "Play audio jump" carries the
        // jump tag.
        alerter.Alert("HIT");
        alerter.Alert("Play audio jump");
        Assert.Equal((true, true), (Playing(Instance(messaged)), Playing(Instance(target))));
    }

    [Fact]
    public void APartialPlayerPausesAtItsStopTimeResumesFromThereAndPlaysToTheEndWithAStopTimePastIt() {
        var player = Player<AudioPlayerPartial>("event:/Voice/Line");
        Engine.Frame();
        EventInstance e = Instance(player);
        // A stop time of 0.3 on this 10 s event halts it at 3000 ms, and the instance still counts
        // as playing while held there.
        player.SetStopTimeNormalized(0.3f);
        player.Play();
        for (int i = 0; i < 5; i++) Engine.Frame(1f);
        Assert.Equal((true, 3000), (Playing(e), Position(e)));
        // Play resumes from the held position, so 1 s on gives 4000.
        player.Play();
        Engine.Frame(1f);
        Assert.Equal(4000, Position(e));
        // A stop time past 1 is never reached, so the event runs on and stops at its end within
        // the next 6 s.
        player.SetStopTimeNormalized(1.5f);
        for (int i = 0; i < 6; i++) Engine.Frame(1f);
        Assert.False(Playing(e));
    }

    [Fact]
    public void TheSurfaceUnderTheCastPicksItsVariantAndOtherwiseTheLastOne() {
        GameObject ground = Body(0f, 0f, 10f);
        ground.AddComponent<AudioTag>();
        AudioPlayer onTag = Player<AudioPlayer>("event:/Sfx/Hit"), fallback = Player<AudioPlayer>("event:/Sfx/Hit");
        var vary = Make(0f, 2f).AddComponent<AudioPlayerVaryByOverSurface>();
        // "no.Such" names no type, so its option is never picked. There is one more option than
        // there are types, and that last one plays when the cast finds no match.
        Set(Set(vary, "targetComponentTypes", new[] { "no.Such", "audio.AudioTag" }), "audioOptions", new[] { fallback, onTag, fallback });
        // The cast runs 3 down from y 2 and reaches the ground tagged with the second type, so the
        // second option, onTag, plays.
        Set(Set(vary, "castOrigin", vary.transform), "castVector", new Vector3(0f, -3f, 0f));
        Engine.Frame();
        vary.Play();
        Assert.Equal((true, false), (Playing(Instance(onTag)), Playing(Instance(fallback))));
        vary.Stop(true, 0f);
        // With the ground inactive the cast hits nothing, and the last option, fallback, plays.
        ground.SetActive(false);
        vary.Play();
        Assert.Equal((false, true), (Playing(Instance(onTag)), Playing(Instance(fallback))));
    }

    [Fact]
    public void EachPlayedEventGetsTheSquareOfTheSavedOverallTimesItsCategoryVolumeUnlessTheDefaultMasterIsSet() {
        // Each volume is the square of overall times category: music (0.5 * 0.8)^2 = 0.16, sfx
        // (0.5 * 1)^2 = 0.25.
        var config = new CurrentAudioMaster.AudioConfig { MasterVolume_All = 0.5, MasterVolume_Music = 0.8, MasterVolume_Sfx = 1, MasterVolume_Voice = 0.2 };
        Game.Instance.Save.saveData.AudioConfig = config;
        AudioPlayer music = Player<AudioPlayer>("event:/Music/A"), sfx = Player<AudioPlayer>("event:/Sfx/Hit");
        Engine.Frame();
        music.Play();
        sfx.Play();
        Assert.Equal((0.16f, 0.25f), (Volume(Instance(music)), Volume(Instance(sfx))));
        // The changed config takes effect on ForceVolumeRefresh: (0.5 * 0.4)^2 = 0.04, compared to
        // 6 digits.
        config.MasterVolume_Sfx = 0.4;
        sfx.ForceVolumeRefresh();
        Assert.Equal(0.04f, Volume(Instance(sfx)), 6);

        // The private static master instance is saved by reflection and cleared, and a default
        // master is built while it is null.
        FieldInfo master = typeof(CurrentAudioMaster).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
        object current = master.GetValue(null);
        master.SetValue(null, null);
        new CurrentAudioMasterDefault();
        AudioPlayer other = Player<AudioPlayer>("event:/Music/A");
        Engine.Frame();
        other.Play();
        // The saved master is put back and the config reset before the assert, so a failing assert
        // still leaves later tests with the usual master and full volumes. The volume of 1 was
        // fixed at Play under the default master, despite the 0.5 overall then saved.
        master.SetValue(null, current);
        Game.Instance.Save.saveData.AudioConfig = new CurrentAudioMaster.AudioConfig { MasterVolume_All = 1, MasterVolume_Music = 1, MasterVolume_Sfx = 1, MasterVolume_Voice = 1 };
        Assert.Equal(1f, Volume(Instance(other)));
    }

    /// <summary>Music of three 2 s tracks started from the saved time, with the saved shuffle.</summary>
    private AudioCycleMultiple Music(double savedTime) {
        // Both flags are written before Initialize, under the names given to playbackFlagTime and
        // playbackFlagSeed.
        Game.Instance.Save.SetFlag("musicSeed", 1);
        Game.Instance.Save.SetFlag("musicTime", savedTime);
        var cycle = Make(0f).AddComponent<AudioCycleMultiple>();
        Set(Set(Set(cycle, "audioEventPaths", new List<string> { "event:/Music/A", "event:/Music/B", "event:/Music/C" }), "playbackFlagTime", "musicTime"), "playbackFlagSeed", "musicSeed");
        cycle.Initialize();
        cycle.Play(true);
        return cycle;
    }

    [Fact]
    public void MusicPlaysTheSavedShuffleFromTheSavedTimeGoesOnToTheNextTrackWrapsAndSavesItsTimeWhenDestroyed() {
        // music its owner has not initialized yet waits quietly
        Make(0f).AddComponent<AudioCycleMultiple>();
        // Exceptions collects what the frame raises, and none of it may name AudioCycleMultiple.
        Assert.DoesNotContain(Exceptions(() => Engine.Frame()), e => e.Contains(nameof(AudioCycleMultiple)));
        // Seed 1 reorders the path list itself to B, C, A. A saved time of 3 s is 1 s past the end
        // of the first 2 s track, so the second track plays at 1000 ms.
        var cycle = Music(3);
        var tracks = Get<List<EventInstance>>(cycle, "audioEventInstances");
        Assert.Equal(new[] { "event:/Music/B", "event:/Music/C", "event:/Music/A" }, Get<List<string>>(cycle, "audioEventPaths"));
        Assert.Equal((false, true, 1000), (Playing(tracks[0]), Playing(tracks[1]), Position(tracks[1])));
        // One more second ends the second track and starts the third at 0.
        Engine.Frame(0.5f);
        Engine.Frame(0.5f);
        Assert.Equal((false, true, 0), (Playing(tracks[1]), Playing(tracks[2]), Position(tracks[2])));
        // Two seconds later the third track ends, and the cycle wraps to the first.
        for (int i = 0; i < 4; i++) Engine.Frame(0.5f);
        Assert.Equal((false, true), (Playing(tracks[2]), Playing(tracks[0])));
        Engine.Frame(0.5f);
        // Destroying the object 0.5 s into the first track saves 0.5 as musicTime.
        UnityEngine.Object.Destroy(cycle.gameObject);
        Engine.Frame();
        Assert.Equal((false, 0.5), (Playing(tracks[0]), Game.Instance.Save.TryGetFlag("musicTime").Value));
    }

    [Fact]
    public void MusicSavedNearTheEndOfItsLastTrackResumesThereOnTheNextStart() {
        // the game's slow updates come with each frame of 0.9 s, and pass each track's end by 0.7 s
        Engine.Frame(0.9f);
        // Starts at time 0 and runs 8 frames. The time saved on destroy, fed straight back into
        // Music, resumes on the third track 1.8 s in.
        var cycle = Music(0);
        for (int i = 0; i < 8; i++) Engine.Frame(0.9f);
        UnityEngine.Object.Destroy(cycle.gameObject);
        Engine.Frame();
        var tracks = Get<List<EventInstance>>(Music(Game.Instance.Save.TryGetFlag("musicTime").Value), "audioEventInstances");
        Assert.Equal((true, 1800), (Playing(tracks[2]), Position(tracks[2])));
    }
}
