/*
 * Sets up and resolves one spawned fruit. Initialize assigns the materials for a fruit type, from
 * shared arrays, to the whole fruit and its chopped pieces, and gives it a fixed spin. A fruit
 * ends in one of two ways: Block chops it into flying pieces that shrink away, and Bounce knocks
 * it back with a velocity that depends on whether the player is asleep. The hasHitPlayer flag
 * makes whichever of these runs first the only one that takes effect.
 */
using core;
using shared;
using UnityEngine;
using Random = core.Random;

namespace minigame.Dreams
{
    public class DreamsFruit : MonoBehaviour
    {
        public const double wakingDamage_c = 5;
        [SerializeField]
        private Renderer mainFruitRenderer;
        [SerializeField]
        private Renderer[] fruitRenderersChopped;
        [SerializeField]
        private RotateWithOscillation rotator;
        [SerializeField]
        private Rigidbody myRigidbody;
        [SerializeField, Tooltip("This container's contents will be shown when the fruit is chopped. Should begin disabled.")]
        private GameObject chopped;
        private bool hasHitPlayer = false;
        [SerializeField]
        private audio.UnparentedAudioOnPlay sfxOnBounce, sfxOnBlock;

        public void Initialize(FruitType type, float angularVel, Material[] materials_outside, Material[] materials_inside)
        {
            if (type == FruitType.Apple_Red || type == FruitType.Apple_Green)
            {
                transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
            }

            // Renderer.materials returns a copy, so the edited array has to be assigned back.
            var mainMats = mainFruitRenderer.materials;
            mainMats[0] = materials_outside[(int)type];
            mainFruitRenderer.materials = mainMats;

            for (int i = 0; i < fruitRenderersChopped.Length; i++)
            {
                var mats = fruitRenderersChopped[i].materials;
                // Slot 0 of each chopped piece takes the skin material and slot 1 the flesh, both
                // chosen by the same type index.
                mats[0] = materials_outside[(int)type];
                mats[1] = materials_inside[(int)type];
                fruitRenderersChopped[i].materials = mats;
            }

            var rotation = new RotateWithOscillation.Axis();
            rotation.axisOfRotation = Vector3.forward;
            // Setting the minimum equal to the maximum makes the spin constant rather than
            // oscillating.
            rotation.minAngleDeltaPerSecond = angularVel;
            rotation.maxAngleDeltaPerSecond = angularVel;
            rotator.Initialize(rotation);

			chopped.SetActive(false);
        }

        public void Block()
        {
            if (hasHitPlayer) { return; }//the player already ended it for us.

            chopped.SetActive(true);
            mainFruitRenderer.enabled = false;

            // The pieces are moved to the fruit's parent so they stay in place when the fruit
            // itself is pushed 10 units along z below.
            chopped.transform.SetParent(transform.parent);

            var bodies = chopped.GetComponentsInChildren<Rigidbody>();
            foreach (var b in bodies)
            {
                b.velocity = Random.RangeVector(new Vector3(-3, 4, -3), new Vector3(3, 8, 3));
                b.angularVelocity = Random.RangeVector(new Vector3(-2, -2, -2), new Vector3(2, 2, 2));

                // Each piece flies for 0.4 seconds, shrinks to zero over 0.2 seconds, and is then
                // deactivated.
                this.StartCoroutineSequence(Coroutines.DoIn(0.4f, () => { }), Coroutines.LerpScale(b.transform, Vector3.zero, 0.2f, CoroutineLerps.Linear, () => { b.gameObject.SetActive(false); }));
            }

            transform.position = transform.position.AddTo(z: 10);
            sfxOnBlock.Play(0);
            hasHitPlayer = true;
        }

        public enum FruitType
        {
            Apple_Red, Apple_Green, Plum, Apricot, End
        }

        public void Bounce(bool isPlayerAsleep)
        {
            if (hasHitPlayer) { return; }//the player already ended it for us. We don't move.

            // An asleep player knocks the fruit back toward negative z with slight sideways
            // jitter. An awake player gives a higher, straight bounce.
            myRigidbody.velocity =
                isPlayerAsleep ? new Vector3(Random.Range(-0.3f, 0.3f), 4, -5.5f) :
                new Vector3(0, 7, -3);

            hasHitPlayer = true;
            if (isPlayerAsleep) { sfxOnBounce.Play(0); }
        }
    }
}
