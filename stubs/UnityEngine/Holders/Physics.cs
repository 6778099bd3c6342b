// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies and particle systems as plain holders of their
// values; there is no physics world, so raycasts hit nothing.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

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
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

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
