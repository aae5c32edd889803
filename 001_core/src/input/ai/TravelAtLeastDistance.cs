/*
 * Moves an object a set distance along a direction by turning that direction into stick input. The
 * goal is a fixed point: the start position plus the direction times the distance. Progress is
 * measured only along the direction, so sideways drift neither helps nor hurts. The state ends
 * when the goal is reached, an interrupt condition holds, a timeout runs out or the box cast finds
 * the way blocked. In each case it hands back the next state.
 */
using core;
using UnityEngine;

namespace input.ai
{
    public class TravelAtLeastDistance : State
    {
        GetNextState nextState;
        Transform myTransform;

        Vector3 targetDirection;
        Vector3 targetPosition;
        public delegate void ThingToDo(State thisState);
        ThingToDo thingToDo;

        float maxInputNormalizedMagnitude;
        Vector3 horizMoveAxis;
        Vector3 vertMoveAxis;
        Callbacks.Bool interruptCondition;
        float timeout;
        float extentsForCast;

        Callbacks.TVoid<Vector3> getTarget;

        /// <summary>
        /// Unset move axes are x and z. With extentsForCast above 0, the travel also ends once a box
        /// of that half size, cast along the direction over the distance left, meets a solid
        /// collider that is not the object's own.
        /// </summary>
        public TravelAtLeastDistance(GetNextState nextState, Transform current, Vector3 targetDirection, float minimumDistance, ThingToDo thingToDo = null, float maxInputNormalizedMagnitude = 1f, Vector3 horizMoveAxis = default, Vector3 vertMoveAxis = default, Callbacks.Bool interruptCondition = null, float timeout = -1f, float extentsForCast = 0f)
        {
            // Zero axes are replaced here. The other constructor passes its axes through unchanged
            // and never enables the box cast.
            Construct(nextState, current, targetDirection, minimumDistance, thingToDo, maxInputNormalizedMagnitude, horizMoveAxis == Vector3.zero ? Vector3.right : horizMoveAxis, vertMoveAxis == Vector3.zero ? Vector3.forward : vertMoveAxis, interruptCondition, timeout);
            this.extentsForCast = extentsForCast;
        }

        public TravelAtLeastDistance(GetNextState nextState, Transform current, Callbacks.TVoid<Vector3> getTarget, ThingToDo thingToDo, float maxInputNormalizedMagnitude, Vector3 horizMoveAxis, Vector3 vertMoveAxis, Callbacks.Bool interruptCondition = null, float timeout = -1f)
        {
            Construct(nextState, current, Vector3.zero, 0f, thingToDo, maxInputNormalizedMagnitude, horizMoveAxis, vertMoveAxis, interruptCondition, timeout);
            // The target offset is read on the first update, not now.
            this.getTarget = getTarget;
        }

        private void Construct(GetNextState nextState, Transform current, Vector3 targetDirection, float minimumDistance, ThingToDo thingToDo, float maxInputNormalizedMagnitude, Vector3 horizMoveAxis, Vector3 vertMoveAxis, Callbacks.Bool interruptCondition, float timeout)
        {
            this.nextState = nextState;
            this.myTransform = current;
            this.targetDirection = targetDirection.normalized;
            // A zero direction stays zero after normalizing, so the goal is the start point and
            // the first update finishes.
            this.targetPosition = current.position + (targetDirection.normalized * minimumDistance);
            this.thingToDo = thingToDo;
            this.maxInputNormalizedMagnitude = maxInputNormalizedMagnitude;
            this.horizMoveAxis = horizMoveAxis;
            this.vertMoveAxis = vertMoveAxis;
            this.interruptCondition = interruptCondition;
            this.timeout = timeout;
        }

        public override bool OnUpdate(float dt, out State[] nextStates)
        {
            if (getTarget != null)
            {
                this.targetDirection = getTarget();
                // getTarget supplies an offset rather than a unit direction, and its full length
                // is the distance to travel. Clearing getTarget makes it a one-off.
                this.targetPosition = myTransform.position + this.targetDirection;
                this.targetDirection = this.targetDirection.normalized;
                getTarget = null;
            }

            base.OnUpdate(dt, out nextStates);


            // Signed distance left along the direction; it goes negative after an overshoot, which
            // also counts as arrival. For example, with direction +x, distance 5 and a start at x
            // 0, position x 4.995 leaves 0.005, which is under the 0.01 threshold.
            var myDistanceToTarget = Vector3.Dot(targetDirection, targetPosition - myTransform.position);

            // thingToDo runs only when the goal is reached, not on interrupt, timeout or blockage.
            if (myDistanceToTarget < .01f && thingToDo != null)
            {
                thingToDo(this);
            }

            // The checks short-circuit in order, so the box cast runs only when nothing else has
            // ended the state.
            if (myDistanceToTarget < 0.01f || (interruptCondition != null && interruptCondition()) || (timeout > 0f && timeout - dt <= 0f) || IsBlocked(myDistanceToTarget))
            {
                this.horizontalInput = 0f;
                this.verticalInput = 0f;
                nextStates = nextState != null ? new State[] { nextState() } : null;
                return true;
            }
            else
            {
                var projectedMoveX = Vector3.Dot(targetDirection, horizMoveAxis);
                var projectedMoveY = Vector3.Dot(targetDirection, vertMoveAxis);

                // The input is the direction projected onto the two move axes, capped at the given
                // magnitude. A normalized (1,0,1) with the default axes gives about (0.707,
                // 0.707), and a cap of 0.5 scales it to about (0.354, 0.354).
                var projectedMoveClamped = Vector2.ClampMagnitude(new Vector2(projectedMoveX, projectedMoveY), maxInputNormalizedMagnitude);
                horizontalInput = projectedMoveClamped.x;
                verticalInput = projectedMoveClamped.y;

                // The timeout shrinks only on updates that continue. A value of -1 never triggers,
                // because the check needs a positive value.
                timeout -= dt;

                return false;
            }
        }

        private bool IsBlocked(float distanceLeft)
        {
            // The box is axis-aligned and triggers are skipped. Hits on this transform, or on
            // colliders whose rigidbody sits on it, are ignored so the object's own colliders
            // don't block it.
            return extentsForCast > 0f && System.Array.Exists(Physics.BoxCastAll(myTransform.position, Vector3.one * extentsForCast, targetDirection, Quaternion.identity, distanceLeft, Physics.DefaultRaycastLayers),
                hit => !hit.collider.isTrigger && hit.collider.transform != myTransform && (hit.collider.attachedRigidbody == null || hit.collider.attachedRigidbody.transform != myTransform));
        }
    }
}
