/*
 * Drives the A and B buttons for an AI player, toggling each one independently. A channel toggles
 * only when its value is at or below 0 or at or above 1 and core.Random.RangeTimed accepts the
 * difficulty's delay. After a toggle it waits MINIMUM_TIME_BETWEEN seconds before it can toggle
 * again. Toggles alternate press and release, so a hit registers on every second toggle.
 */
using core;
using input.ai;
using player;
using UnityEngine;

namespace minigame.BalloonBrouhaha
{
    public class BalloonBrouhahaAI : State
    {
        public delegate float HowToGetValue();

        HowToGetValue pumpAValue;
        HowToGetValue pumpBValue;

        float expectedPumpDelay;

        float timeUntilNewA;
        float timeUntilNewB;

        const float MINIMUM_TIME_BETWEEN = 0.2f;

        public BalloonBrouhahaAI(HowToGetValue pumpAValue, HowToGetValue pumpBValue, PlayerProfile.PlayerType aiDifficulty)
        {
            this.pumpAValue = pumpAValue;
            this.pumpBValue = pumpBValue;
            // AI_Hard gets a random delay between 0 and 0.05, AI_Medium gets 0.23, and any other
            // type gets 0.4.
            this.expectedPumpDelay = aiDifficulty == PlayerProfile.PlayerType.AI_Hard ? core.Random.Range(0f, .05f) : (aiDifficulty == PlayerProfile.PlayerType.AI_Medium ? .23f : .4f);
        }

        public override bool OnUpdate(float dt, out State[] nextStates)
        {
            base.OnUpdate(dt, out nextStates);

            if (timeUntilNewA <= 0f)
            {
                if ((pumpAValue() <= 0f || pumpAValue() >= 1f) && core.Random.RangeTimed(expectedPumpDelay))
                {
                    this.isAButtonHit = !this.isAButtonHit;

                    timeUntilNewA = MINIMUM_TIME_BETWEEN;
                }
            }
            else
            {
                // The cooldown counts down only while it is above zero. After that, the channel is
                // checked on every update until it toggles.
                timeUntilNewA -= dt;
            }

            if (timeUntilNewB <= 0f)
            {
                if ((pumpBValue() <= 0f || pumpBValue() >= 1f) && core.Random.RangeTimed(expectedPumpDelay))
                {
                    this.isBButtonHit = !this.isBButtonHit;

                    this.timeUntilNewB = MINIMUM_TIME_BETWEEN;
                }
            }
            else
            {
                this.timeUntilNewB -= dt;
            }

            return false;
        }
    }
}
