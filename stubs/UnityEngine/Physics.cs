// Stand-in for the Unity engine (assembly UnityEngine): physics as plain geometry. Colliders are axis-aligned boxes
// around their shapes; rays and box casts test against them; each fixed step moves rigidbodies by their velocity and
// sends trigger and collision enter/stay/exit for the overlaps that involve a rigidbody. There are no contact forces.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Collider : Component {
        private PhysicMaterial sharedMaterial;

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector3 center { get; set; }
        public PhysicMaterial material { get { return sharedMaterial ?? (sharedMaterial = new PhysicMaterial()); } }
        /// <summary>
        /// A collider that does not override this, such as MeshCollider, is a unit box here,
        /// whereas Unity tests the collider's actual shape.
        /// </summary>
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        public Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        /// <summary>The world-space box around the collider's shape, turned and scaled with its transform.</summary>
        public Bounds bounds {
            get {
                Vector3 half = Vector3.Scale(LocalSize, transform.lossyScale) * 0.5f;
                return new Bounds(transform.TransformPoint(center), TurnedExtents(transform.rotation, half) * 2f);
            }
        }

        /// <summary>The half size of the axis-aligned box around a turned box.</summary>
        internal static Vector3 TurnedExtents(Quaternion r, Vector3 half) {
            Vector3 ax = r * new Vector3(half.x, 0f, 0f), ay = r * new Vector3(0f, half.y, 0f), az = r * new Vector3(0f, 0f, half.z);
            return new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
        }
    }

    public class BoxCollider : Collider {
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class CapsuleCollider : Collider {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>
        /// A box around a capsule standing along local Y; Unity tests the rounded capsule and lets
        /// its axis be chosen by its direction property.
        /// </summary>
        internal override Vector3 LocalSize { get { return new Vector3(2f * radius, Math.Max(height, 2f * radius), 2f * radius); } }
    }

    public class MeshCollider : Collider {
    }

    public class PhysicMaterial : Object {
        public float dynamicFriction { get; set; } = 0.6f;
    }

    public class Rigidbody : Component {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 centerOfMass { get; set; }
        public float drag { get; set; }
        public bool freezeRotation { get; set; }
        public bool isKinematic { get; set; }
    }

    public class Collision {
        public Collision(Collider collider) {
            this.collider = collider;
        }

        public Collider collider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public static class Physics {
        /// <summary>Every layer but "Ignore Raycast".</summary>
        public const int DefaultRaycastLayers = ~4;
        private static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        /// <summary>The nearest collider the ray enters; one the ray starts in is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = default(RaycastHit);
            foreach (RaycastHit hit in Cast(origin, Vector3.zero, direction, maxDistance, layerMask)) {
                if (hit.distance > 0f && (hitInfo.collider == null || hit.distance < hitInfo.distance)) hitInfo = hit;
            }
            return hitInfo.collider != null;
        }

        /// <summary>Every collider the box meets on its way; those it starts in come at distance 0.</summary>
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation,
            float maxDistance, int layerMask) {
            return Cast(center, Collider.TurnedExtents(orientation, halfExtents), direction, maxDistance, layerMask).ToArray();
        }

        private static List<RaycastHit> Cast(Vector3 origin, Vector3 extents, Vector3 direction, float maxDistance, int layerMask) {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            foreach (Collider c in Colliders()) {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                Vector3 lo = b.min - extents, hi = b.max + extents, normal = Vector3.zero;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int i = 0; i < 3; i++) {
                    if (Math.Abs(dir[i]) < 1e-8f) {
                        if (origin[i] < lo[i] || origin[i] > hi[i]) exit = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
                    if (Math.Min(t1, t2) > enter) {
                        enter = Math.Min(t1, t2);
                        normal = Vector3.zero;
                        normal[i] = -Math.Sign(dir[i]);
                    }
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (exit < Math.Max(enter, 0f) || enter > maxDistance) continue;
                if (enter < 0f) hits.Add(new RaycastHit { collider = c, normal = -dir });
                else hits.Add(new RaycastHit { collider = c, distance = enter, normal = normal });
            }
            return hits;
        }

        private static Collider[] Colliders() {
            return Array.FindAll(Object.FindObjectsOfType<Collider>(), c => c.enabled && !c.destroyed);
        }

        /// <summary>One fixed step: bodies move by their velocity (slowed by drag), then contacts are found and reported.</summary>
        internal static void Step(float dt) {
            // Bodies gain no gravity here, unlike Unity, where a non-kinematic rigidbody falls
            // unless its useGravity is turned off.
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) {
                if (body.isKinematic) continue;
                body.transform.position += body.velocity * dt;
                body.velocity *= Mathf.Clamp01(1f - body.drag * dt);
                if (!body.freezeRotation && body.angularVelocity != Vector3.zero) {
                    body.transform.rotation = Quaternion.AngleAxis(body.angularVelocity.magnitude * dt * Mathf.Rad2Deg, body.angularVelocity) * body.transform.rotation;
                }
            }
            Collider[] all = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++) {
                for (int j = i + 1; j < all.Length; j++) {
                    Rigidbody a = all[i].attachedRigidbody, b = all[j].attachedRigidbody;
                    if ((a != null || b != null) && a != b && all[i].bounds.Intersects(all[j].bounds)) now.Add((all[i], all[j]));
                }
            }
            foreach ((Collider, Collider) pair in now) Report(pair, contacts.Contains(pair) ? "Stay" : "Enter");
            foreach ((Collider, Collider) pair in contacts) {
                if (!now.Contains(pair) && pair.Item1 != null && pair.Item2 != null) Report(pair, "Exit");
            }
            contacts = now;
        }

        private static void Report((Collider a, Collider b) pair, string phase) {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            Report(pair.a, pair.b, trigger, phase);
            Report(pair.b, pair.a, trigger, phase);
        }

        /// <summary>Tells the collider's object, and its rigidbody's object, what it touched.</summary>
        private static void Report(Collider self, Collider other, bool trigger, string phase) {
            object argument = trigger ? (object)other : new Collision(other);
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            Engine.SendToObject(self.gameObject, message, argument);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) Engine.SendToObject(body.gameObject, message, argument);
        }
    }
}
