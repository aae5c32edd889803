using core;
using UnityEngine;

namespace input.ai
{
    /// <summary>
    /// Steers toward a position until the object has been within tolerance of it for NumSuccessesRequired
    /// updates in a row, then does the thing and hands over to the state from nextState. The interrupt
    /// condition or the timeout end it early, without the thing. Only the distance along the two move axes
    /// counts.
    /// </summary>
    public class GoToPosAndDoThing : State
    {
        GetNextState nextState;
        Transform myTransform;
        Callbacks.TVoid<Vector3> getTarget;
        Vector3 targetPosition;
        float tolerance;
        TravelAtLeastDistance.ThingToDo thingToDo;
        float speedNmlz;
        Vector3 direction;
        Vector3 facing;
        Callbacks.Bool interruptCondition;
        float timeout;
        int numSuccesses;

        public int NumSuccessesRequired { get; set; } = 1;

        /// <summary>
        /// getTarget, when given, is read every update in place of targetPosition, to follow a moving
        /// target. direction and facing are the world axes that the horizontal and vertical inputs move
        /// along.
        /// </summary>
        public GoToPosAndDoThing(GetNextState nextState, Transform current, Callbacks.TVoid<Vector3> getTarget, Vector3 targetPosition, float tolerance, TravelAtLeastDistance.ThingToDo thingToDo, float speedNmlz, Vector3 direction, Vector3 facing, Callbacks.Bool interruptCondition, float timeout)
        {
            this.nextState = nextState;
            this.myTransform = current;
            this.getTarget = getTarget;
            this.targetPosition = targetPosition;
            this.tolerance = tolerance;
            this.thingToDo = thingToDo;
            this.speedNmlz = speedNmlz;
            this.direction = direction;
            this.facing = facing;
            this.interruptCondition = interruptCondition;
            this.timeout = timeout;
        }

        public override bool OnUpdate(float dt, out State[] nextStates)
        {
            base.OnUpdate(dt, out nextStates);

            if (getTarget != null)
            {
                targetPosition = getTarget();
            }

            Vector3 toTarget = targetPosition - myTransform.position;
            // x along direction, y along facing.
            var onAxes = new Vector3(Vector3.Dot(toTarget, direction), Vector3.Dot(toTarget, facing), 0f);
            bool isWithin = onAxes.magnitude <= tolerance;
            numSuccesses = isWithin ? numSuccesses + 1 : 0;

            // As in TravelAtLeastDistance, only a positive timeout runs out.
            bool isTimedOut = timeout > 0f && timeout - dt <= 0f;
            timeout -= dt;

            bool isDone = numSuccesses >= NumSuccessesRequired;
            if (isDone || (interruptCondition != null && interruptCondition()) || isTimedOut)
            {
                horizontalInput = 0f;
                verticalInput = 0f;
                if (isDone && thingToDo != null)
                {
                    thingToDo(this);
                }
                nextStates = nextState != null ? new State[] { nextState() } : null;
                return true;
            }

            // Within tolerance it lets go to settle there; outside it steers straight at the target.
            Vector3 input = isWithin ? Vector3.zero : onAxes.normalized * speedNmlz;
            horizontalInput = input.x;
            verticalInput = input.y;
            return false;
        }
    }
}
