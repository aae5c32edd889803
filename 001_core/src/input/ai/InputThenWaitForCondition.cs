/*
 * Plays a scripted list of inputs, one entry per update, and then reports done when a supplied
 * condition holds. Each update first clears the axes and buttons, so an entry lasts exactly one
 * update. The base OnUpdate runs before that clearing, so a button set in two consecutive entries
 * reads as a fresh hit only on the first. The condition is not consulted until the whole list has
 * been played. With a positive retryTimeout, the list restarts from the beginning each time that
 * much time passes.
 */
using core;
using UnityEngine;

namespace input.ai
{
    public class InputThenWaitForCondition : State
    {
        public struct InputState
        {
            public bool isADown;
            public bool isBDown;
            public float vert;
            public float horiz;

            /// <summary>
            /// The constructor takes horiz before vert, the reverse of the field order.
            /// </summary>
            public InputState(bool isADown, bool isBDown, float horiz, float vert)
            {
                this.isADown = isADown;
                this.isBDown = isBDown;
                this.vert = vert;
                this.horiz = horiz;
            }
        }


        private InputState[] inputs = null;
        /// <summary>
        /// -1 means nothing has been played yet; the first update sets it to 0.
        /// </summary>
        int inputsIndex = -1;
        float timeoutTimer = -1f;
        float retryTimeout;

        Callbacks.Bool condition;

        bool hasGivenInput = false;

        public InputThenWaitForCondition(Callbacks.Bool condition, float retryTimeout, params InputState[] inputs) : base()
        {
            this.inputs = inputs;
            this.condition = condition;
            this.retryTimeout = retryTimeout;
            // A non-positive retryTimeout stores -1. The retry branch in OnUpdate then never
            // fires, because the timer only decreases from a negative value.
            this.timeoutTimer = retryTimeout > 0f ? retryTimeout : -1f;
        }

        public InputThenWaitForCondition(Callbacks.Bool condition, Callbacks.Void onEnter, float retryTimeout, params InputState[] inputs) : base(onEnter)
        {
            this.inputs = inputs;
            this.condition = condition;
            this.retryTimeout = retryTimeout;
            this.timeoutTimer = retryTimeout > 0f ? retryTimeout : -1f;
        }

        public override bool OnUpdate(float dt, out State[] nextStates)
        {
            base.OnUpdate(dt, out nextStates);

            verticalInput = 0f;
            horizontalInput = 0f;
            isAButtonHit = false;
            isBButtonHit = false;

            if (!hasGivenInput)
            {
                inputsIndex = 0;
                hasGivenInput = true;
            }

            // Retry fires on the update where the remaining time would drop below zero. For
            // example, with retryTimeout 1 and dt 0.4 the timer goes 1, 0.6, 0.2; the third update
            // restarts at entry 0 and refills the timer to 1, discarding the leftover.
            if (timeoutTimer >= 0f && timeoutTimer - dt < 0f)
            {
                inputsIndex = 0;
                timeoutTimer = retryTimeout;
            }
            else
            {
                timeoutTimer -= dt;
            }

            if (inputsIndex >= 0 && inputsIndex < inputs.Length)
            {
                DoInput(inputsIndex);
                inputsIndex++;
            }
            else if (hasGivenInput)
            {
                // Reached only after the last entry. From then on the condition's result is
                // returned on every update.
                return condition();
            }

            return false;
        }

        void DoInput(int inputIndex)
        {
            isAButtonHit = inputs[inputIndex].isADown;
            isBButtonHit = inputs[inputIndex].isBDown;
            verticalInput = inputs[inputIndex].vert;
            horizontalInput = inputs[inputIndex].horiz;
        }
    }
}
