/*
 * Drives an AI player's input from a stack of states. Once a minigame has started, the top state
 * runs each frame, and its stick and A/B button answers are what the input interfaces report. A
 * state's update can finish it, which pops it, and can queue new states, which are pushed above
 * whatever remains. The replaced state gets OnExit at once, and the new top gets OnEnter on the
 * next update. Dispose and Undispose move the stack aside and back while leaving and rejoining the
 * game updater.
 */
using System;
using System.Collections.Generic;
using minigame;
using player;
using time;

namespace input.ai
{
    public class StateMachine : IInputSource, IWantMinigameState, IUndisposable, IAHit, IAReleased, IBHit, IBReleased, IPauseHit, IPauseReleased, IVertical, IHorizontal, IDisposable
    {
        protected Stack<State> currentStates;
        /// <summary>
        /// The state that last ran; comparing it with the stack's top is how OnUpdate notices a
        /// change and calls OnEnter.
        /// </summary>
        protected State currentState;

        /// <summary>
        /// Stays false until OnMinigameStart, so registered updates do nothing before a minigame
        /// starts.
        /// </summary>
        protected bool canUpdate;

        public PlayerProfile targetPlayer { get; protected set; }

        /// <summary>
        /// Holds states while disposed; popping them back in Undispose restores the original order.
        /// </summary>
        private Stack<State> disposedStates;
        private bool hasBeenDisposed;

        public StateMachine(State initialState, PlayerProfile targetPlayer, PlayerProfile.PlayerType inputType)
        {
            this.targetPlayer = targetPlayer;

            currentStates = new Stack<State>();
            disposedStates = new Stack<State>();

            currentState = initialState; 
            currentStates.Push(initialState);

            initialState.OnEnter();
            core.Game.Instance.Updater.RegisterForUpdate(OnUpdate);

            canUpdate = false;
        }

        /// <summary>
        /// The stack constructor pushes the array in order, so the last element is on top and runs
        /// first.
        /// </summary>
        public StateMachine(State[] statesFilo, PlayerProfile targetPlayer, PlayerProfile.PlayerType inputType)
        {
            this.targetPlayer = targetPlayer;

            currentStates = new Stack<State>(statesFilo);
            disposedStates = new Stack<State>();
            currentState = currentStates.Peek();
            currentState.OnEnter();
            
            core.Game.Instance.Updater.RegisterForUpdate(OnUpdate);

            canUpdate = false;
        }

        /// <summary>
        /// Dispose checks hasBeenDisposed, so running it again here does nothing.
        /// </summary>
        ~StateMachine()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (!hasBeenDisposed)
            {
                while (currentStates.Count > 0)
                {
                    // Pops from the top, so disposedStates ends reversed and Undispose's pops
                    // rebuild the same order.
                    State state = currentStates.Pop();
                    disposedStates.Push(state);
                    state.Dispose();
                }

                core.Game.Instance.Updater.UnregisterForUpdate(OnUpdate);
                hasBeenDisposed = true;
            }
        }

        public virtual void Undispose()
        {
            if (hasBeenDisposed)
            {
                while (disposedStates.Count > 0)
                {
                    State state = disposedStates.Pop();
                    currentStates.Push(state);
                    state.Undispose();
                }

                core.Game.Instance.Updater.RegisterForUpdate(OnUpdate);
                hasBeenDisposed = false;
            }
        }

        public void OnMinigameStart()
        {
            canUpdate = true;
        }

        public void OnMinigameEnd()
        {
            canUpdate = false;
        }

        protected virtual void OnUpdate(float dt)
        {
            // An empty stack has nothing left to run.
            if (!canUpdate || currentStates.Count == 0)
            {
                return;
            }
            
            if (currentState != currentStates.Peek()) // State was changed last frame
            {
                currentState = currentStates.Peek(); // set current to top of stack
                currentState.OnEnter();
            }
            
            // The state reports whether it is finished and may hand back states to run next.
            bool actionComplete = currentState.OnUpdate(dt, out State[] qState);

            if (actionComplete)
            {
                currentStates.Pop();
            }

            if (qState != null)
            {
                // Pushed last to first, so qState[0] ends on top; queuing {A, B} runs A, then B.
                for (int i = qState.Length - 1; i >= 0; --i)
                {
                    currentStates.Push(qState[i]);
                }
            }

            if (actionComplete || qState != null)
            {
                // currentState still refers to the state that just ran, so it is the one exited;
                // the new top is entered next update.
                currentState.OnExit();
            }

        }

        public float GetHorizontalInput()
        {
            // After the last state pops, this still asks that state, as currentState is not
            // cleared.
            return currentState.GetHorizontalInput();
        }

        public float GetVerticalInput()
        {
            return currentState.GetVerticalInput();
        }

        public bool IsAButtonHit()
        {
            return currentState.IsAButtonHit();
        }

        public bool IsAButtonReleased()
        {
            return currentState.IsAButtonReleased();
        }

        public bool IsBButtonHit()
        {
            return currentState.IsBButtonHit();
        }

        public bool IsBButtonReleased()
        {
            return currentState.IsBButtonReleased();
        }

        public bool IsPauseButtonHit()
        {
            // Pause is never pressed by this input source.
            return false;
        }

        public bool IsPauseButtonReleased()
        {
            return false;
        }
    }
}
