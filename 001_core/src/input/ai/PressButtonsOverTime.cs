/*
 * Replays a timed sequence of inputs and then finishes. Each entry's timeFromPrevious is the wait
 * after the previous entry; for the first entry, the wait is counted from the first update. At
 * most one entry is applied per update, and its values stay until the next entry replaces them.
 * The state finishes on the same update that applies the last entry, handing back the state built
 * by nextState, if there is one.
 */
using core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace input.ai
{
    public class PressButtonsOverTime : State
    {
        public struct InputState
        {
            public bool isADown;
            public bool isBDown;
            public float vert;
            public float horiz;
            public float timeFromPrevious;

            public InputState(float timeFromPrevious, bool isADown, bool isBDown, float vert = 0f, float horiz = 0f)
            {
                this.timeFromPrevious = timeFromPrevious;
                this.isADown = isADown;
                this.isBDown = isBDown;
                this.vert = vert;
                this.horiz = horiz;
            }
        }

        private GetNextState nextState;
        private Queue<InputState> inputSequence = null;
        private float timeUntilInput;


        public PressButtonsOverTime(GetNextState nextState, params InputState[] inputSequence)
        {
            Initialize(nextState, inputSequence);
        }
        public PressButtonsOverTime(InputState initialInputs, GetNextState nextState, params InputState[] inputSequence)
        {
            // Setting the Prev flags as well makes a button given here read as already held, not
            // freshly hit, before the first update.
            this.isAButtonHit = initialInputs.isADown;
            this.isAButtonPrev = initialInputs.isADown;
            this.isBButtonHit = initialInputs.isBDown;
            this.isBButtonPrev = initialInputs.isBDown;
            this.verticalInput = initialInputs.vert;
            this.horizontalInput = initialInputs.horiz;
            Initialize(nextState, inputSequence);
        }

        private void Initialize(GetNextState nextState, params InputState[] inputSequence)
        {
            this.nextState = nextState;
            this.inputSequence = new Queue<InputState>(inputSequence);
            // With an empty sequence this value never matters: the queue is already empty, so the
            // first update finishes.
            this.timeUntilInput = inputSequence.Length > 0 ? this.inputSequence.Peek().timeFromPrevious : float.MaxValue;
        }

        public override bool OnUpdate(float dt, out State[] nextStates)
        {
            base.OnUpdate(dt, out nextStates);

            this.timeUntilInput -= dt;
            if (timeUntilInput <= 0f && inputSequence.Count > 0)
            {
                var input = inputSequence.Dequeue();
                this.isAButtonHit = input.isADown;
                this.isBButtonHit = input.isBDown;
                this.verticalInput = input.vert;
                this.horizontalInput = input.horiz;

                if (inputSequence.Count > 0)
                {
                    // Adding instead of assigning carries any overshoot forward. With delays 0.5
                    // then 0.3 and dt 0.2, the timer reads 0.3, 0.1, then -0.1, where the first
                    // entry applies and the timer becomes 0.2. The next update reaches 0.0,
                    // applies the second entry and finishes.
                    this.timeUntilInput += this.inputSequence.Peek().timeFromPrevious;
                }
            }

            if (inputSequence.Count == 0)
            {
                nextStates = nextState != null ? new State[] { nextState() } : null;
                return true;
            }

            return false;
        }
    }
}
