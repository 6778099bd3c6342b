// Stand-in for the Unity engine (UnityEngine): Camera holds its settings and does the screen/viewport/world math
// on Screen's size; it draws nothing. GeometryUtility tests boxes against its frustum.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture;

        /// <summary>The normalized viewport rectangle on the screen.</summary>
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The first enabled camera tagged "MainCamera" on an active object, or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in allCameras)
                {
                    if (camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>The enabled cameras on active objects.</summary>
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    Camera camera = (Camera)o;
                    if (camera.isActiveAndEnabled)
                    {
                        cameras.Add(camera);
                    }
                }
                return cameras.ToArray();
            }
        }

        public float pixelWidth
        {
            // Here this is an unrounded float of pixels, while Unity's pixelWidth is a whole-pixel
            // int. The same holds for pixelHeight below.
            get { return this.targetTexture != null ? this.targetTexture.width * this.rect.width : Screen.width * this.rect.width; }
        }

        public float pixelHeight
        {
            get { return this.targetTexture != null ? this.targetTexture.height * this.rect.height : Screen.height * this.rect.height; }
        }

        /// <summary>Width over height of the view.</summary>
        public float aspect
        {
            // Here aspect is read-only and always follows the view's width over height, while
            // Unity also lets it be set.
            get { return this.pixelHeight > 0f ? this.pixelWidth / this.pixelHeight : 1f; }
        }

        /// <summary>Nothing to reset: the aspect always follows the view's size.</summary>
        public void ResetAspect()
        {
        }

        /// <summary>Nothing is drawn.</summary>
        public void Render()
        {
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            float x0 = this.rect.x * (this.pixelWidth / this.rect.width);
            float y0 = this.rect.y * (this.pixelHeight / this.rect.height);
            return new Vector3(Ratio(position.x - x0, this.pixelWidth), Ratio(position.y - y0, this.pixelHeight), position.z);
        }

        /// <summary>
        /// This is private here, while Unity's ViewportToScreenPoint is public, so it is reached
        /// only through WorldToScreenPoint.
        /// </summary>
        private Vector3 ViewportToScreenPoint(Vector3 position)
        {
            float x0 = this.rect.x * (this.pixelWidth / this.rect.width);
            float y0 = this.rect.y * (this.pixelHeight / this.rect.height);
            return new Vector3(x0 + position.x * this.pixelWidth, y0 + position.y * this.pixelHeight, position.z);
        }

        /// <summary>Viewport point (0..1, z = distance in front of the camera) to world space.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = this.orthographic ? this.orthographicSize : position.z * Mathf.Sin(this.fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(this.fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3((position.x * 2f - 1f) * halfHeight * this.aspect, (position.y * 2f - 1f) * halfHeight, position.z);
            return this.transform.position + this.transform.rotation * local;
        }

        /// <summary>World point to viewport (0..1); z is the distance in front of the camera.</summary>
        private Vector3 WorldToViewportPoint(Vector3 position)
        {
            // WorldToViewportPoint is private here, while Unity's is public, so it is reached only
            // through WorldToScreenPoint.
            Vector3 local = Quaternion.Inverse(this.transform.rotation) * (position - this.transform.position);
            float halfHeight = this.orthographic ? this.orthographicSize : local.z * Mathf.Sin(this.fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(this.fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(Ratio(local.x, halfHeight * this.aspect) * 0.5f + 0.5f, Ratio(local.y, halfHeight) * 0.5f + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return this.ViewportToWorldPoint(this.ScreenToViewportPoint(position));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return this.ViewportToScreenPoint(this.WorldToViewportPoint(position));
        }

        /// <summary>Ray from the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 viewport = this.ScreenToViewportPoint(position);
            Vector3 near = this.ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, this.nearClipPlane));
            if (this.orthographic)
            {
                return new Ray(near, this.transform.rotation * Vector3.forward);
            }
            return new Ray(near, near - this.transform.position);
        }

        private static float Ratio(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }

    public static class GeometryUtility
    {
        /// <summary>The six planes (left, right, bottom, top, near, far) of the camera's view, normals pointing inwards.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float n = camera.nearClipPlane;
            float f = camera.farClipPlane;
            Vector3 nbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, n));
            Vector3 ntl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, n));
            Vector3 nbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, n));
            Vector3 ntr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, n));
            Vector3 fbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, f));
            Vector3 ftl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, f));
            Vector3 fbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, f));
            Vector3 inside = (nbl + ntr + fbl + ftl + fbr) * 0.2f;
            return new Plane[]
            {
                Inward(nbl, ntl, fbl, inside),
                Inward(nbr, ntr, fbr, inside),
                Inward(nbl, nbr, fbl, inside),
                Inward(ntl, ntr, ftl, inside),
                Inward(nbl, ntl, nbr, inside),
                Inward(fbl, ftl, fbr, inside),
            };
        }

        private static Plane Inward(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
        {
            Vector3 normal = Vector3.Cross(b - a, c - a);
            Plane plane = new Plane(normal, a);
            return plane.GetDistanceToPoint(inside) < 0f ? new Plane(-normal, a) : plane;
        }

        /// <summary>False when the box lies wholly behind any of the planes.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane plane in planes)
            {
                Vector3 e = bounds.extents;
                Vector3 nrm = plane.normal;
                float reach = e.x * Mathf.Abs(nrm.x) + e.y * Mathf.Abs(nrm.y) + e.z * Mathf.Abs(nrm.z);
                if (plane.GetDistanceToPoint(bounds.center) + reach < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
