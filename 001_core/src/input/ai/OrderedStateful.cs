/*
 * Runs a priority-ordered list of heuristics over a stack of AI input states. Each update, the
 * heuristics ahead of the one in control are evaluated in order. The first that returns true
 * disposes the whole stack, rebuilds it from its actions on top of a DoNothing, and enters the
 * first action. Once only DoNothing is left, every heuristic becomes eligible again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace input.ai
{
    public class OrderedStateful : StateMachine
    {
        public class Heuristic
        {
            public core.Callbacks.Bool evaluate;
            public GetActions getActions;

            public Heuristic(core.Callbacks.Bool howToEvaluate, GetActions howToGetActions)
            {
                this.evaluate = howToEvaluate;
                this.getActions = howToGetActions;
            }
        }

        public delegate List<State> GetActions();
        List<Heuristic> heuristics;
        /// <summary>
        /// Index of the heuristic that built the current stack; int.MaxValue means none, so all
        /// heuristics are evaluated.
        /// </summary>
        int currentHeuristicIndex = int.MaxValue;

        public OrderedStateful(player.PlayerProfile targetPlayer, player.PlayerProfile.PlayerType inputType, List<Heuristic> orderedHeuristics) : base(new DoNothing(), targetPlayer, inputType)
        {
            this.heuristics = orderedHeuristics;
        }

        protected override void OnUpdate(float dt)
        {
            base.OnUpdate(dt);

            if (!canUpdate)
            {
                return;
            }

            if (currentState is DoNothing)
            {
                if (currentStates.Count == 0 || (currentStates.Count == 1 && currentStates.Peek() is DoNothing))
                {
                    currentHeuristicIndex = int.MaxValue;
                }
            }

            // Because the bound is strict, neither the controlling heuristic nor any after it can
            // interrupt its actions. A match sets the index to h, which ends the loop.
            for (int h = 0; h < currentHeuristicIndex && h < heuristics.Count; h++)
            {
                var heuristic = heuristics[h];
                if (heuristic.evaluate())
                {

                    if (currentState != null)
                    {
                        currentState.Dispose();
                    }
                    currentState = null;

                    while (currentStates.Count > 0)
                    {
                        currentStates.Pop().Dispose();
                    }

                    // DoNothing sits at the bottom so the finished stack matches the reset check
                    // above.
                    currentStates.Push(new DoNothing());

                    List<State> actions = heuristic.getActions();
                    // Pushed in reverse so actions[0] ends up on top and runs first.
                    for (int i = actions.Count - 1; i >= 0; i--)
                    {
                        currentStates.Push(actions[i]);
                    }

                    currentState = currentStates.Peek();

                    currentState.OnEnter();

                    currentHeuristicIndex = h;
                }
            }
        }
    }
}
