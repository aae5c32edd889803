/*
 * Runs a minigame in which each player has a waking view, where fruit is launched upward, and a
 * dream view, where coloured nightmares fly in from spawner regions. Initialize builds one
 * DreamsPlayer per profile and schedules DoIntro. DoIntro fades the screen, moves the camera and
 * starts the cloud animation. When the animator reports "Intro ended", Alert shows the
 * instructions and builds the spawners, and the ReadyGo callback then calls StartMinigame. Once
 * hasGameStarted is set, OnUpdate adds the held-back spawner regions at their listed times.
 * Players report finishing to rankByFinish, whose callback ends the game, and the end hooks
 * dispose the spawners, block leftover fruit and rank the players.
 */
using System.Collections.Generic;
using core;
using input;
using player;
using shared;
using UnityEngine;
using UnityEngine.UI;
using Random = core.Random;
using Logger = core.Logger;
using doOnGameObject = shared.doOnGameObject;

namespace minigame.Dreams
{
    public class DreamsController : MinigameController, IObserver
    {
        [SerializeField]
        private Transform dreamContainer;
        [SerializeField]
        private Vector3[] wakingSpawnPositions;
        [SerializeField]
        private Vector3[] dreamSpawnPositions;
        private RankByFinish rankByFinish;
        private List<DreamsPlayer> players;
        [SerializeField]
        private GameObject dodgeMeBaseObject;
        [SerializeField]
        private GameObject wakingDodgeBaseObject;
        private TimedObjectSpawner wakingSpawner;
        private List<TimedObjectSpawner> dodgeMeSpawners = new List<TimedObjectSpawner>();
        [SerializeField, Tooltip("The fruits should all use shared materials, rather than cloning new ones every time. Order is red apple, green apple, plum, apricot.")]
        private Material[] fruitWakingMaterials_outside, fruitWakingMaterials_inside;
        [SerializeField, Tooltip("In order: L, R, T, B, BL, TR, TL, BR spawners.")]
        private SpawnerRegion[] spawnerRegions;
        [SerializeField, Tooltip("Not cumulative. Should be 4, for the 4 corners.")]
        private List<float> timesToActivateSpawners;
        private List<SpawnerRegion> shuffledNonStartSpawners;
        [SerializeField, Tooltip("Animator that controls the rustling of tree branches when fruits are spawned.")]
        private Animator treeRustleAnimator;
        [SerializeField, Tooltip("Animator for the clouds surrounding the dream view, for animating the intro and outro sequences.")]
        private Animator cloudIntroAnimator;
        [SerializeField, Tooltip("Used to detect the end of the intro sequence.")]
        private AnimatorAlerter animatorAlerter;
        [SerializeField]
        private Image screenFadeCover;
        [SerializeField]
        private Transform wakingCamera, wakingCameraPostIntroTarget;
        [SerializeField, Tooltip("These SFX will be played as soon as the intro begins.")]
        private audio.AudioPlayer[] ambienceSFXPlayers;
        [SerializeField, Tooltip("Should be the Filled image to shift with health loss, not the whole container. The containers should begin disabled.")]
        private Image[] playerWakingHealthBars;

        /// <summary>
        /// The upper bound rises by one for every 9 units of gameLifetime and is clamped to 4..14.
        /// For example, at 27 it is 4 + 3 = 7, and from 90 onward it stays at 14.
        /// </summary>
        private int GetWakingFruitVelocityBasedOnTime()
        {
            var high = (int)Mathf.Clamp(4 + gameLifetime / 9, 4, 14);
            return Random.Range(2, high);
        }

        protected override void Initialize(IList<PlayerProfile> currentPlayers)
        {
            base.Initialize(currentPlayers);

            // Gives RankByFinish the player count and FinishMinigame as its completion callback,
            // so finishing is driven by player reports rather than a timer in this class.
            rankByFinish = new RankByFinish(currentPlayers.Count, false, 0.5f, FinishMinigame);

            players = new List<DreamsPlayer>();
            // Index i selects the spawn positions and health bar, so each of those arrays needs at
            // least as many entries as there are players.
            for (int i = 0; i < currentPlayers.Count; i++)
            {
                var go = ResourceLoader.Instantiate("Minigame/Dreams/Player", false, transform);
                var p = go.GetComponent<DreamsPlayer>();
                // The finish callback reads the autolog field when it runs, not when the lambda is
                // created, and records the same gameLifetime in both the ranking and the log.
                p.Initialize(currentPlayers[i], wakingSpawnPositions[i], dreamSpawnPositions[i], playerWakingHealthBars[i], (pi) => { rankByFinish.ReportFinish(pi, gameLifetime); autolog.ReportPlayerFinish(pi, gameLifetime); });
                players.Add(p);
            }

			//can't start coroutines from Awake since this could awake before Coroutines.instance has awoken.
			StartCoroutine(Coroutines.DoIn(0.001f, DoIntro));

			autolog = new minigame.common.AutoLog("Snoozy Smoothies");
        }

        private void EnableSpawners()
        {
            // Regions 0 to 3 (left, right, top, bottom per the tooltip) are active from the start,
            // and regions 4 to 7 are held back for OnUpdate.
            for (int i = 0; i < 4; i++)
            {
                dodgeMeSpawners.Add(PrepareSpawner(spawnerRegions[i]));
            }

            // Every fruit group spawned gets one shared upward velocity on all its rigidbodies,
            // and one random spin and fruit type applied to every DreamsFruit child. Because of
            // this, fruit in a single spawn always match.
            wakingSpawner = new TimedObjectSpawner(wakingDodgeBaseObject, transform, new doOnGameObject.AnonymousAcceptingGameObject(go =>
            {
                var vel = Vector3.up * GetWakingFruitVelocityBasedOnTime();
                var bodies = go.GetComponentsInChildren<Rigidbody>();
                foreach (var b in bodies)
                {
                    b.velocity = vel;
                }

                var fruits = go.GetComponentsInChildren<DreamsFruit>();
                var angVel = Random.Range(20f, 180f) * Random.Sign();
                // FruitType.End serves only as the upper bound here. The chosen value also indexes
                // both material arrays, so they must follow the enum order.
                var type = (DreamsFruit.FruitType)Random.Range(0, (int)DreamsFruit.FruitType.End);
                for (int i = 0; i < fruits.Length; i++)
                {
                    fruits[i].Initialize(type, angVel, fruitWakingMaterials_outside, fruitWakingMaterials_inside);
                }
            }), 5, 2.5f, doImmediatelySpawnInsteadOfStartBelow: true, fudgeBeforeSpawningNotAfter: false, onStartSpawnCallback: () => { treeRustleAnimator.SetTrigger("Play"); }, onSpawnCallback: () => { });

            // Shuffling makes the order in which the four corner regions switch on differ each
            // round, while their activation times stay in list order.
            shuffledNonStartSpawners = new List<SpawnerRegion>() { spawnerRegions[4], spawnerRegions[5], spawnerRegions[6], spawnerRegions[7] };
            shuffledNonStartSpawners.Shuffle();

            // OnUpdate pairs the two lists by position and removes from the front of both
            // together, so their lengths are expected to match.
            if (shuffledNonStartSpawners.Count != timesToActivateSpawners.Count)
            {
                Logger.Warning("The number of spawner activation times doesn't match the number of extra spawners.");
            }
        }

        private TimedObjectSpawner PrepareSpawner(SpawnerRegion spawner)
        {
            // Collider.bounds is world-space and axis-aligned. Zeroing the rotation first gives
            // the unrotated extents, and the original rotation is restored straight after.
            var spawnRot = spawner.bounds.transform.rotation;
            spawner.bounds.transform.rotation = Quaternion.identity;
            var spawnMin = -spawner.bounds.bounds.extents;
            var spawnMax = spawner.bounds.bounds.extents;
            spawner.bounds.transform.rotation = spawnRot;

            // The spawner is parented to the region's collider transform, so the random position
            // range of minus to plus extents sits around that region.
            return new TimedObjectSpawner(dodgeMeBaseObject, spawner.bounds.transform
                , new doOnGameObject.DoOnGameObjectComposer(new IDoOnGameObject[] {
                    new doOnGameObject.AddVelocityToGameObject(3 * spawner.velocity)
                    , new doOnGameObject.RandomizePosition(spawnMin, spawnMax)
                    , new doOnGameObject.AnonymousAcceptingGameObject(go => {
                        go.GetComponent<DreamsNightmare>().Initialize(spawner.color);
                    })
                }), 2, 0.8f, doImmediatelySpawnInsteadOfStartBelow: true, fudgeBeforeSpawningNotAfter: false, onStartSpawnCallback: () => { spawner.bounds.transform.rotation = Quaternion.identity; }, onSpawnCallback: () => { spawner.bounds.transform.rotation = spawnRot; });
        }

        protected override void SetInputSourcesOnSceneEnter(IEnumerable<PlayerProfile> playerProfiles)
        {
            foreach (var p in playerProfiles)
            {
                // Human players keep their existing input, and only AI profiles get a composite
                // source.
                if (p.inputSourceType == PlayerProfile.PlayerType.Human) { continue; }
                // Players are looked up by PlayerIndex, so that index must match the profile's
                // position in the list used in Initialize.
                var aiWaking = new DreamsAI_Waking(p, players[p.PlayerIndex].CreateChildOfWaking("AIDetector"));
                var aiDream = new DreamsAI_Dreaming(p, players[p.PlayerIndex].CreateChildOfDreaming("AIDetector"), dreamContainer.position);
                var multi = new InputMultiSource();
                // The waking AI supplies the hit and release inputs, while the dream AI, given the
                // dream container's centre, supplies the movement axes.
                multi.AddIAHit(aiWaking);
                multi.AddIAReleased(aiWaking);
                multi.AddIHorizontal(aiDream);
                multi.AddIVertical(aiDream);
                p.SetInputSource(multi, p.inputSourceType);
            }
        }

        protected override void DoIntro()
        {
			// The observer is registered before the sequence starts so the "Intro ended" message
			// cannot be missed.
			animatorAlerter.AddObserver(this);

            // The steps run in order: fade from black, hold 2.2 seconds, fade to white and swap
            // the camera under the white cover, then fade the white out and trigger the cloud
            // intro.
            StartCoroutine(Coroutines.DoCoroutineSequence(Coroutines.LerpArbitrary(f => { screenFadeCover.color = new Color(0, 0, 0, f); }, 1, 0, true, 0.7f, lerpFunction: CoroutineLerps.Linear)
                , Coroutines.DoIn(2.2f, () => { })
                , Coroutines.LerpArbitrary(f => { screenFadeCover.color = new Color(1, 1, 1, f); }, 0, 1, true, 0.7f, lerpFunction: CoroutineLerps.Linear, onFinish: TransitionCamera)
                , Coroutines.LerpArbitrary(f => { screenFadeCover.color = new Color(1, 1, 1, f); }, 1, 0, true, 0.7f, lerpFunction: CoroutineLerps.Linear, onFinish: () => { cloudIntroAnimator.SetTrigger("Play"); })));

            // The ambience starts right away, while the coroutine sequence above is still running.
            for (int i = 0; i < ambienceSFXPlayers.Length; i++)
            {
                ambienceSFXPlayers[i].Play();
            }
        }

        private void TransitionCamera()
        {
            // The camera snaps to its gameplay pose and switches to orthographic while the screen
            // is fully white, which hides the cut.
            wakingCamera.position = wakingCameraPostIntroTarget.position;
            wakingCamera.rotation = wakingCameraPostIntroTarget.rotation;
            wakingCamera.GetComponent<Camera>().orthographic = true;

            for (int i = 0; i < playerWakingHealthBars.Length; i++)
            {
                // The health bar fields hold the fill images, so their parent containers are the
                // ones enabled.
                playerWakingHealthBars[i].transform.parent.gameObject.SetActive(true);
            }
        }

        public void Alert(IObservable observee, string message)
        {
            // Alerts from other sources or with other messages are ignored.
            if (observee.Equals(animatorAlerter) && message.Equals("Intro ended"))
            {
                // StartMinigame runs only after the instructions and the ReadyGo display finish.
                // The spawners, however, are built immediately on the next line.
                ShowInstructions("Dreams", "Dreams_name", MinigameInstructionDisplayer.GifDisplayType.Double, false, "Dreams_instructions1", "Dreams_instructions2", () => { new ReadyGoDisplayer(StartMinigame, mainCanvas.GetComponent<RectTransform>()); });
                EnableSpawners();

                // Unsubscribing here means the instructions and spawners are set up once, even if
                // the animator alerts again.
                animatorAlerter.RemoveObserver(this);
            }
        }

        protected override void StartMinigame()
        {
            base.StartMinigame();
            // This flag gates the spawner schedule in OnUpdate.
            hasGameStarted = true;

            for (int i = 0; i < players.Count; i++)
            {
                players[i].OnGameStart();
            }
        }

        protected override void OnUpdate(float dt)
        {
            base.OnUpdate(dt);

            if (!hasGameStarted) { return; }

            // The loop is a while so that several thresholds passed in one frame all activate. The
            // times are absolute, not cumulative: with times 10, 20, 30 and 40, the first corner
            // is added once gameLifetime exceeds 10. Each addition makes waking fruit come faster,
            // cutting spawnPeriod by 0.75 and spawnFudge by 0.25, so the period drops by 3 in
            // total once all four corners are active.
            while (shuffledNonStartSpawners.Count > 0 && gameLifetime > timesToActivateSpawners[0])
            {
                dodgeMeSpawners.Add(PrepareSpawner(shuffledNonStartSpawners[0]));

                shuffledNonStartSpawners.RemoveAt(0);
                timesToActivateSpawners.RemoveAt(0);

                wakingSpawner.spawnPeriod -= 0.75f;
                wakingSpawner.spawnFudge -= 0.25f;
            }
        }

        protected override void OnPlayerWin(int playerIndex)
        {
            // Only winners are notified, and losing players get no callback from this class.
            players[playerIndex].OnGameWin(false);
        }

        protected override void OnPlayerLose(int playerIndex)
        {
        }

        protected override void AlertPlayersOfMinigameEnd()
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].OnGameEnd();
            }

            for (int i = 0; i < dodgeMeSpawners.Count; i++)
            {
                dodgeMeSpawners[i].Dispose();
            }
            // The waking spawner exists only if EnableSpawners has run, which is why it needs a
            // null check.
            if (wakingSpawner != null) { wakingSpawner.Dispose(); }

            // Fruit still in flight is chopped so none can hit a player after the end.
            var fruits = FindObjectsOfType<DreamsFruit>();
            for (int i = 0; i < fruits.Length; i++)
            {
                fruits[i].Block();
            }

            // The cloud outro starts half a second after the spawners stop.
            StartCoroutine(Coroutines.DoIn(0.5f, () => { cloudIntroAnimator.SetTrigger("Finish"); }));
        }

        protected override void DetermineRankings()
        {
            DeclareWinners(rankByFinish.playerRankings);
            mainCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            // The canvas is moved onto the waking camera at plane distance 6 so the results UI
            // renders in that camera's space.
            mainCanvas.worldCamera = wakingCamera.gameObject.GetComponentOrThrow<Camera>();
            mainCanvas.planeDistance = 6;

            autolog.Output();
        }

        protected override void TransitionOutOfScene()
        {
            // Disposal happens here only when the waking spawner was created.
            if (dodgeMeSpawners != null && wakingSpawner != null)
            {
                for (int i = 0; i < dodgeMeSpawners.Count; i++)
                {
                    dodgeMeSpawners[i].Dispose();
                }
                wakingSpawner.Dispose();
            }

            base.TransitionOutOfScene();
        }

        [System.Serializable]
        public struct SpawnerRegion
        {
            /// <summary>
            /// The collider defines the spawn area and transform, the colour tints every nightmare
            /// from this region, and the velocity is applied tripled.
            /// </summary>
            public Collider bounds;
            public Color color;
            public Vector3 velocity;
        }
    }
}
