// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies and particle systems as plain holders of their
// values; there is no physics world, so raycasts hit nothing. Trigger colliders get their enter and exit messages
// from a plain overlap of bounds, checked once a frame (Physics.CheckTriggers).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>A trigger collider is passed through; it is told when another collider enters or leaves it.</summary>
        public bool isTrigger { get; set; }

        /// <summary>World-space box around the collider (a point at the transform for the base collider).</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(this.transform.position, Vector3.zero); }
        }

        /// <summary>World-space box around a local box, through the transform.</summary>
        protected Bounds WorldBox(Vector3 localCenter, Vector3 localSize)
        {
            Matrix4x4 m = this.transform.localToWorldMatrix;
            Bounds b = new Bounds(m.MultiplyPoint3x4(localCenter), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                b.Encapsulate(m.MultiplyPoint3x4(localCenter + Vector3.Scale(corner, localSize)));
            }
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get { return this.WorldBox(this.center, this.size); }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; }
        public float radius { get; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = this.transform.lossyScale;
                float r = this.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(this.transform.TransformPoint(this.center), Vector3.one * (2f * r));
            }
        }
    }

    public class Rigidbody : Component
    {
    }

    public static class Physics
    {
        /// <summary>The (trigger, other collider) pairs whose bounds overlapped at the last check.</summary>
        private static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        /// <summary>Where each collider's bounds were centred at the last check.</summary>
        private static Dictionary<Collider, Vector3> lastCentres = new Dictionary<Collider, Vector3>();

        /// <summary>
        /// Unity's physics tells a trigger collider and a collider moving into it (OnTriggerEnter) or out of it
        /// (OnTriggerExit), both objects, with the other collider. Here that is a plain overlap of the two colliders'
        /// bounds (world boxes), checked once a frame by the player loop: a collider that moved since the last check
        /// (one just made has not moved) enters a trigger its bounds now overlap, and leaves it when they no longer
        /// do. Nothing more: no shapes, rigidbodies or layer matrix.
        /// </summary>
        internal static void CheckTriggers()
        {
            List<Collider> colliders = PlayerLoop.FindAll(typeof(Collider)).Cast<Collider>().Where(c => c.enabled).ToList();
            Dictionary<Collider, Vector3> centres = colliders.ToDictionary(c => c, c => c.bounds.center);
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
            {
                foreach (Collider other in colliders.Where(c => !c.isTrigger && c.gameObject != trigger.gameObject))
                {
                    KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(trigger, other);
                    bool overlaps = trigger.bounds.Intersects(other.bounds);
                    Vector3 last;
                    bool moved = lastCentres.TryGetValue(other, out last) && last != centres[other];
                    if (overlaps && moved && touching.Add(pair))
                    {
                        Tell(pair, "OnTriggerEnter");
                    }
                    else if (!overlaps && touching.Remove(pair))
                    {
                        Tell(pair, "OnTriggerExit");
                    }
                }
            }

            // Colliders gone (destroyed, disabled or inactive) are forgotten without a message.
            touching.RemoveWhere(p => !centres.ContainsKey(p.Key) || !centres.ContainsKey(p.Value));
            lastCentres = centres;
        }

        private static void Tell(KeyValuePair<Collider, Collider> pair, string message)
        {
            pair.Key.gameObject.SendMessage(message, pair.Value, SendMessageOptions.DontRequireReceiver);
            if (pair.Value != null && pair.Key != null)
            {
                pair.Value.gameObject.SendMessage(message, pair.Key, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>Always false: there is nothing to hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        /// <summary>Always empty: there is nothing to hit.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return new RaycastHit[0];
        }
    }

    /// <summary>Nothing is simulated, so no particle is ever alive.</summary>
    public class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;

        public void Play(bool withChildren)
        {
        }

        public bool IsAlive()
        {
            return false;
        }

        public bool IsAlive(bool withChildren)
        {
            return false;
        }
    }
}
