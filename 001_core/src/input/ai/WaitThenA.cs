/*
 * Overrides an interposed input source: A reads as hit for one tick every waitTime seconds, and
 * every other button and axis reads neutral. The countdown runs in UpdateA, which
 * Game.Instance.Updater.RegisterForUpdateNoPause registers on construction and Dispose
 * unregisters.
 */
using core;
using player;
using time;
using UnityEngine;

namespace input.ai
{
    public class WaitThenA : InputInterposerBase
    {

        private bool isAButtonHit;

        private float waitTime = 2f;
        private float maxWaitTime;

        public WaitThenA(IInputSource desiredAiInput, PlayerProfile targetPlayer, PlayerProfile.PlayerType aiType, float waitTime = 2f) : base(desiredAiInput, targetPlayer, aiType, aiType)
        {
            this.maxWaitTime = waitTime;
            this.waitTime = waitTime;
            Game.Instance.Updater.RegisterForUpdateNoPause(UpdateA);
        }

        public override void Dispose()
        {
            base.Dispose();
            Game.Instance.Updater.UnregisterForUpdateNoPause(UpdateA);
        }

        public void UpdateA(float dt)
        {
            waitTime -= dt;
            // With waitTime 2 and ticks of 0.5, the timer reads 1.5, 1, 0.5, 0, then -0.5. A is
            // hit on the fifth tick, and the timer goes back to 2, dropping the overshoot.
            this.isAButtonHit = waitTime < 0f;

            if (waitTime < 0f)
            {
                waitTime = maxWaitTime;
            }

        }

        public override bool IsAButtonHit()
        {
            return this.isAButtonHit;
        }

        public override bool IsAButtonReleased()
        {
            return false;
        }

        public override bool IsBButtonHit()
        {
            return false;
        }

        public override bool IsBButtonReleased()
        {
            return false;
        }

        public override bool IsPauseButtonHit()
        {
            return false;
        }

        public override bool IsPauseButtonReleased()
        {
            return false;
        }

        public override float GetVerticalInput()
        {
            return 0f;
        }

        public override float GetHorizontalInput()
        {
            return 0f;
        }
    }
}
