// Replaces NGUI: UIRect, the base of widgets and panels: a rectangle with an alpha, cached transform and four anchors.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>
    /// One side's anchor: the side sits at the target rectangle's side interpolated by relative
    /// (0 = left/bottom, 1 = right/top), plus absolute pixels.
    /// </summary>
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative = 0f;
        public int absolute = 0;

        public AnchorPoint() { }

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }

        /// <summary>Puts the side on the target's side given by relative, with no pixel offset.</summary>
        internal void Follow(Transform target, float relative)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = 0;
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    Transform ownTransform;
    GameObject ownObject;

    public Transform cachedTransform
    {
        get
        {
            if (ownTransform == null)
            {
                ownTransform = transform;
            }
            return ownTransform;
        }
    }

    public GameObject cachedGameObject
    {
        get
        {
            if (ownObject == null)
            {
                ownObject = gameObject;
            }
            return ownObject;
        }
    }

    public abstract float alpha { get; set; }

    /// <summary>Corners in the rectangle's own space: bottom-left, top-left, top-right, bottom-right.</summary>
    protected abstract Vector3[] localCorners { get; }

    /// <summary>The same corners in world space.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            Matrix4x4 m = cachedTransform.localToWorldMatrix;
            for (int i = 0; i < 4; ++i)
            {
                c[i] = m.MultiplyPoint(c[i]);
            }
            return c;
        }
    }

    bool isAnchored
    {
        get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
    }

    /// <summary>
    /// Anchors all four sides to the object's rectangle with no offset.
    /// </summary>
    public void SetAnchor(GameObject go)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.Follow(t, 0f);
        rightAnchor.Follow(t, 1f);
        bottomAnchor.Follow(t, 0f);
        topAnchor.Follow(t, 1f);
        UpdateAnchors();
    }

    /// <summary>
    /// Moves and resizes the rectangle to follow its anchors (done at Start and when called).
    /// </summary>
    public void UpdateAnchors()
    {
        if (isAnchored)
        {
            OnAnchor();
        }
    }

    protected abstract void OnAnchor();

    protected virtual void Start()
    {
        UpdateAnchors();
    }

    /// <summary>
    /// The target's rectangle (left, bottom, right, top) in the space of relativeTo: a UIRect's
    /// corners, or a plain transform's position.
    /// </summary>
    protected static Vector4 GetTargetRect(Transform target, Transform relativeTo)
    {
        UIRect rect = target.GetComponent<UIRect>();
        Vector3[] corners = rect != null ? rect.worldCorners : new Vector3[] { target.position };
        Vector4 r = new Vector4(float.MaxValue, float.MaxValue, float.MinValue, float.MinValue);
        foreach (Vector3 c in corners)
        {
            Vector3 p = relativeTo != null ? relativeTo.InverseTransformPoint(c) : c;
            r.x = Mathf.Min(r.x, p.x);
            r.y = Mathf.Min(r.y, p.y);
            r.z = Mathf.Max(r.z, p.x);
            r.w = Mathf.Max(r.w, p.y);
        }
        return r;
    }

    /// <summary>
    /// Applies the anchors to a rectangle (left, bottom, right, top) given in relativeTo's space.
    /// </summary>
    protected Vector4 AnchorRect(Vector4 r, Transform relativeTo)
    {
        if (leftAnchor.target != null)
        {
            Vector4 t = GetTargetRect(leftAnchor.target, relativeTo);
            r.x = Mathf.Lerp(t.x, t.z, leftAnchor.relative) + leftAnchor.absolute;
        }
        if (rightAnchor.target != null)
        {
            Vector4 t = GetTargetRect(rightAnchor.target, relativeTo);
            r.z = Mathf.Lerp(t.x, t.z, rightAnchor.relative) + rightAnchor.absolute;
        }
        if (bottomAnchor.target != null)
        {
            Vector4 t = GetTargetRect(bottomAnchor.target, relativeTo);
            r.y = Mathf.Lerp(t.y, t.w, bottomAnchor.relative) + bottomAnchor.absolute;
        }
        if (topAnchor.target != null)
        {
            Vector4 t = GetTargetRect(topAnchor.target, relativeTo);
            r.w = Mathf.Lerp(t.y, t.w, topAnchor.relative) + topAnchor.absolute;
        }
        return r;
    }
}
