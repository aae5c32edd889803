namespace minigame.Dreams
{
	using core;
	using input;
	using minigame.common;
	using player;
	using shared;
	using System;
	using System.Collections.Generic;
	using time;
	using UnityEngine;

	/// <summary>
	/// Presses A after a random delay once a fruit enters the trigger box, and holds it until every
	/// fruit has left.
	/// </summary>
	public class DreamsAI_Waking : IAHit, IAReleased, IHaveCollisionProxy, IUndisposable
	{
		private float detectionToATimeFudge;
		private float currTimeToA = -1;
		private List<DreamsFruit> detectedObjects = new List<DreamsFruit>();
		private bool isAButtonHit;
		private bool isAButtonPrev;
		private bool hasBeenDisposed;

		/// <summary>
		/// Construct an AI for use while Waking
		/// </summary>
		/// <param name="myPlayer">
		/// The player being controlled. Its type determines how much the AI is able to do 
		/// effectively, with AI_Hard being able to handle more difficult scenarios than 
		/// AI_Easy.
		/// </param>
		/// <param name="proxyObject">The object to which to attach the collision detection</param>
		public DreamsAI_Waking(PlayerProfile myPlayer, GameObject proxyObject)
		{
			var playerType = myPlayer.inputSourceType;

			// This is the maximum amount of time that we will wait after detecting a
			// fruit to hit 'A' (relevant for 'standing' fruit only).  For flying fruit,
			// this parameter will be somewhat ignored, though it will determine how often
			// the AI can react to new objects that come into its area
			// Distance out * 2 / Average speed = time to collide at some average speed,
			// if it will have detected it by the time it's within 50% of collision, then
			// it will be able to time its collision pretty precisely
			// 4.5 / 5 * 2 / ((9.5 + 7)/2) * 0.5 = .24 seconds, which is the for AI 1,
			// 4.5 / 5 * 2 / ((9.5 + 7)/2) = 0.48 seconds, which is for for AI 2,
			// giving AI 2 about 2.0x the leeway that AI 1 gets (because the rectangles
			// are about 2x as big)
			this.detectionToATimeFudge = playerType == PlayerProfile.PlayerType.AI_Hard ? 0.25f : 
				playerType == PlayerProfile.PlayerType.AI_Medium ? 0.6f : 0.9f;

			// AI_Hard will use the smallest collision box, easier AIs bigger ones
			var boxHeightRange = playerType == PlayerProfile.PlayerType.AI_Hard ? new Vector2(3.2f, 4.2f) :
				playerType == PlayerProfile.PlayerType.AI_Medium ? new Vector2(5.2f, 7.2f) : new Vector2(7, 9f);

			var myProxy = proxyObject.AddComponent<CollisionPresenceProxy>();

			proxyObject.transform.localScale = new Vector3(
				1f,
				core.Random.Range(boxHeightRange.x, boxHeightRange.y), 
				1);
			// Uses the height just set. Lifting by half of it makes a box centered on the object
			// start at the parent's origin.
			proxyObject.transform.localPosition = 
				new Vector3(0, proxyObject.transform.localScale.y / 2, 0);
			var box = proxyObject.AddComponent<BoxCollider>();

			// this is a trigger because we will always end up being in some dangerous position, as the goal
			// is to be inside the box but not get the fruit (eventually)
			box.isTrigger = true;

			// signal we're ready to process collision messages
			myProxy.RegisterHandler(this);

			Game.Instance.Updater.RegisterForUpdate(this.OnUpdate);
		}

		public void Dispose()
		{
			if (!this.hasBeenDisposed)
			{
				Game.Instance.Updater.UnregisterForUpdate(this.OnUpdate);
				this.hasBeenDisposed = true;
			}
		}

		public void Undispose()
		{
			if (this.hasBeenDisposed)
			{
				Game.Instance.Updater.RegisterForUpdate(this.OnUpdate);
				this.hasBeenDisposed = false;
			}
		}

		~DreamsAI_Waking()
		{
			this.Dispose();
		}

		public void HandleCollisionEnter(GameObject other, string args)
		{
			var fruit = other.GetComponent<DreamsFruit>();

			// Each fruit is kept once, so the single Remove on exit clears it.
			if (fruit != null && !this.detectedObjects.Contains(fruit))
			{
				this.detectedObjects.Add(fruit);
			}
		}

		public void HandleCollisionExit(GameObject other, string args)
		{
			var fruit = other == null ? null : other.GetComponent<DreamsFruit>();
			this.detectedObjects.Remove(fruit);
		}

		private void OnUpdate(float dt)
		{
			// Saved before the update so IsAButtonHit and IsAButtonReleased each report a
			// one-frame edge.
			this.isAButtonPrev = this.isAButtonHit;
			// A fruit destroyed in the box never exits it.
			this.detectedObjects.RemoveAll(fruit => fruit == null);

			if (this.detectedObjects.Count == 0)
			{
				this.isAButtonHit = false;

				// -1 marks no pending delay, so the next detection draws a fresh one.
				this.currTimeToA = -1f;
			}
			else if (this.detectedObjects.Count > 0 && !this.isAButtonHit)
			{
				if (this.currTimeToA < 0)
				{
					this.currTimeToA = core.Random.Range(0, this.detectionToATimeFudge);
				}

				// Fires when the countdown crosses zero: a 0.1 s delay at dt 0.033 presses on the
				// fourth frame.
				if (this.currTimeToA >= 0 && this.currTimeToA - dt < 0)
				{
					this.isAButtonHit = true;
				}

				this.currTimeToA -= dt;
			}
		}

		public bool IsAButtonHit()
		{
			return this.isAButtonHit && !this.isAButtonPrev;
		}

		public bool IsAButtonReleased()
		{
			return !this.isAButtonHit && this.isAButtonPrev;
		}
	}
}
