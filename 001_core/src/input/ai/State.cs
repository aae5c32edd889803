/*
 * Base class for scripted AI input. Subclasses write the protected button and axis fields in
 * OnUpdate, and the query methods read them back as an input source. OnUpdate returns whether the
 * state has finished and passes out any states to follow. Hit and release are judged against the
 * previous update's value, which the base OnUpdate records, so subclasses call it before changing
 * the button fields.
 */
using core;
using System;
using UnityEngine;

namespace input.ai
{
    public abstract class State : IInputSource, IUndisposable
    {
        public delegate State GetNextState();

        /// <summary>
        /// Set to true to keep the last buttons and axes after OnExit instead of clearing them.
        /// </summary>
        public bool ShouldNotCleanInputOnExit { private get; set; }

        protected bool isAButtonHit;
        protected bool isAButtonPrev;

        protected bool isBButtonHit;
        protected bool isBButtonPrev;

        protected bool isPauseButtonHit;
        protected bool isPauseButtonPrev;


        protected float horizontalInput;
        protected float verticalInput;

        private Callbacks.Void onEnter;

        public State() : base()
        {
        }

        public State(Callbacks.Void onEnter) : base()
        {
            this.onEnter = onEnter;
        }

        public virtual void Dispose()
        {
        }

        public virtual void Undispose()
        {
        }

        public virtual void OnEnter()
        {
            if (onEnter != null)
            {
                onEnter();
            }
        }

        public virtual void OnExit()
        {
            if (!ShouldNotCleanInputOnExit)
            {
                this.isAButtonHit = false;
                this.isBButtonHit = false;
                this.horizontalInput = 0f;
                this.verticalInput = 0f;
            }
        }

        public virtual bool OnUpdate(float dt, out State[] nextStates)
        {
            // Copies current into previous. With A held over two updates, IsAButtonHit is true
            // after the first update and false after the second.
            this.isAButtonPrev = this.isAButtonHit;
            this.isBButtonPrev = this.isBButtonHit;
            nextStates = null;
            return false;
        }

        public virtual float GetHorizontalInput()
        {
            return this.horizontalInput;
        }

        public virtual float GetVerticalInput()
        {
            return this.verticalInput;
        }

        public virtual bool IsAButtonHit()
        {
            return this.isAButtonHit && !this.isAButtonPrev;
        }

        public virtual bool IsAButtonReleased()
        {
            // True only after the update in which the button goes from held to not held.
            return !isAButtonHit && this.isAButtonPrev;
        }


        public virtual bool IsBButtonHit()
        {
            return this.isBButtonHit && !this.isBButtonPrev;
        }

        public virtual bool IsBButtonReleased()
        {
            return !isBButtonHit && this.isBButtonPrev;
        }

        /// <summary>
        /// AI states never report the pause button.
        /// </summary>
        public bool IsPauseButtonHit()
        {
            return false;
        }

        public bool IsPauseButtonReleased()
        {
            return false;
        }
    }
}
