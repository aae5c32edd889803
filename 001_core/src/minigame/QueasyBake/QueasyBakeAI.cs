/*
 * Controls a computer-driven player in the cake-baking minigame. It supplies difficulty-specific
 * heuristics to an OrderedStateful input source and keeps a queue of movement states filled.
 * GetHeuristics builds closures: an always-true fallback whose action calls UpdateStates and then
 * hands out one queued State at a time, plus candle-escape and unstuck heuristics chosen by
 * difficulty. UpdateStates refills the queue only when it is empty. Easy picks random cake points,
 * Medium orders points inside a rotating quadrant with a branch-and-bound search, and Hard first
 * plans drives through candles toward walls, then roams a 16x16 grid of section scores. For Hard,
 * the constructor retunes movement and registers a periodic score refresh that Dispose
 * unregisters.
 */
using player;
using UnityEngine;
using input.ai;
using core;
using static core.Callbacks;
using input;
using time;
using System.Collections.Generic;
using System.Linq;
using shared;
using Random = core.Random;
using Time = time.Time;

namespace minigame.QueasyBake
{
    /// <summary>
    /// One instance serves one AI player and one cake. Hard instances hold an updater registration,
    /// so Dispose must run to release it.
    /// </summary>
    public class QueasyBakeAI : System.IDisposable
    {
        /// <summary>
        /// Pending states in execution order. GetNextAiState dequeues them one per call, and
        /// UpdateStates adds nothing while any remain, so a planned route always runs to its end
        /// unless SignalTimeIsShort clears it.
        /// </summary>
        Queue<State> outstandingStates = new Queue<State>();
        /// <summary>
        /// Boxed so the candle heuristic's condition closure can store the flee direction and its
        /// action closure can read it back. The condition therefore has to run before the action
        /// for the value to be current.
        /// </summary>
        Box<Vector3> workingVector = new Box<Vector3>(Vector3.zero);

        PlayerProfile myPlayer;
        Transform myPlayerTransform;
        QueasyBakeCake myCake;
        /// <summary>
        /// Starts true and is cleared whenever a state is dequeued. Completion callbacks of several
        /// planned states set it back to true, and the candle heuristic only fires while it is
        /// true.
        /// </summary>
        bool isBetweenStates = true;

        // Specific to full score
        private const float cakeTopHeight = 1f;
        /// <summary>
        /// Movement2D.Value read once at construction. Every timeout estimate divides a distance by
        /// it, so a value of zero would make those timeouts infinite.
        /// </summary>
        private float playerMoveSpeed;
        private bool hasBeenDisposed = false;
        bool isRegisteredForUpdate = false;
        /// <summary>
        /// Random at construction. It fixes whether QuadrantIncrement walks 0→1→2→3 or 3→2→1→0.
        /// </summary>
        bool isReversed;
        /// <summary>
        /// Counts down on each Medium refill that finds no route. It is reset to timeout_c whenever
        /// a route is found or the quadrant rotates.
        /// </summary>
        int timeout;
        const int timeout_c = 6;
        /// <summary>
        /// Lets Hard restore its movement tuning exactly once, on the first planning call after
        /// every candle has been evaluated.
        /// </summary>
        bool isFirstFrameAfterCandles = true;
        /// <summary>
        /// Index 0..3 of the quarter of the cake bounds that GetMediumAiPositions samples. It also
        /// picks the diagonal of Medium's fill dash.
        /// </summary>
        int quadrant;
        /// <summary>
        /// Horizontal half-extent of the player-sized box used in the candle and reachability
        /// casts. It also bounds the sideways offsets tried in IsCandlePushClearInDirection.
        /// </summary>
        const float extentPlayer_c = 0.7f;
        /// <summary>
        /// Seconds spent within 0.2 units of velocityCheck. Once it passes 2, the unstuck heuristic
        /// fires.
        /// </summary>
        float notMovingTimer = 0f;

        // Lose Fleeing
        int consecutiveCandleFlees = 0;

        // Hard
        Vector3 velocityCheck;
        /// <summary>
        /// Drag and TimeToMaxSpeed from before the Hard retune, kept so GetHardAiPositions can
        /// restore them after the candle phase.
        /// </summary>
        float initialDrag = 0f;
        float initialTimeToMaxSpeed = 0f;
        /// <summary>
        /// Candles already planned or skipped because they sit off valid cake. Hard stays in its
        /// candle phase while this list is shorter than the cake's candle list.
        /// </summary>
        List<GameObject> candlesEvaluated = new List<GameObject>();
        /// <summary>
        /// One Hard waypoint. speedNmlz below zero selects QueasyBakeGoToPosVarySpeed, and a speed
        /// of zero or less is counted as 0.4 when estimating the timeout.
        /// </summary>
        struct Vector3AndSpeed
        {
            public Vector3 vector3;
            public float speedNmlz; // needs to beMoveSpeed,Dash,VSlow,Slow,Normal from Movement2D
            /// <summary>
            /// Scales the distance/speed travel time to give the state's timeout.
            /// </summary>
            public float timeoutMultiplier;
            /// <summary>
            /// Arrival tolerance passed straight to the movement state.
            /// </summary>
            public float tolerance;
            public Vector3AndSpeed(Vector3 vector3, float speedNmlz, float timeoutMultiplier, float tolerance)
            {
                this.vector3 = vector3;
                this.speedNmlz = speedNmlz;
                this.timeoutMultiplier = timeoutMultiplier;
                this.tolerance = tolerance;
            }
        }

        // Really hard
        List<List<QueasyBakeCake.ScoreBand>> cakeSectionScores;
        /// <summary>
        /// Key row*16+col maps to the band a section had when it was last chosen. A section is only
        /// chosen again once its band has risen above that.
        /// </summary>
        Dictionary<int, QueasyBakeCake.ScoreBand> evaluatedCakeSections;
        const int cakeSectionScoresDim_c = 16;
        /// <summary>
        /// Taken once in the constructor. Both grid-mapping helpers assume the cake does not move
        /// or resize afterwards.
        /// </summary>
        Bounds myCakeBounds;
        /// <summary>
        /// Highest band a section may have and still be targeted. It starts at Raw and only ever
        /// rises, one band per failed search, up to Burnt.
        /// </summary>
        QueasyBakeCake.ScoreBand targetScoreThreshold = QueasyBakeCake.ScoreBand.Raw;
        /// <summary>
        /// Grid coordinates (row, col) of the last chosen section, skipped on the next search so
        /// the AI does not pick the same tile twice in a row.
        /// </summary>
        Vector2 previousTarget;
        bool isTimeShort = false;
        /// <summary>
        /// Which slice of rows UpdateAllCakeSectionsScores refreshes next. It wraps at
        /// QueasyBakeCake.numPartialUpdatesPerCycle.
        /// </summary>
        byte currPartialIndex;


        float timeUntilNextPartialUpdate = Random.Range(0f, QueasyBakeCake.updateInterval); // Random spread to avoid all updating on the same frame

        /// <summary>
        /// Position checks use the transform of the child Rigidbody, not the root. The Hard-only
        /// setup must run in this order: bounds first, then each grid cell added before
        /// RemoveSectionIfInvalid reads it, then registration for the periodic refresh.
        /// </summary>
        public QueasyBakeAI(player.PlayerProfile controllingPlayer, QueasyBakePlayer myPlayer, QueasyBakeCake myCake)
        {
            this.myPlayer = controllingPlayer;
            myPlayerTransform = myPlayer.GetComponentInChildren<Rigidbody>().transform;
            this.myCake = myCake;
            // Random direction of quadrant rotation and a random starting quadrant, so several
            // Medium AIs do not sweep the cake in step.
            isReversed = Random.Bool();
            quadrant = Random.Range(0, 4);
            timeout = timeout_c;
            playerMoveSpeed = myPlayer.GetComponentInChildren<shared.move.Movement2D>().Value;

            if (controllingPlayer.inputSourceType == PlayerProfile.PlayerType.AI_Hard)
            {
                initialDrag = myPlayer.GetComponentInChildren<Rigidbody>().drag;
                // Drag between 6 and 10 makes the Hard player stop quickly, which helps it stop
                // where a candle push needs to start.
                myPlayer.GetComponentInChildren<Rigidbody>().drag = Random.Range(6f, 10f);
                initialTimeToMaxSpeed = myPlayer.GetComponentInChildren<shared.move.Movement2D>().TimeToMaxSpeed;
                // Dividing by 2 to 4 shortens acceleration time. For example, 0.4 s becomes
                // somewhere between 0.1 and 0.2 s.
                myPlayer.GetComponentInChildren<shared.move.Movement2D>().TimeToMaxSpeed = myPlayer.GetComponentInChildren<shared.move.Movement2D>().TimeToMaxSpeed / Random.Range(2f, 4f);



                cakeSectionScores = new List<List<QueasyBakeCake.ScoreBand>>();
                evaluatedCakeSections = new Dictionary<int, QueasyBakeCake.ScoreBand>();
                myCakeBounds = this.myCake.CakeObject.GetComponent<MeshRenderer>().bounds;
                for (int i = 0; i < cakeSectionScoresDim_c; ++i)
                {
                    cakeSectionScores.Add(new List<QueasyBakeCake.ScoreBand>());
                    for (int j = 0; j < cakeSectionScoresDim_c; ++j)
                    {
                        cakeSectionScores[i].Add(QueasyBakeCake.ScoreBand.Raw);
                        // Must follow the Add above, because it overwrites this cell with Burnt
                        // when the cell's center is not valid cake.
                        RemoveSectionIfInvalid(i, j);
                    }
                }
                // Refreshes grid scores a few rows at a time. It stays registered until Dispose
                // runs.
                Game.Instance.Updater.RegisterForUpdate(UpdateAllCakeSectionsScores);
                isRegisteredForUpdate = true;
            }
        }

        /// <summary>
        /// Steps quadrant around 0..3 with wrap-around. For example, reversed from 0 it goes to 3,
        /// and forward from 3 it goes to 0.
        /// </summary>
        private void QuadrantIncrement()
        {
            if (isReversed)
            {
                quadrant = quadrant <= 0 ? 3 : quadrant - 1;
            }
            else
            {
                quadrant = quadrant >= 3 ? 0 : quadrant + 1;
            }
        }

        /// <summary>
        /// Dropping the queue makes the next fallback call replan at once. Only the Easy and Medium
        /// branches of UpdateStates read isTimeShort.
        /// </summary>
        public void SignalTimeIsShort()
        {
            isTimeShort = true;
            outstandingStates.Clear();
        }

        /// <summary>
        /// Safe to call more than once. The flag stops a second unregistration.
        /// </summary>
        public void Dispose()
        {
            if (!hasBeenDisposed)
            {
                if (isRegisteredForUpdate)
                {
                    Game.Instance.Updater.UnregisterForUpdate(UpdateAllCakeSectionsScores);
                    isRegisteredForUpdate = false;
                }
                hasBeenDisposed = true;
            }
        }

        /// <summary>
        /// Covers instances that were never disposed by attempting the same unregistration when the
        /// object is collected.
        /// </summary>
        ~QueasyBakeAI()
        {
            Dispose();
        }

        /// <summary>
        /// Builds a new list on each call. Hard gets unstuck then fallback. Medium gets unstuck,
        /// candle and fallback. Easy gets candle and fallback. Each heuristic shares this
        /// instance's fields through its closures.
        /// </summary>
        public List<OrderedStateful.Heuristic> GetHeuristics()
        {
            List<OrderedStateful.Heuristic> results = new List<OrderedStateful.Heuristic>();
            // Condition is always true. The action refills the queue only if it is empty, then
            // returns at most one state, or an empty list when planning produced nothing.
            OrderedStateful.Heuristic fallbackHeuristic = new OrderedStateful.Heuristic(
                    new Bool(() => { return true; }),
                    new OrderedStateful.GetActions(() => { UpdateStates(); return GetNextAiState(); }));

            // The condition has side effects. When it finds candles it stores the flee direction
            // in workingVector and counts the flee, so it must run only once per decision.
            OrderedStateful.Heuristic candleTouchedHeuristic = new OrderedStateful.Heuristic(
                new Bool(() =>
                {
                    if (!isBetweenStates)
                    {
                        return false;
                    }

                    // A short upward box cast, half-extents 0.8 x 0.5 x 0.8 and 0.1 units long
                    // from the player. Only colliders whose names contain "Candle" count.
                    IEnumerable<RaycastHit> overlaps = new List<RaycastHit>(Physics.BoxCastAll(myPlayerTransform.transform.position, new Vector3(0.8f, 0.5f, 0.8f), Vector3.up, Quaternion.identity, 0.1f, LayerMask.GetMask(new string[] { "DefaultPlusOnlyWithSelf" })));
                    overlaps = overlaps.Where((RaycastHit r) => r.collider.gameObject.name.Contains("Candle"));
                    if (overlaps.Count() > 0)
                    {
                        Vector3 positionToMoveTo = new Vector3();
                        for (int i = 0; i < overlaps.Count(); ++i)
                        {
                            // Sums the horizontal vectors from each touching candle to the player,
                            // then normalizes. Candles at +x and +z of the player give
                            // (-1,0,-1)/√2, pointing away from both.
                            positionToMoveTo += (myPlayerTransform.transform.position - overlaps.ElementAt(i).collider.gameObject.transform.position).MultiplyBy(
                                1f, 0f, 1f);
                        }
                        workingVector.Value = positionToMoveTo.normalized;
                        consecutiveCandleFlees++;
                        return true;
                    }
                    return false;
                }),
                new OrderedStateful.GetActions(() =>
                {
                    // Flee distance grows with repeated flees. With 0 or 1 flees it is 0.15, with
                    // 2 it is 0.15+1^1.4*0.1 = 0.25, and with 3 it is 0.15+2^1.4*0.1 ≈ 0.41.
                    float dist = consecutiveCandleFlees < 2 ? 0.15f : 0.15f + Mathf.Pow(consecutiveCandleFlees - 1, 1.4f) * 0.1f;
                    TravelAtLeastDistance travelAtLeast = new TravelAtLeastDistance(null, myPlayerTransform, workingVector.Value, dist);
                    return new List<State>() { travelAtLeast };
                }));

            // velocityCheck is an anchor that only moves when the player gets 0.2 units away from
            // it. The condition keeps returning true after 2 s until the player actually leaves
            // that radius.
            OrderedStateful.Heuristic unstuckHeuristic = new OrderedStateful.Heuristic(
                new Bool(() =>
                {
                    float distance = (velocityCheck - myPlayerTransform.position).magnitude;
                    if (distance < 0.2f) { notMovingTimer += Time.deltaTime; }
                    else { notMovingTimer = 0f; velocityCheck = myPlayerTransform.position; }
                    return notMovingTimer > 2f;
                }),
                new OrderedStateful.GetActions(() =>
                    {
                        // Random horizontal direction from a cube sample with y zeroed. The player
                        // is pushed at least 1 unit that way to break free.
                        Vector3 dir = Random.RangeVector(-Vector3.one, Vector3.one).MultiplyBy(1f, 0f, 1f).normalized;
                        TravelAtLeastDistance travelAtLeast = new TravelAtLeastDistance(null, myPlayerTransform, dir, 1f);
                        return new List<State>() { travelAtLeast };
                    }
                ));

            if (myPlayer.inputSourceType == PlayerProfile.PlayerType.AI_Hard)
            {
                results.Add(unstuckHeuristic); // Gets stuck easily due to separation etc
                results.Add(fallbackHeuristic); // Fallback
            }
            else
            {
                if (myPlayer.inputSourceType == PlayerProfile.PlayerType.AI_Medium)
                {
                    results.Add(unstuckHeuristic);
                }
                results.Add(candleTouchedHeuristic);
                results.Add(fallbackHeuristic); // Fallback
            }

            return results;
        }

        /// <summary>
        /// Dequeues one state and marks the AI as inside a state, which suppresses the candle
        /// heuristic until a completion callback clears the flag.
        /// </summary>
        private List<State> GetNextAiState()
        {
            if (outstandingStates.Count > 0)
            {
                isBetweenStates = false;
                return new List<State> { outstandingStates.Dequeue() };
            }
            return new List<State>();
        }

        /// <summary>
        /// Plans a full batch of states for the player's difficulty. Hard plans one target or one
        /// candle push per call, while Easy and Medium plan whole routes.
        /// </summary>
        public void UpdateStates()
        {
            if (outstandingStates.Count > 0)
            {
                return; // The AI never independently checks if they're stuck. They're assumed to be doing a specific thing then finish it. Do not fill the queue repeatedly
            }
            if (myPlayer.inputSourceType == PlayerProfile.PlayerType.AI_Easy)
            {
                List<State> newStates = new List<State>();
                if (isTimeShort)
                {
                    // Just generate a couple that are not necessarily the shortest route but still make centralized burnt chunks
                    List<Vector3> targetZones = new List<Vector3>();
                    // Up to 5 points whose burn band is below Underbaked, or unknown. Index 0 is
                    // then the player's own position, so the loop's first trio starts from where
                    // the player stands.
                    GetRawPositions(targetZones, QueasyBakeCake.ScoreBand.Underbaked, 5);
                    targetZones.Insert(0, myPlayerTransform.position);
                    Vector3 previous = myPlayerTransform.position;
                    for (int i = 0; i < targetZones.Count; ++i)
                    {
                        float dist = (targetZones[i] - previous).magnitude;
                        // Timeout is 1.3x the straight-line travel time. For example, 4 units at
                        // speed 5 gives 1.04 s.
                        float time = dist / playerMoveSpeed * 1.3f;
                        newStates.Add(new GoToPosAndDoThing(null, myPlayerTransform, null, targetZones[i], 0.8f, _ => { return; }, 1f, Vector3.right, Vector3.forward, null, time));
                        Vector3 dir = (previous - targetZones[i]).normalized;
                        // One input pointing from the target back toward the previous point,
                        // followed by a fixed 0.8 s pause.
                        newStates.Add(new InputThenWaitForCondition(() => { return true; }, -1f, new InputThenWaitForCondition.InputState(false, false, dir.x, dir.z)));
                        newStates.Add(new RandomDelay(0.8f, 0.8f));
                        previous = targetZones[i];
                    }
                }
                else
                {
                    // Samples 16 points over the cake's renderer bounds, shuffles them, and chains
                    // those that can be reached without crossing a wall.
                    var bounds_c = myCake.GetComponentInChildren<Renderer>().bounds;
                    List<Vector2> targetZones = BSPGenerator.GetRandomPoints(cakeSectionScoresDim_c, Vector2.zero, new Vector2(bounds_c.min.x, bounds_c.min.z), new Vector2(bounds_c.max.x, bounds_c.max.z));
                    targetZones.Shuffle();
                    Vector3 previous = myPlayerTransform.position;
                    for (int zone = 0; zone < targetZones.Count; ++zone)
                    {
                        Vector3 target = new Vector3(targetZones[zone].x, myPlayerTransform.position.y, targetZones[zone].y);
                        // Checked from the last accepted target rather than the player, so each
                        // leg of the chained route is wall-free. Rejected points do not advance
                        // previous.
                        if (IsClearOfWalls(previous, target))
                        {
                            // Tolerance 0.3, random speed 0.3 to 0.9 and a fixed 2 s timeout. The
                            // completion callback reopens the candle heuristic.
                            newStates.Add(new GoToPosAndDoThing(null, myPlayerTransform, null, target, 0.3f,
                                _ =>
                                {
                                    isBetweenStates = true; // Gets setback
                                }, Random.Range(0.3f, 0.9f),
                                direction: Vector3.right, facing: Vector3.forward, null, 2f)
                                );
                            previous = target;
                        }
                    }
                }
                outstandingStates.EnqueueAll(newStates);

            }
            else if (myPlayer.inputSourceType == PlayerProfile.PlayerType.AI_Medium)
            {
                List<Vector3> targetPositions = new List<Vector3>();
                if (isTimeShort)
                {
                    // Up to 7 points below Underbaked, or with unknown burn, taken from anywhere
                    // on the cake rather than the current quadrant.
                    GetRawPositions(targetPositions, QueasyBakeCake.ScoreBand.Underbaked, 7);
                }
                else
                {
                    // Points in the current quadrant whose burn is below Great, or unknown, and
                    // that are not near a candle.
                    GetMediumAiPositions(targetPositions, QueasyBakeCake.ScoreBand.Great);
                }

                // Index 0 is the route's start. OrderForPathing never places it in the returned
                // order.
                targetPositions.Insert(0, myPlayerTransform.position);
                // Returns indices into targetPositions, excluding 0, in visiting order. It is
                // empty when no candidates exist or no obstruction-free order visits all of them.
                Queue<int> positionList = OrderForPathing(targetPositions, 0.39999998f, false);
                List<State> newStates = new List<State>();
                // With no route, timeout starts at 6, so the next five empty refills each dash 1
                // unit diagonally. The sixth resets the counter and rotates quadrant with nothing
                // queued. Quadrant 0 dashes toward (1,0,-1).
                if (positionList.Count == 0)
                {
                    timeout--;
                    if (timeout >= 1)
                    {
                        Vector3 fillDash = quadrant == 0 ? new Vector3(1f, 0f, -1f) : quadrant == 1 ? new Vector3(-1f, 0f, -1f) : quadrant == 2 ? new Vector3(-1f, 0f, 1f) : new Vector3(1f, 0f, 1f);
                        newStates.Add(new TravelAtLeastDistance(null, myPlayerTransform, fillDash, 1f, _ => { isBetweenStates = true; }, 1f, extentsForCast: 0.4f));
                        outstandingStates.EnqueueAll(newStates);
                        return;
                    }
                    else if (timeout <= 0)
                    {
                        timeout = timeout_c;
                        QuadrantIncrement();
                        return;
                    }

                }
                // Any found route restores the full count of empty refills allowed.
                timeout = timeout_c;
                Vector3 previous = myPlayerTransform.position;

                while (positionList.Count > 0)
                {
                    int nextIndex = positionList.Dequeue();
                    if (isTimeShort)
                    {
                        float dist = (targetPositions[nextIndex] - previous).magnitude;
                        float time = dist / playerMoveSpeed * 1.3f;
                        newStates.Add(new GoToPosAndDoThing(null, myPlayerTransform, null, targetPositions[nextIndex], 0.8f, _ => { return; }, 1f, Vector3.right, Vector3.forward, null, time));
                        Vector3 dir = (previous - targetPositions[nextIndex]).normalized;
                        newStates.Add(new InputThenWaitForCondition(() => { return true; }, -1f, new InputThenWaitForCondition.InputState(false, false, dir.x, dir.z)));
                        newStates.Add(new RandomDelay(0.8f, 0.8f));
                    }
                    else
                    {
                        // Speed is 60 to 80 percent of normal, and the timeout is 1.5x the travel
                        // time at that speed. For example, 3 units at speed 5 with spd 0.75 gives
                        // 3/3.75*1.5 = 1.2 s.
                        float spd = Random.Range(0.6f, 0.8f);
                        float time = ((targetPositions[nextIndex] - previous).magnitude / (spd * playerMoveSpeed)) * 1.5f;
                        newStates.Add(new GoToPosAndDoThing(null, myPlayerTransform, null, targetPositions[nextIndex], 0.5f,
                            _ =>
                            {
                                isBetweenStates = true; // Gets setback
                            }, spd,
                            direction: Vector3.right, facing: Vector3.forward, null, time)
                            );
                    }
                    previous = targetPositions[nextIndex];
                }
                outstandingStates.EnqueueAll(newStates);
                if (newStates.Count > 0)
                {
                    // only switch quadrant if this quadrant has results
                    QuadrantIncrement();
                    // A successful route also resets the escalating candle flee distance.
                    consecutiveCandleFlees = 0;
                }
            }
            else if (myPlayer.inputSourceType == PlayerProfile.PlayerType.AI_Hard)
            {
                List<Vector3AndSpeed> poses = new List<Vector3AndSpeed>();
                List<State> newStates = new List<State>();
                // Returns either candle-phase waypoints or a single grid target. It may add
                // nothing, in which case nothing is queued this call.
                GetHardAiPositions(poses);

                // Start marker only. The loop starts at 1, so it just seeds the first distance
                // estimate.
                poses.Insert(0, new Vector3AndSpeed(myPlayerTransform.position, 0f, 1f, 1f));
                Vector3 previousVec3 = myPlayerTransform.position;
                for (int i = 1; i < poses.Count; ++i)
                {
                    Vector3AndSpeed pos = poses[i];
                    float dist = (pos.vector3 - previousVec3).magnitude;
                    // A speed of zero or less counts as 0.4 of move speed. For example, a grid
                    // target 2 units away with playerMoveSpeed 5 and multiplier 0.8 gets
                    // 2/(0.4*5)*0.8 = 0.8 s.
                    float time = (dist / ((pos.speedNmlz > 0 ? pos.speedNmlz : 0.4f) * playerMoveSpeed)) * pos.timeoutMultiplier;
                    // Negative speed marks a grid-roaming target, which QueasyBakeGoToPosVarySpeed
                    // drives with its own speed control.
                    if (pos.speedNmlz < 0)
                    {
                        newStates.Add(new QueasyBakeGoToPosVarySpeed(myPlayerTransform, myCake, pos.vector3, pos.tolerance,
                            _ =>
                            {
                                isBetweenStates = true; // Gets setback
                            }, time
                            ));
                    }
                    else
                    {
                        GoToPosAndDoThing toState = new GoToPosAndDoThing(null, myPlayerTransform, null, pos.vector3, pos.tolerance,
                            _ =>
                            {
                            }, pos.speedNmlz,
                            direction: Vector3.right, facing: Vector3.forward, null, time)
                        {

                            // Candle approach and push waypoints must report success three times
                            // before the state completes.
                            NumSuccessesRequired = 3
                        };
                        newStates.Add(toState);
                        // Only fixed-speed waypoints advance the start point used for the next
                        // distance estimate.
                        previousVec3 = pos.vector3;
                    }
                }
                outstandingStates.EnqueueAll(newStates);
            }
        }

        /// <summary>
        /// Samples 5 points in the current quadrant. 0 covers x center→max and z min→center, 1
        /// covers x min→center and z min→center, 2 covers x min→center and z center→max, and 3
        /// covers both upper halves. Points are dropped if off valid cake, within 0.7 of a candle,
        /// or at or above the burn threshold.
        /// </summary>
        private void GetMediumAiPositions(List<Vector3> targetPositions, QueasyBakeCake.ScoreBand burnThreshold)
        {
            Bounds bounds_c = myCake.GetComponentInChildren<Renderer>().bounds;
            // Squared so it can be compared directly with sqrMagnitude without a square root.
            float distSq_c = 0.7f * 0.7f;
            Vector2 start = new Vector2(quadrant == 1 || quadrant == 2 ? bounds_c.min.x : bounds_c.center.x, quadrant <= 1 ? bounds_c.min.z : bounds_c.center.z);
            Vector2 end = new Vector2(quadrant == 1 || quadrant == 2 ? bounds_c.center.x : bounds_c.max.x, quadrant <= 1 ? bounds_c.center.z : bounds_c.max.z);

            List<Vector2> downVecs = BSPGenerator.GetRandomPoints(5, Vector2.zero, start, end);
            for (int i = downVecs.Count - 1; i >= 0; --i)
            {
                Vector3 positionToCheck = new Vector3(downVecs[i].x, myPlayerTransform.position.y, downVecs[i].y);
                if (!QueasyBakeCake.IsCakePositionValid(myCake, positionToCheck)) { continue; }

                bool isNearCandle = false;
                for (int j = 0; j < myCake.CandleObjects.Count; ++j)
                {
                    // Distance includes the height difference between the player's y and the
                    // candle's position.
                    if ((positionToCheck - myCake.CandleObjects[j].transform.position).sqrMagnitude < distSq_c)
                    {
                        isNearCandle = true;
                        break;
                    }
                }
                if (isNearCandle) { continue; }

                QueasyBakeCake.ScoreBand? burnScore = QueasyBakeCake.GetCakePositionBurn(myCake, positionToCheck);
                // A null burn band is treated as acceptable, so unknown spots are kept.
                if (burnScore != null && burnScore >= burnThreshold)
                {
                    continue;
                }


                targetPositions.Add(positionToCheck);
            }
        }

        /// <summary>
        /// Scans 32 shuffled points over the whole cake and stops once the list holds maxPositions
        /// entries. The count includes anything already in the list when the method is called.
        /// </summary>
        private void GetRawPositions(List<Vector3> targetPositions, QueasyBakeCake.ScoreBand maxScoreExclusive, int maxPositions)
        {
            Bounds bounds_c = myCake.GetComponentInChildren<Renderer>().bounds;
            List<Vector2> downVecs = BSPGenerator.GetRandomPoints(32, Vector2.zero, new Vector2(bounds_c.min.x, bounds_c.min.z), new Vector2(bounds_c.max.x, bounds_c.max.z));
            downVecs.Shuffle();
            for (int i = downVecs.Count - 1; i >= 0; --i)
            {
                if (targetPositions.Count >= maxPositions) { break; }
                Vector3 positionToCheck = new Vector3(downVecs[i].x, myPlayerTransform.position.y, downVecs[i].y);
                if (!QueasyBakeCake.IsCakePositionValid(myCake, positionToCheck)) { continue; }

                QueasyBakeCake.ScoreBand? burnScore = QueasyBakeCake.GetCakePositionBurn(myCake, positionToCheck);
                if (burnScore != null && burnScore >= maxScoreExclusive)
                {
                    continue;
                }


                targetPositions.Add(positionToCheck);
            }
        }

        /// <summary>
        /// Builds pairwise travel distances by box-casting between every pair of points, treating
        /// hits on candles or walls as blocked. It then runs a breadth-first branch-and-bound over
        /// visiting orders from index 0. Partial paths are pruned once they are no shorter than the
        /// best complete path. The result is the best complete order, or empty.
        /// </summary>
        private static Queue<int> OrderForPathing(List<Vector3> positions, float extents, bool canRemovePoints = false)
        {
            List<List<float>> distances = new List<List<float>>();
            List<bool> clearOfObstructions = new List<bool>();
            for (int i = 0; i < positions.Count; ++i)
            {
                clearOfObstructions.Add(false);
            }
            for (int i = 0; i < positions.Count; ++i)
            {
                distances.Add(new List<float>());
                // Entries with j≤i are placeholders, so distances[i][j] can be indexed for every
                // j. Only j>i hold real values, which is why the search takes the Min of both
                // orientations.
                for (int j = 0; j <= i; ++j)
                {
                    distances[i].Add(float.MaxValue);
                }

                for (int j = i + 1; j < positions.Count; ++j)
                {
                    Vector3 moveVec = positions[j] - positions[i];
                    // The vertical component is forced to 1, so each cast tilts upward and the
                    // stored distance includes that unit. A horizontal gap of (3,4) is stored as
                    // √26 ≈ 5.10.
                    moveVec = new Vector3(moveVec.x, 1f, moveVec.z);
                    // Use extents of player, raycast forward. Ignore DefaultOnlyWithSelf layers - where on cake
                    IEnumerable<RaycastHit> overlaps = new List<RaycastHit>(Physics.BoxCastAll(positions[i], new Vector3(extents, 0.38f, extents), moveVec.normalized, Quaternion.identity, moveVec.magnitude, LayerMask.GetMask(new string[] { "DefaultPlusOnlyWithSelf", "CollideOnlyWithSelf" })));
                    overlaps = overlaps.Where((RaycastHit r) => r.collider.gameObject.name.Contains("Candle") || r.collider.gameObject.name.Contains("Wall"));
                    if (overlaps.Count() == 0)
                    {
                        distances[i].Add(moveVec.magnitude);
                        // Marks both ends of an open edge. This only matters when canRemovePoints
                        // drops points that have no open edge at all.
                        clearOfObstructions[i] = true;
                        clearOfObstructions[j] = true;
                    }
                    else
                    {
                        distances[i].Add(float.MaxValue);
                    }
                }
            }

            Queue<PathingHelper> helpers = new Queue<PathingHelper>();
            PathingHelper initial = new PathingHelper();

            // Index 0 is never unvisited. PathingHelper.current defaults to 0, so every path
            // starts there.
            for (int i = 1; i < positions.Count; ++i)
            {
                if (!canRemovePoints || clearOfObstructions[i])
                {
                    initial.unvisited.Add(i);
                }
            }
            helpers.Enqueue(initial);

            PathingHelper best = null;
            while (helpers.Count > 0)
            {
                PathingHelper helper = helpers.Dequeue();

                // Quickly just go through all and see if there are any obvious shortest paths
                for (int i = 0; i < helper.unvisited.Count; ++i)
                {
                    int idx = helper.unvisited[i];
                    float score = Mathf.Min(distances[helper.current][idx], distances[idx][helper.current]);

                    // Past 100 queued partial paths, any edge longer than 3 is skipped. This
                    // narrows the search so it terminates in reasonable time.
                    if (helpers.Count > 100)
                    {
                        // After 100, just give up and force a shorter route
                        if (score < float.MaxValue && score > 3f)
                        {
                            continue;
                        }
                    }

                    if (score < float.MaxValue)
                    {
                        // Each branch gets its own copies of the unvisited and visited
                        // collections, so sibling paths never share state.
                        PathingHelper helperCopy = new PathingHelper();
                        helperCopy.unvisited = new List<int>(helper.unvisited);
                        helperCopy.unvisited.RemoveAt(i);
                        helperCopy.visited = new Queue<int>(helper.visited);
                        helperCopy.visited.Enqueue(idx);
                        helperCopy.current = idx;
                        helperCopy.accumulatedDistance = helper.accumulatedDistance + score;
                        // A path with nothing left unvisited becomes the best if it is shorter.
                        // Incomplete paths are only kept while they still beat the current best.
                        if (helperCopy.unvisited.Count == 0)
                        {
                            if (best == null || helperCopy.accumulatedDistance < best.accumulatedDistance)
                            {
                                best = helperCopy;
                            }
                        }
                        else if (best == null || helperCopy.accumulatedDistance < best.accumulatedDistance)
                        {
                            helpers.Enqueue(helperCopy);
                        }
                    }
                }
            }

            if (best != null)
            {
                return best.visited;
            }

            return new Queue<int>();
        }

        /// <summary>
        /// One partial route: its last index, its length so far, the indices left to visit, and the
        /// order taken.
        /// </summary>
        class PathingHelper
        {
            public int current;
            public float accumulatedDistance;
            public List<int> unvisited = new List<int>();
            public Queue<int> visited = new Queue<int>();
        }

        /// <summary>
        /// Works in two phases. While candles remain unevaluated, one call plans a route to one
        /// candle and a drive through it toward a wall, falling back to a short wiggle. Afterwards,
        /// each call picks at most one grid section to visit, searching outward from the player's
        /// tile.
        /// </summary>
        private void GetHardAiPositions(List<Vector3AndSpeed> targetPositions)
        {
            if (candlesEvaluated.Count < myCake.CandleObjects.Count)
            {
                List<GameObject> unevaluatedCandles = new List<GameObject>();
                for (int i = 0; i < myCake.CandleObjects.Count; ++i)
                {
                    GameObject candle = myCake.CandleObjects[i];
                    if (!candlesEvaluated.Contains(myCake.CandleObjects[i]))
                    {
                        Vector3 modelDirection = candle.transform.rotation * Vector3.up;
                        // A candle counts as tipped over, and presumably animating, when its up
                        // axis is more than 60 degrees from world up (dot below 0.5).
                        bool isAnimating = Vector3.Dot(modelDirection, Vector3.up) < 0.5f;
                        // Tipped candles are judged by their QueasyBakeBurner child's position.
                        // Upright ones are judged by their own position. Either one off valid cake
                        // is skipped for good.
                        if (isAnimating && !QueasyBakeCake.IsCakePositionValid(myCake, candle.GetComponentInChildren<QueasyBakeBurner>().transform.position))
                        {
                            candlesEvaluated.Add(candle);
                        }
                        else if (!isAnimating && !QueasyBakeCake.IsCakePositionValid(myCake, candle.transform.position))
                        {
                            candlesEvaluated.Add(candle);
                        }
                        else
                        {
                            unevaluatedCandles.Add(candle);
                        }
                    }
                }

                // Find closest candle
                List<Vector3AndSpeed> results = new List<Vector3AndSpeed>();
                // Every path through the body returns, so the loop body runs at most once per
                // call.
                while (unevaluatedCandles.Count > 0)
                {
                    CandleTarget chosenCandle = null;

                    for (int i = 0; i < unevaluatedCandles.Count; ++i)
                    {
                        GameObject candle = unevaluatedCandles[i];
                        if (chosenCandle != null)
                        {
                            // Skips a candle when the chosen approach point's squared distance is
                            // below the candle's squared distance minus 0.5. For example, with a
                            // chosen value of 4, a candle at 5 is skipped (4 < 4.5), while one at
                            // 4.4 is still tried (4 < 3.9 fails).
                            if ((chosenCandle.positionToMoveTo - myPlayerTransform.position).sqrMagnitude < (candle.transform.position - myPlayerTransform.position).sqrMagnitude - extentPlayer_c + 0.2f)
                            {
                                // Take into account the size of player as well
                                continue;
                            }
                        }

                        // Starts afresh for each candle, so directions compete only within one
                        // candle. A later candle that passes the filter above and has any path
                        // replaces the earlier choice.
                        float bestDistance = float.MaxValue;
                        float tempDist = float.MaxValue;
                        Vector3 tempVec3;
                        // Backwards
                        if (IsCandlePushClearInDirection(candle, Vector3.back, out tempDist, out tempVec3))
                        {
                            List<Vector3AndSpeed> tempResults = new List<Vector3AndSpeed>();
                            // tempVec3 is the cast start point behind the candle, moved to player
                            // height. The push vector has the length of the distance to the first
                            // wall in that direction.
                            CandleTarget newCandle = new CandleTarget(candle, new Vector3(tempVec3.x, myPlayerTransform.transform.position.y, tempVec3.z), Vector3.back * tempDist);
                            // tempDist is overwritten with the walking distance to the approach
                            // point, and that value is what the directions are compared on.
                            if (FindPathToTargetCandle(myPlayerTransform.transform.position, newCandle, tempResults, out tempDist) && tempDist < bestDistance)
                            {
                                bestDistance = tempDist;
                                chosenCandle = newCandle;
                                results = tempResults;
                            }
                        }

                        // Forwards
                        if (IsCandlePushClearInDirection(candle, Vector3.forward, out tempDist, out tempVec3))
                        {
                            List<Vector3AndSpeed> tempResults = new List<Vector3AndSpeed>();
                            CandleTarget newCandle = new CandleTarget(candle, new Vector3(tempVec3.x, myPlayerTransform.transform.position.y, tempVec3.z), Vector3.forward * tempDist);
                            if (FindPathToTargetCandle(myPlayerTransform.transform.position, newCandle, tempResults, out tempDist) && tempDist < bestDistance)
                            {
                                bestDistance = tempDist;
                                chosenCandle = newCandle;
                                results = tempResults;
                            }
                        }

                        // Left
                        if (IsCandlePushClearInDirection(candle, Vector3.left, out tempDist, out tempVec3))
                        {
                            List<Vector3AndSpeed> tempResults = new List<Vector3AndSpeed>();
                            CandleTarget newCandle = new CandleTarget(candle, new Vector3(tempVec3.x, myPlayerTransform.transform.position.y, tempVec3.z), Vector3.left * tempDist);
                            if (FindPathToTargetCandle(myPlayerTransform.transform.position, newCandle, tempResults, out tempDist) && tempDist < bestDistance)
                            {
                                bestDistance = tempDist;
                                chosenCandle = newCandle;
                                results = tempResults;
                            }
                        }

                        // Right
                        if (IsCandlePushClearInDirection(candle, Vector3.right, out tempDist, out tempVec3))
                        {
                            List<Vector3AndSpeed> tempResults = new List<Vector3AndSpeed>();
                            CandleTarget newCandle = new CandleTarget(candle, new Vector3(tempVec3.x, myPlayerTransform.transform.position.y, tempVec3.z), Vector3.right * tempDist);
                            if (FindPathToTargetCandle(myPlayerTransform.transform.position, newCandle, tempResults, out tempDist) && tempDist < bestDistance)
                            {
                                bestDistance = tempDist;
                                chosenCandle = newCandle;
                                results = tempResults;
                            }
                        }
                    }

                    // chosenCandle can be null if all the directions were blocked
                    if (chosenCandle == null)
                    {
                        // Skip all candles for evaluation going forwards
                        candlesEvaluated = myCake.CandleObjects;
                        return;
                    }
                    // Approach waypoints first, then the push waypoint.
                    targetPositions.AddRange(results);
                    Vector3 previousTarget = new Vector3(chosenCandle.positionToMoveTo.x, myPlayerTransform.transform.position.y, chosenCandle.positionToMoveTo.z);
                    // Drives 0.4 units past the wall distance with speed 1, timeout multiplier 2
                    // and tolerance 0.08. A 3-unit push along +x from (2,y,0) ends at (5.4,y,0).
                    targetPositions.Add(new Vector3AndSpeed(previousTarget + chosenCandle.directionToThenTravel + chosenCandle.directionToThenTravel.normalized * 0.4f, 1f, 2f, 0.08f));
                    // Marking the candle here keeps it from being planned again on later calls.
                    candlesEvaluated.Add(chosenCandle.candleObject);

                    // HACK: Lock candle rotations so can pre-plan
                    chosenCandle.candleObject.GetComponentInChildren<Rigidbody>().freezeRotation = true;
                    // One candle is planned per call. The next refill picks the next one from the
                    // player's new position.
                    return;

                }

                // Wiggle for now
                List<Vector2> points = BSPGenerator.GetRandomPoints(8, Vector2.zero, new Vector2(myPlayerTransform.position.x - 2f, myPlayerTransform.position.z - 2f), new Vector2(myPlayerTransform.position.x + 2f, myPlayerTransform.position.z + 2f));
                // Eight random points in a 4x4 square around the player. The first one reachable
                // without any hit is used.
                points.Shuffle();
                for (int i = 0; i < points.Count; ++i)
                {
                    Vector3 target = new Vector3(points[i].x, myPlayerTransform.position.y, points[i].y);
                    if (IsCastClearTo(myPlayerTransform.position, target))
                    {
                        targetPositions.Add(new Vector3AndSpeed(target, 1f, 1f, 0.2f));
                        return;
                    }
                }

                // Last resort
                Vector3 fallbackTarget = new Vector3(points[0].x, myPlayerTransform.position.y, points[0].y);
                // If every cast is blocked, the first shuffled point is used anyway, with a looser
                // tolerance.
                targetPositions.Add(new Vector3AndSpeed(fallbackTarget, 1f, 1f, 0.3f));
            }
            else
            {
                if (isFirstFrameAfterCandles)
                {
                    // Drag becomes twice the value saved at construction, and acceleration time
                    // returns to its original value.
                    myPlayerTransform.GetComponent<Rigidbody>().drag = initialDrag * 2f;
                    myPlayerTransform.GetComponent<shared.move.Movement2D>().TimeToMaxSpeed = initialTimeToMaxSpeed;
                    isFirstFrameAfterCandles = false;
                }

                // Check score around current and adjacent tiles and then travel to first successful one
                int curRow, curCol;
                // Refreshes the player's own tile and its four neighbours right away, instead of
                // waiting for the periodic slice that covers them.
                PositionToSectionIndex(myPlayerTransform.position, myCakeBounds, out curRow, out curCol);
                UpdateCakeSectionScores(curRow, curCol);
                if (curRow > 0)
                {
                    UpdateCakeSectionScores(curRow - 1, curCol);
                }
                if (curRow < cakeSectionScores.Count - 1)
                {
                    UpdateCakeSectionScores(curRow + 1, curCol);
                }
                if (curCol > 0)
                {
                    UpdateCakeSectionScores(curRow, curCol - 1);
                }
                if (curCol < cakeSectionScores[0].Count - 1)
                {
                    UpdateCakeSectionScores(curRow, curCol + 1);
                }

                // From this tile search out layer by layer
                List<List<bool>> lookedAtSections = new List<List<bool>>();
                // Marks tiles already queued or examined, so the outward search visits each tile
                // once.
                for (int i = 0; i < cakeSectionScoresDim_c; ++i)
                {
                    lookedAtSections.Add(new List<bool>());
                    for (int j = 0; j < cakeSectionScoresDim_c; ++j)
                    {
                        lookedAtSections[i].Add(false);
                    }
                }

                // Seeds the search with the four neighbours. The player's own tile is not marked,
                // so it can be queued later from a neighbour.
                List<Vector2> borderOfLookedAtSections = new List<Vector2>();
                if (curRow > 0)
                {
                    borderOfLookedAtSections.Add(new Vector2(curRow - 1, curCol));
                }
                if (curRow < cakeSectionScores.Count - 1)
                {
                    borderOfLookedAtSections.Add(new Vector2(curRow + 1, curCol));
                }
                if (curCol > 0)
                {
                    borderOfLookedAtSections.Add(new Vector2(curRow, curCol - 1));
                }
                if (curCol < cakeSectionScores[0].Count - 1)
                {
                    borderOfLookedAtSections.Add(new Vector2(curRow, curCol + 1));
                }

                // Each dequeued tile queues its unmarked neighbours in shuffled order. The search
                // expands roughly ring by ring, with random order within rings.
                Queue<Vector2> nextIterationChecks = borderOfLookedAtSections.ShuffleToQueue();
                borderOfLookedAtSections.Clear();
                while (nextIterationChecks.Count > 0)
                {
                    Vector2 section = nextIterationChecks.Dequeue();
                    // The last target is neither marked nor expanded from, but its neighbours can
                    // still be reached through other tiles.
                    if (section == previousTarget) { continue; }

                    int row = (int)section.x;
                    int col = (int)section.y;
                    lookedAtSections[row][col] = true;

                    // Qualifies when its band is at or below the current threshold. Burnt off-cake
                    // tiles can only qualify once the threshold reaches Burnt, and the validity
                    // check below rejects them.
                    if (cakeSectionScores[row][col] <= targetScoreThreshold)
                    {

                        // check it hasn't been evaluated here before
                        int key = row * cakeSectionScores[0].Count + col;
                        // Allowed if never targeted, or if its band has risen since it was last
                        // targeted.
                        bool doTheCheck = !evaluatedCakeSections.ContainsKey(key) || evaluatedCakeSections[key] < cakeSectionScores[row][col];

                        if (!doTheCheck)
                        {
                            // There's nothing better for us to do here - move along
                            continue;
                        }

                        // Tile-grid coordinates converted to world space at the player's height.
                        Vector3 targetPosition = SectionIndexToPosition(row, col, myCakeBounds);
                        targetPosition = new Vector3(targetPosition.x, myPlayerTransform.position.y, targetPosition.z);

                        // Check it actually has valid cake to burn on it, not just marked as Raw
                        if (!QueasyBakeCake.IsCakePositionValid(myCake, targetPosition))
                        {
                            continue;
                        }

                        // Both casts run from the player's current position, so a chosen tile is
                        // directly reachable.
                        if (IsClearOfCandles(myPlayerTransform.position, targetPosition) && IsClearOfWalls(myPlayerTransform.position, targetPosition))
                        {
                            // Speed -1 selects the vary-speed state, with timeout multiplier 0.8
                            // and tolerance 0.3.
                            targetPositions.Add(new Vector3AndSpeed(targetPosition, -1f, 0.8f, 0.3f));
                            previousTarget = section;

                            if (!evaluatedCakeSections.ContainsKey(key))
                            {
                                evaluatedCakeSections.Add(key, cakeSectionScores[row][col]);
                            }
                            else
                            {
                                evaluatedCakeSections[key] = cakeSectionScores[row][col];// not actually the score / max - can be a lot higher than expected
                            }
                            // Stops at the first suitable tile, so each call adds at most one grid
                            // target.
                            break;
                        }
                    }

                    // Add the next layer
                    if (row > 0 && !lookedAtSections[row - 1][col])
                    {
                        // Marked when queued, not when dequeued, so no tile is enqueued twice.
                        lookedAtSections[row - 1][col] = true;
                        borderOfLookedAtSections.Add(new Vector2(row - 1, col));
                    }
                    if (row < cakeSectionScores.Count - 1 && !lookedAtSections[row + 1][col])
                    {
                        lookedAtSections[row + 1][col] = true;
                        borderOfLookedAtSections.Add(new Vector2(row + 1, col));
                    }
                    if (col > 0 && !lookedAtSections[row][col - 1])
                    {
                        lookedAtSections[row][col - 1] = true;
                        borderOfLookedAtSections.Add(new Vector2(row, col - 1));
                    }
                    if (col < cakeSectionScores[0].Count - 1 && !lookedAtSections[row][col + 1])
                    {
                        lookedAtSections[row][col + 1] = true;
                        borderOfLookedAtSections.Add(new Vector2(row, col + 1));
                    }
                    borderOfLookedAtSections.Shuffle();
                    nextIterationChecks.EnqueueAll(borderOfLookedAtSections);
                    borderOfLookedAtSections.Clear();
                }

                // If we haven't found a spot then lower the threshold for all future searches
                if (targetPositions.Count == 0 && targetScoreThreshold < QueasyBakeCake.ScoreBand.Burnt)
                {
                    // Raised one band when a full search finds nothing. The next search accepts
                    // more-baked tiles.
                    targetScoreThreshold++;
                }
            }
        }

        /// <summary>
        /// Upright candles cast from 0.9 units lower than their transform. Lateral offsets 0, ±0.25
        /// and ±0.5 are tried in turn, and the first clean cast wins. On failure both outputs are
        /// set to sentinel values.
        /// </summary>
        private static bool IsCandlePushClearInDirection(GameObject targetCandle, Vector3 direction, out float distance, out Vector3 targetPosition)
        {
            Vector3 modelDirection = targetCandle.transform.rotation * Vector3.up;
            bool isAnimating = Vector3.Dot(modelDirection, Vector3.up) < 0.5f;
            Vector3 castOrigin = targetCandle.transform.position - (isAnimating ? Vector3.zero : new Vector3(0f, 0.9f, 0f));
            for (float i = 0f; i < extentPlayer_c; i += 0.25f)
            {
                if (IsCastClearBesidesTarget(targetCandle, castOrigin, direction, i, out distance, out targetPosition))
                {
                    return true;
                }
                if (IsCastClearBesidesTarget(targetCandle, castOrigin, direction, -i, out distance, out targetPosition))
                {
                    return true;
                }
            }
            distance = float.MaxValue;
            targetPosition = Vector3.zero;
            return false;
        }

        /// <summary>
        /// Starts 0.9 units behind the origin, against the direction, and shifted sideways by
        /// offset. It casts a player-sized box 30 units. Success needs a wall ahead and exactly one
        /// candle hit, the target itself. distance is the range to the nearest wall.
        /// </summary>
        private static bool IsCastClearBesidesTarget(GameObject targetCandle, Vector3 origin, Vector3 direction, float offset, out float distance, out Vector3 targetPosition)
        {
            distance = 0f;
            targetPosition = origin;
            // The sideways axis is direction turned 90 degrees about up. For direction (1,0,0) and
            // offset 0.25, the start is origin + (-0.9, 0, -0.25).
            Vector3 startPoint = origin + direction * -0.9f + Quaternion.AngleAxis(90f, Vector3.up) * direction * offset;

            IEnumerable<RaycastHit> raycastResults = new List<RaycastHit>(Physics.BoxCastAll(startPoint, new Vector3(extentPlayer_c, 0.125f, extentPlayer_c), direction, Quaternion.identity, 30f, LayerMask.GetMask(new string[] { "DefaultPlusOnlyWithSelf", "CollideOnlyWithSelf" })));
            IEnumerable<RaycastHit> wallHits = raycastResults.Where((RaycastHit r) => r.collider.gameObject.name.Contains("Wall"));
            // No wall within 30 units means the push has no endpoint. The outputs stay at 0 and
            // origin.
            if (wallHits.Count() == 0)
            {
                return false;
            }

            // Sorted by hit distance so the nearest wall sets the push length.
            RaycastHit firstWall = wallHits.OrderBy((RaycastHit r) => r.distance).First();
            distance = firstWall.distance;
            targetPosition = startPoint;

            raycastResults = raycastResults.Where((RaycastHit r) => r.collider.gameObject.name.Contains("Candle"));
            // Any other candle in the lane, or a target that was not hit at all, fails this
            // offset.
            if (raycastResults.Count() == 1 && raycastResults.ElementAt(0).collider.gameObject.Equals(targetCandle))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any collider on DefaultPlusOnlyWithSelf along the player-sized box path blocks, unless
        /// it is candleToIgnore.
        /// </summary>
        private static bool IsCastClearTo(Vector3 origin, Vector3 targetPosition, GameObject candleToIgnore = null)
        {
            Vector3 moveVec = targetPosition - origin;
            IEnumerable<RaycastHit> raycastResults = new List<RaycastHit>(Physics.BoxCastAll(origin, new Vector3(extentPlayer_c, 0.125f, extentPlayer_c), moveVec.normalized, Quaternion.identity, moveVec.magnitude, LayerMask.GetMask(new string[] { "DefaultPlusOnlyWithSelf" })));
            raycastResults = raycastResults.Where((RaycastHit r) => !r.collider.gameObject.Equals(candleToIgnore));
            if (raycastResults.Count() == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Casts from 0.2 below the origin for the exact origin-to-target distance. Colliders named
        /// with "Model" or "Player" are ignored, so the player does not block itself.
        /// </summary>
        private static bool IsClearOfCandles(Vector3 origin, Vector3 targetPosition)
        {
            Vector3 currToTarget = targetPosition - origin;
            targetPosition += currToTarget.normalized * extentPlayer_c;
            IEnumerable<RaycastHit> raycastResults = new List<RaycastHit>(Physics.BoxCastAll(origin - Vector3.up * 0.2f, new Vector3(extentPlayer_c, 0.125f, extentPlayer_c), currToTarget.normalized, Quaternion.identity, currToTarget.magnitude, LayerMask.GetMask(new string[] { "DefaultPlusOnlyWithSelf" })));
            raycastResults = raycastResults.Where((RaycastHit r) => !r.collider.gameObject.name.Contains("Model") && !r.collider.gameObject.name.Contains("Player"));
            if (raycastResults.Count() == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses a thin box, 0.175 half-width, on the CollideOnlyWithSelf layer only, so only
        /// colliders on that layer count as obstacles.
        /// </summary>
        private static bool IsClearOfWalls(Vector3 origin, Vector3 targetPosition)
        {
            Vector3 currToTarget = targetPosition - origin;
            float col_c = 0.175f;
            targetPosition += currToTarget.normalized * col_c;
            IEnumerable<RaycastHit> raycastResults = new List<RaycastHit>(Physics.BoxCastAll(origin, new Vector3(col_c, 0.1f, col_c), currToTarget.normalized, Quaternion.identity, currToTarget.magnitude, LayerMask.GetMask(new string[] { "CollideOnlyWithSelf" })));
            raycastResults = raycastResults.Where((RaycastHit r) => !r.collider.gameObject.name.Contains("Model") && !r.collider.gameObject.name.Contains("Player"));
            if (raycastResults.Count() == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries a straight walk. If that is blocked, it tries an L-shaped route moving along z
        /// first, then one moving along x first. For a player at (0,0) and target (3,4), the
        /// straight route costs 5 and an L route costs 4+3 = 7. Waypoints use speed 0.5 and
        /// tolerance 0.08.
        /// </summary>
        private static bool FindPathToTargetCandle(Vector3 currentPos, CandleTarget chosenCandle, List<Vector3AndSpeed> targetPositions, out float totalDistance)
        {
            // Walk there
            if (IsCastClearTo(currentPos, chosenCandle.positionToMoveTo))
            {
                targetPositions.Add(new Vector3AndSpeed(chosenCandle.positionToMoveTo, 0.5f, 1f, 0.08f));
                totalDistance = (chosenCandle.positionToMoveTo - currentPos).magnitude;
            }
            else
            {
                Vector3 otherCorner1 = new Vector3(currentPos.x, currentPos.y, chosenCandle.positionToMoveTo.z);
                if (IsCastClearTo(currentPos, otherCorner1) && IsCastClearTo(otherCorner1, chosenCandle.positionToMoveTo))
                {
                    targetPositions.Add(new Vector3AndSpeed(otherCorner1, 0.5f, 1f, 0.08f));
                    targetPositions.Add(new Vector3AndSpeed(chosenCandle.positionToMoveTo, 0.5f, 1f, 0.08f));
                    totalDistance = (otherCorner1 - currentPos).magnitude + (chosenCandle.positionToMoveTo - otherCorner1).magnitude;
                }
                else
                {
                    Vector3 otherCorner2 = new Vector3(chosenCandle.positionToMoveTo.x, currentPos.y, currentPos.z);
                    if (IsCastClearTo(currentPos, otherCorner2) && IsCastClearTo(otherCorner2, chosenCandle.positionToMoveTo))
                    {
                        targetPositions.Add(new Vector3AndSpeed(otherCorner2, 0.5f, 1f, 0.08f));
                        targetPositions.Add(new Vector3AndSpeed(chosenCandle.positionToMoveTo, 0.5f, 1f, 0.08f));
                        totalDistance = (otherCorner2 - currentPos).magnitude + (chosenCandle.positionToMoveTo - otherCorner2).magnitude;
                    }
                    else
                    {
                        // No route
                        totalDistance = float.MaxValue;
                        return false;
                    }
                }
            }

            return true;
        }

        private static Vector3 SectionIndexToPosition(int row, int col, Bounds myCakeBounds)
        {
            // NOTE: Needs to match up with the algorithm used in ClearAllCandlesInAreas
            float x = myCakeBounds.center.x + (col - (cakeSectionScoresDim_c / 2f)) * (myCakeBounds.size.x + 1f) / cakeSectionScoresDim_c;
            float z = myCakeBounds.center.z + (row - (cakeSectionScoresDim_c / 2f)) * (myCakeBounds.size.z + 1f) / cakeSectionScoresDim_c;
            return new Vector3(x, myCakeBounds.center.y, z);
        }

        /// <summary>
        /// Shifts by half the widened span, divides by the span, and truncates. Both axes are
        /// scaled by the x size plus 1. With size.x 7, a position at center.x-4 gives col 0 and one
        /// at center.x gives col 8, matching SectionIndexToPosition.
        /// </summary>
        private static void PositionToSectionIndex(Vector3 position, Bounds myCakeBounds, out int row, out int col)
        {
            Vector3 positionInGrid = position - myCakeBounds.center + ((myCakeBounds.size.x + 1f) / 2f) * Vector3.one;
            positionInGrid = positionInGrid / (myCakeBounds.size.x + 1f);
            row = (int)(positionInGrid.z * cakeSectionScoresDim_c);
            col = (int)(positionInGrid.x * cakeSectionScoresDim_c);
        }

        /// <summary>
        /// Off-cake tiles become Burnt, which UpdateCakeSectionScores never overwrites. They stay
        /// excluded unless the threshold reaches Burnt.
        /// </summary>
        private void RemoveSectionIfInvalid(int row, int col)
        {
            // HACK: Should probably have a C# list of the valid tiles somewhere - this is not super efficient, but shouldn't be done that often anyway
            Vector3 centerOfTile = SectionIndexToPosition(row, col, myCakeBounds);
            bool valid = QueasyBakeCake.IsCakePositionValid(myCake, centerOfTile);
            if (!valid)
            {
                cakeSectionScores[row][col] = QueasyBakeCake.ScoreBand.Burnt;
            }
        }

        private void UpdateCakeSectionScores(int row, int col)
        {
            // Burnt is final for a tile, so it is never rescored.
            if (cakeSectionScores[row][col] == QueasyBakeCake.ScoreBand.Burnt) return;

            Vector3 centerOfTile = SectionIndexToPosition(row, col, myCakeBounds);
            // Samples a radius of extents.x/16 around the tile position. For example, extents of
            // 3.5 give about 0.22.
            cakeSectionScores[row][col] = myCake.ApproximateScoreInArea(centerOfTile, myCakeBounds.extents.x / cakeSectionScoresDim_c);
        }

        /// <summary>
        /// Each time the countdown passes zero, it refreshes one slice of rows and moves to the
        /// next slice. For example, with 16 rows and 4 slices, slices cover rows 0-3, 4-7, 8-11 and
        /// 12-15. The last slice always runs to the final row.
        /// </summary>
        private void UpdateAllCakeSectionsScores(float dt)
        {
            timeUntilNextPartialUpdate -= dt;
            if (timeUntilNextPartialUpdate < 0f)
            {
                // Adding the interval instead of resetting keeps the average cadence steady when a
                // frame overshoots.
                timeUntilNextPartialUpdate += QueasyBakeCake.updateInterval;
                // Just incase something goes wrong
                if (++currPartialIndex >= QueasyBakeCake.numPartialUpdatesPerCycle)
                {
                    currPartialIndex = 0;
                }


                int numRowsPerPartialUpdate = cakeSectionScores.Count / QueasyBakeCake.numPartialUpdatesPerCycle;
                UpdatePartialCakeSectionsScores(numRowsPerPartialUpdate * currPartialIndex, currPartialIndex == QueasyBakeCake.numPartialUpdatesPerCycle - 1 ? cakeSectionScores.Count : numRowsPerPartialUpdate * (currPartialIndex + 1));

            }
        }

        /// <summary>
        /// Rows from rowMin inclusive to rowMax exclusive, every column.
        /// </summary>
        private void UpdatePartialCakeSectionsScores(int rowMin, int rowMax)
        {
            for (int i = rowMin; i < rowMax; ++i)
            {
                for (int j = 0; j < cakeSectionScores[i].Count; ++j)
                {
                    UpdateCakeSectionScores(i, j);
                }
            }
        }

        /// <summary>
        /// A planned candle push: the approach point at player height, the push vector whose length
        /// is the distance to the wall, and the candle that gets locked and marked as evaluated.
        /// </summary>
        class CandleTarget
        {
            public Vector3 positionToMoveTo;
            public Vector3 directionToThenTravel;
            public GameObject candleObject;

            public CandleTarget(GameObject candleObject, Vector3 targetPosition, Vector3 thenMoveDirection)
            {
                this.candleObject = candleObject;
                this.positionToMoveTo = targetPosition;
                this.directionToThenTravel = thenMoveDirection;
            }
        }
    }
}
