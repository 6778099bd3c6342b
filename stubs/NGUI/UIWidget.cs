// Replaces NGUI: UIWidget, the base of everything drawn in the UI. Nothing is drawn here: it keeps colour, alpha, size, depth and pivot, and computes its rectangle.
using UnityEngine;

public class UIWidget : UIRect
{
    /// <summary>Which point of the rectangle the transform's position is.</summary>
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public delegate void OnDimensionsChanged();

    /// <summary>Called when the width or height changes.</summary>
    public OnDimensionsChanged onChange;

    [SerializeField] Color tint = Color.white;
    [SerializeField] Pivot pivotPoint = Pivot.Center;
    [SerializeField] int sizeX = 100;
    [SerializeField] int sizeY = 100;
    [SerializeField] int drawDepth = 0;
    [SerializeField] Material ownMaterial;

    public Color color
    {
        get { return tint; }
        set { tint = value; }
    }

    public override float alpha
    {
        get { return tint.a; }
        set
        {
            Color c = tint;
            c.a = value;
            color = c;
        }
    }

    public int width
    {
        get { return sizeX; }
        set { SetDimensions(value, sizeY); }
    }

    public int height
    {
        get { return sizeY; }
        set { SetDimensions(sizeX, value); }
    }

    public void SetDimensions(int w, int h)
    {
        w = Mathf.Max(w, 0);
        h = Mathf.Max(h, 0);
        if (w == sizeX && h == sizeY)
        {
            return;
        }
        sizeX = w;
        sizeY = h;
        if (onChange != null)
        {
            onChange();
        }
    }

    /// <summary>
    /// Changing the pivot moves the transform so the rectangle stays where it was.
    /// </summary>
    public Pivot pivot
    {
        get { return pivotPoint; }
        set
        {
            if (pivotPoint == value)
            {
                return;
            }
            Vector2 before = NGUIMath.GetPivotOffset(pivotPoint);
            Vector2 after = NGUIMath.GetPivotOffset(value);
            pivotPoint = value;
            Vector3 shift = new Vector3((after.x - before.x) * sizeX, (after.y - before.y) * sizeY, 0f);
            cachedTransform.position = cachedTransform.localToWorldMatrix.MultiplyPoint(shift);
        }
    }

    Vector2 pivotOffset
    {
        get { return NGUIMath.GetPivotOffset(pivotPoint); }
    }

    public int depth
    {
        get { return drawDepth; }
        set { drawDepth = value; }
    }

    public virtual Material material
    {
        get { return ownMaterial; }
        set { ownMaterial = value; }
    }

    public virtual Texture mainTexture
    {
        get { return ownMaterial != null ? ownMaterial.mainTexture : null; }
        set
        {
            if (ownMaterial != null)
            {
                ownMaterial.mainTexture = value;
            }
        }
    }

    public bool hasBoxCollider
    {
        get { return GetComponent<BoxCollider>() != null; }
    }

    /// <summary>Fits the box collider to the widget's rectangle.</summary>
    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null)
        {
            return;
        }
        Vector3[] c = localCorners;
        box.center = new Vector3((c[0].x + c[2].x) * 0.5f, (c[0].y + c[2].y) * 0.5f, box.center.z);
        box.size = new Vector3(c[2].x - c[0].x, c[2].y - c[0].y, box.size.z);
    }

    /// <summary>Corners in the widget's own space: bottom-left, top-left, top-right, bottom-right.</summary>
    protected override Vector3[] localCorners
    {
        get
        {
            Vector2 p = pivotOffset;
            float x0 = -p.x * sizeX;
            float y0 = -p.y * sizeY;
            float x1 = x0 + sizeX;
            float y1 = y0 + sizeY;
            return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    public Bounds CalculateBounds()
    {
        return CalculateBounds(null);
    }

    /// <summary>The rectangle's bounds in relativeParent's space (the widget's own space if null).</summary>
    public Bounds CalculateBounds(Transform relativeParent)
    {
        Vector3[] c = relativeParent == null ? localCorners : worldCorners;
        if (relativeParent != null)
        {
            for (int i = 0; i < 4; ++i)
            {
                c[i] = relativeParent.InverseTransformPoint(c[i]);
            }
        }
        return NGUIMath.BoundsOf(c);
    }

    /// <summary>Rounds the position to whole pixels; sprites and textures also take their art's size.</summary>
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = cachedTransform.localPosition;
        cachedTransform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
    }

    /// <summary>Nothing is drawn here, so nothing waits to be redrawn.</summary>
    public void MarkAsChanged()
    {
    }

    protected override void OnAnchor()
    {
        Transform parent = cachedTransform.parent;
        Vector3 pos = cachedTransform.localPosition;
        Vector2 p = pivotOffset;
        float left = pos.x - p.x * sizeX;
        float bottom = pos.y - p.y * sizeY;
        Vector4 r = AnchorRect(new Vector4(left, bottom, left + sizeX, bottom + sizeY), parent);
        cachedTransform.localPosition = new Vector3(Mathf.Lerp(r.x, r.z, p.x), Mathf.Lerp(r.y, r.w, p.y), pos.z);
        SetDimensions(Mathf.RoundToInt(r.z - r.x), Mathf.RoundToInt(r.w - r.y));
    }
}
