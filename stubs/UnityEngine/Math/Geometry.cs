// Stand-in for the Unity engine (UnityEngine): Rect, Bounds, Ray, Plane, RaycastHit and LayerMask.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>A 2D rectangle from (x, y) with width and height.</summary>
    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin { get { return Mathf.Min(this.x, this.x + this.width); } }
        public float xMax { get { return Mathf.Max(this.x, this.x + this.width); } }
        public float yMin { get { return Mathf.Min(this.y, this.y + this.height); } }
        public float yMax { get { return Mathf.Max(this.y, this.y + this.height); } }

        /// <summary>True when the point's x and y are inside (min edges included, max edges excluded).</summary>
        public bool Contains(Vector3 point)
        {
            return point.x >= this.xMin && point.x < this.xMax && point.y >= this.yMin && point.y < this.yMax;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", this.x, this.y, this.width, this.height);
        }
    }

    /// <summary>An axis-aligned box given by its center and extents (half size).</summary>
    [Serializable]
    public struct Bounds
    {
        private Vector3 mid;
        private Vector3 halfSize;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.mid = center;
            this.halfSize = size * 0.5f;
        }

        public Vector3 center
        {
            get { return this.mid; }
        }

        public Vector3 extents
        {
            get { return this.halfSize; }
        }

        public Vector3 size
        {
            get { return this.halfSize * 2f; }
        }

        public Vector3 min { get { return this.mid - this.halfSize; } }
        public Vector3 max { get { return this.mid + this.halfSize; } }

        /// <summary>Grows the box to include the point.</summary>
        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = Vector3.Min(this.min, point);
            Vector3 hi = Vector3.Max(this.max, point);
            this.mid = (lo + hi) * 0.5f;
            this.halfSize = (hi - lo) * 0.5f;
        }

        /// <summary>True when the two boxes overlap (touching counts).</summary>
        public bool Intersects(Bounds bounds)
        {
            Vector3 a = this.min, b = this.max, c = bounds.min, d = bounds.max;
            return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z;
        }

        public override string ToString()
        {
            return "Center: " + this.mid + ", Extents: " + this.halfSize;
        }
    }

    /// <summary>A half-line from origin along a unit direction.</summary>
    public struct Ray
    {
        private Vector3 start;
        private Vector3 heading;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.start = origin;
            this.heading = direction.normalized;
        }

        public Vector3 origin { get { return this.start; } }
        public Vector3 direction { get { return this.heading; } }

        public Vector3 GetPoint(float distance)
        {
            return this.start + this.heading * distance;
        }
    }

    /// <summary>A plane: points p with Dot(normal, p) + offset == 0.</summary>
    public struct Plane
    {
        private Vector3 facing;
        private float offset;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            this.facing = inNormal.normalized;
            this.offset = -Vector3.Dot(this.facing, inPoint);
        }

        public Vector3 normal { get { return this.facing; } }

        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(this.facing, point) + this.offset;
        }

        /// <summary>Distance along the ray to the plane; false when parallel or behind (enter is then 0 or negative).</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            // How fast the ray closes on the plane per unit travelled, and how far it has to close.
            float closing = Vector3.Dot(ray.direction, this.facing);
            if (Mathf.Approximately(closing, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = -this.GetDistanceToPoint(ray.origin) / closing;
            return enter > 0f;
        }
    }

    /// <summary>Result of a physics raycast (the stand-in's raycasts hit nothing, so these stay empty).</summary>
    public struct RaycastHit
    {
        public Vector3 point { get; }
        public Collider collider { get; }
    }

    /// <summary>Layer names: Unity's built-in ones; other names are unknown (-1).</summary>
    public struct LayerMask
    {
        private static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : Array.IndexOf(builtIn, layerName);
        }
    }
}
