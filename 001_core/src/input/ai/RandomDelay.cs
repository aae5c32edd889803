/*
 * Gives neutral input for a random time between the two bounds, then finishes with no follow-up
 * state, calling onFinish on that update.
 */
using core;
using time;
using UnityEngine;

namespace input.ai
{
    public class RandomDelay : State
    {
        private float delayTime;

        private Callbacks.Void onFinish;

        public RandomDelay(float minDelayTime, float maxDelayTime, Callbacks.Void onFinish = null) : base()
        {
            this.delayTime = core.Random.Range(minDelayTime, maxDelayTime);
            this.onFinish = onFinish;
        }

        public override bool OnUpdate(float dt, out State[] nextStates)
        {
            base.OnUpdate(dt, out nextStates);

            this.isAButtonHit = false;
            this.isBButtonHit = false;
            this.horizontalInput = 0f;
            this.verticalInput = 0f;

            nextStates = null;

            // The countdown uses time.Time.deltaTime, not the dt argument, and ends only once the
            // remaining time is below zero.
            this.delayTime -= time.Time.deltaTime;
            bool isDone = delayTime < 0f;

            if (isDone && onFinish != null)
            {
                onFinish();
            }

            return isDone;
        }
    }
}
