/*
 * Drives the event's "Speed" parameter from the speed of whatever moves under this object. Awake
 * adds "Speed" to the parameter list before base initialization, and Start plays. Each Update
 * casts a ray along raycastVector from myRigidbody's position or this transform. It takes
 * myRigidbody's speed, or the hit object's Rigidbody speed (0 on a miss or with no Rigidbody),
 * then smooths it, normalizes it between minSpeed and maxSpeed and sets the parameter.
 */
using time;
using UnityEngine;
using Time = time.Time;

namespace audio
{
    public class AudioPlayOnGround : AudioPlayer
    {
        [SerializeField]
        [Tooltip("Both magnitude and direction are used.")]
        private Vector3 raycastVector = Vector3.down;

        [SerializeField]
        [Tooltip("If null, a Rigidbody will be taken from the detected \"ground\" object to determine speed.")]
        private Rigidbody myRigidbody;
        [SerializeField]
        private float minSpeed;
        [SerializeField]
        private float maxSpeed;

        [SerializeField]
        [Tooltip("Once the audio source is out of range or comes into range, if this is positive, the speed will lerp by this amount per second.")]
        private float speedFalloff;
        private float previousSpeed;

        #region Monobehaviour

        public override void Awake()
        {
            // This must come before base.Awake, because Initialize builds audioParamInstances from
            // this list.
            if (!audioEventParams.Contains("Speed")) {
                audioEventParams.Add("Speed");
            }
            base.Awake();
        }

        public void Start()
        {
            Play();
        }

        public void Update()
        {
            RaycastHit hit;
            float speed = 0f;

            Vector3 originPoint = (myRigidbody != null) ? myRigidbody.transform.position : transform.position;
            if (Physics.Raycast(originPoint, raycastVector, out hit, raycastVector.magnitude)) {
                if (myRigidbody == null) {
                    Rigidbody rb = hit.collider.GetComponent<Rigidbody>();
                    speed = (rb != null) ? rb.velocity.magnitude : 0f;
                }
                else {
                    speed = myRigidbody.velocity.magnitude;
                }
            }

            // With speedFalloff 2, a 0.5 s frame, previousSpeed 0 and speed 5, the change is
            // clamped to 1, so previousSpeed becomes 1; with no falloff it jumps straight to 5.
            float deltaSpeed = (speedFalloff > 0f) ? Mathf.Clamp(speed - previousSpeed, (-speedFalloff) * Time.deltaTime, speedFalloff * Time.deltaTime) : speed - previousSpeed;
            previousSpeed += deltaSpeed;
            // With min 2 and max 10, a smoothed speed of 6 gives 0.5. Only the top is clamped to
            // 1, so speeds below minSpeed pass through as negative values.
            float nmlzdSpeed = (previousSpeed - minSpeed) / (maxSpeed - minSpeed);
            audioParamInstances["Speed"].setValue(Mathf.Min(1f, nmlzdSpeed));
        }

        #endregion
    }
}
