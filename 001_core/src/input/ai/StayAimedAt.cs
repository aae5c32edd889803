/*
 * Produces input that turns one direction toward another until they line up within a tolerance.
 * Both directions come from callbacks on every update. The turn's sign depends on which way their
 * cross product points along axisOfRotation. While aligned, onTargeted runs on each update and can
 * press A or end the state through the static helpers. The state also ends on an optional timeout
 * or when any step throws.
 */
using core;
using UnityEngine;

namespace input.ai
{
    public class StayAimedAt : State
    {
        public delegate Vector3 GetVector();

        GetVector getFromMyObject;
        GetVector getToTargetObject;
        Vector3 axisOfRotation;
        float angleTolerance;
        float angleDeltaPerSecond;
        /// <summary>
        /// A non-positive value disables the timeout; SetTimeout arms it.
        /// </summary>
        float timeout = -1f;

        Callbacks.Void onTimeout;

        public delegate void OnTargeted(StayAimedAt thisState);
        OnTargeted onTargeted;

        GetNextState nextState;
        bool isDoneOnceTargeted;
        bool shouldContinueOnNull;

        bool isSteering;
        bool isZ;

        /// <summary>
        /// Seconds since the first update; DelayAOnTarget reads it.
        /// </summary>
        float lifetime;

        public StayAimedAt(GetNextState nextState, GetVector fromObject, GetVector target, Vector3 axisOfRotation, float angleTolerance, float angleDelta, bool isDoneOnceTargeted, bool shouldContinueOnNull, OnTargeted onTargeted, bool isSteering = true, bool isZ = false)
        {
            this.nextState = nextState;
            this.getFromMyObject = fromObject;
            this.getToTargetObject = target;
            this.axisOfRotation = axisOfRotation;
            this.angleTolerance = angleTolerance;
            this.angleDeltaPerSecond = angleDelta;
            this.isDoneOnceTargeted = isDoneOnceTargeted;
            this.shouldContinueOnNull = shouldContinueOnNull;
            this.onTargeted = onTargeted;
            this.isSteering = isSteering;
            this.isZ = isZ;
        }

        public void SetTimeout(float timeout, Callbacks.Void onTimeout)
        {
            this.timeout = timeout;
            this.onTimeout = onTimeout;
        }

        public override bool OnUpdate(float dt, out State[] nextStates)
        {
            // Only the axes are cleared each update; the A button keeps whatever onTargeted last
            // set.
            this.horizontalInput = 0f;
            this.verticalInput = 0f;

            base.OnUpdate(dt, out nextStates);

            // Fires on the update where the remaining time reaches zero, and only if it was still
            // positive.
            bool timeToTimeout = this.timeout > 0f && timeout - dt <= 0f;
            timeout -= dt;

            this.lifetime += dt;

            if (timeToTimeout)
            {
                nextStates = nextState != null ? new State[] { nextState() } : null;

                if (onTimeout != null)
                {
                    onTimeout();
                }

                return true;
            }
            else
            {
                try
                {
                    Vector3 myObjectVector = getFromMyObject();
                    Vector3 targetObjectVector = getToTargetObject();

                    var angle = Vector3.Angle(myObjectVector, targetObjectVector);
                    Vector3 cross = Vector3.Cross(myObjectVector, targetObjectVector);
                    bool negAngle = Vector3.Dot(cross, axisOfRotation) < 0f;

                    if (angle > angleTolerance)
                    {
                        if (isSteering)
                        {
                            // Gives full input unless the remaining angle fits within one update's
                            // turn. At 180 degrees per second and dt 0.02, one update turns 3.6
                            // degrees, so an angle of 1.8 gives 0.5 and an angle of 10 gives 1.
                            var ratioOfAngleToAngleDelta = Mathf.Min(1f, Mathf.Abs(angle) / (this.angleDeltaPerSecond * dt));
                            horizontalInput = ratioOfAngleToAngleDelta * (negAngle ? -1 : 1);

                        }
                        else
                        {
                            // Without steering, the axes take the target direction itself, using z
                            // or y as the vertical part.
                            horizontalInput = targetObjectVector.normalized.x;
                            verticalInput = isZ ? targetObjectVector.normalized.z : targetObjectVector.normalized.y;
                        }
                    }
                    else
                    {
                        if (onTargeted != null)
                        {
                            onTargeted(this);
                        }

                        // onTargeted runs first, so AdvanceState called from it ends the state on
                        // this same update with the new next state.
                        if (isDoneOnceTargeted)
                        {
                            nextStates = nextState != null ? new State[] { nextState() } : null;
                            return true;
                        }
                    }

                    return false;
                }
                catch
                {
                    nextStates = shouldContinueOnNull && nextState != null ? new State[] { nextState() } : null;
                    return true;
                }
            }
        }

        public static void PushAOnTarget(StayAimedAt current)
        {
            // A stays held from here on because OnUpdate never clears it, so IsAButtonHit is true
            // only on the first such update.
            current.isAButtonHit = true;
        }

        /// <summary>
        /// This helper takes an extra argument, so it must be wrapped to serve as OnTargeted. A is
        /// held only once lifetime exceeds delay.
        /// </summary>
        public static void DelayAOnTarget(StayAimedAt current, float delay)
        {
            current.isAButtonHit = current.lifetime > delay;
        }

        public static void AdvanceState(StayAimedAt current, GetNextState nextState)
        {
            current.isDoneOnceTargeted = true;
            current.nextState = nextState;
        }
    }
}
