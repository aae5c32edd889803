using core;
using player;
using shared;
using UnityEngine;
using UnityEngine.UI;

namespace minigame.Dreams
{
	/// <summary>
	/// A player of Dreams: a sleeper in the waking view and its self in the dream. Pressing A swats for swatSeconds,
	/// and fruit that reaches the sleeper meanwhile is blocked; other fruit bounces off and takes
	/// DreamsFruit.wakingDamage_c of its health, shown on its health bar. The axes move its self in the dream over the
	/// ground. The player wakes, and is finished, when a nightmare touches its dream self or its health runs out.
	/// </summary>
	public class DreamsPlayer : MinigamePlayer, IHaveCollisionProxy
	{
		[SerializeField, Tooltip("On the sleeper's collider in the waking view.")]
		private CollisionProxy waking;
		[SerializeField, Tooltip("On the collider of the player's self in the dream.")]
		private CollisionProxy dreaming;
		[SerializeField, Tooltip("Units per second of the dream self at full input.")]
		private float dreamSpeed = 4f;
		[SerializeField, Tooltip("Seconds after a press of A during which fruit is blocked.")]
		private float swatSeconds = 0.3f;
		[SerializeField]
		private double maxHealth = 20;

		private double health;
		private Image healthBar;
		private Callbacks.VInt onFinished;
		private bool isInputEnabled;
		private bool isAsleep = true;
		private float swatTimeLeft;

		public void Initialize(PlayerProfile playerProfile, Vector3 wakingSpawn, Vector3 dreamSpawn, Image healthBar, Callbacks.VInt onFinished)
		{
			Initialize(playerProfile);
			waking.transform.position = wakingSpawn;
			dreaming.transform.position = dreamSpawn;
			this.healthBar = healthBar;
			this.onFinished = onFinished;
			health = maxHealth;
			waking.RegisterHandler(this);
			dreaming.RegisterHandler(this);
		}

		public GameObject CreateChildOfWaking(string name)
		{
			return CreateChild(name, waking.transform);
		}

		public GameObject CreateChildOfDreaming(string name)
		{
			return CreateChild(name, dreaming.transform);
		}

		private static GameObject CreateChild(string name, Transform parent)
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent, false);
			return child;
		}

		protected override void EnableInput()
		{
			isInputEnabled = true;
		}

		public override void DisableInput()
		{
			isInputEnabled = false;
		}

		private void Update()
		{
			swatTimeLeft -= time.Time.deltaTime;
			var input = playerProfile.inputSource;
			if (!isInputEnabled || !isAsleep || input == null)
			{
				return;
			}

			if (input.IsAButtonHit())
			{
				swatTimeLeft = swatSeconds;
			}
			var move = Vector3.ClampMagnitude(new Vector3(input.GetHorizontalInput(), 0f, input.GetVerticalInput()), 1f);
			dreaming.transform.position += move * dreamSpeed * time.Time.deltaTime;
		}

		public void HandleCollisionEnter(GameObject other, string args)
		{
			var fruit = other.GetComponent<DreamsFruit>();
			if (fruit != null)
			{
				if (isAsleep && swatTimeLeft > 0f)
				{
					fruit.Block();
				}
				else
				{
					fruit.Bounce(isAsleep);
					Damage(DreamsFruit.wakingDamage_c);
				}
			}
			else if (other.GetComponent<DreamsNightmare>() != null)
			{
				Wake();
			}
		}

		public void HandleCollisionExit(GameObject other, string args)
		{
		}

		private void Damage(double damage)
		{
			if (!isAsleep)
			{
				return;
			}
			health = System.Math.Max(0, health - damage);
			healthBar.fillAmount = (float)(health / maxHealth);
			if (health <= 0)
			{
				Wake();
			}
		}

		private void Wake()
		{
			if (!isAsleep)
			{
				return;
			}
			isAsleep = false;
			DisableInput();
			dreaming.gameObject.SetActive(false);
			onFinished(playerIndex);
		}
	}
}
