// Replaces NGUI: UIPanel, which groups widgets and clips them to a region. It keeps its alpha, depth and clip region (base region plus the offset a scroll view moves it by); nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
    /// <summary>A hint that the widgets never move; kept only.</summary>
    public bool widgetsAreStatic = false;

    [SerializeField] float panelAlpha = 1f;
    [SerializeField] int drawDepth = 0;
    /// <summary>Centre x, y and size x, y; a zero size means the panel does not clip.</summary>
    [SerializeField] Vector4 clipArea = Vector4.zero;
    [SerializeField] Vector2 clipShift = Vector2.zero;

    public override float alpha
    {
        get { return panelAlpha; }
        set { panelAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return drawDepth; }
        set { drawDepth = value; }
    }

    public Vector4 baseClipRegion
    {
        get { return clipArea; }
    }

    /// <summary>How far the clip region has been moved from its base (by scrolling).</summary>
    public Vector2 clipOffset
    {
        get { return clipShift; }
    }

    public bool hasClipping
    {
        get { return clipArea.z > 0f && clipArea.w > 0f; }
    }

    /// <summary>The visible area in the panel's space: the clip region, or the screen.</summary>
    public Vector4 finalClipRegion
    {
        get
        {
            Vector2 size = GetViewSize();
            Vector2 centre = hasClipping ? new Vector2(clipArea.x, clipArea.y) : Vector2.zero;
            return new Vector4(centre.x + clipShift.x, centre.y + clipShift.y, size.x, size.y);
        }
    }

    Vector2 GetViewSize()
    {
        return hasClipping ? new Vector2(clipArea.z, clipArea.w) : new Vector2(Screen.width, Screen.height);
    }

    public float width
    {
        get { return GetViewSize().x; }
    }

    public float height
    {
        get { return GetViewSize().y; }
    }

    protected override Vector3[] localCorners
    {
        get
        {
            Vector4 r = finalClipRegion;
            float x0 = r.x - r.z * 0.5f;
            float y0 = r.y - r.w * 0.5f;
            float x1 = x0 + r.z;
            float y1 = y0 + r.w;
            return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    /// <summary>
    /// How far content spanning [min, max] (panel space) must move to fill the visible area, or to
    /// stay inside it if smaller.
    /// </summary>
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        Vector4 r = finalClipRegion;
        Vector2 areaMin = new Vector2(r.x - r.z * 0.5f, r.y - r.w * 0.5f);
        Vector2 areaMax = new Vector2(r.x + r.z * 0.5f, r.y + r.w * 0.5f);
        Vector2 offset = NGUIMath.ConstrainRect(min, max, areaMin, areaMax);
        return new Vector3(offset.x, offset.y, 0f);
    }

    /// <summary>
    /// Moves the target so its widgets lie within the panel: at once, or by a spring. Returns
    /// whether it had to move.
    /// </summary>
    public bool ConstrainTargetToBounds(Transform target, bool immediate)
    {
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(cachedTransform, target);
        Vector3 inside = target.localPosition + CalculateConstrainOffset(b.min, b.max);
        if (inside == target.localPosition)
        {
            return false;
        }
        if (immediate)
        {
            target.localPosition = inside;
        }
        else
        {
            SpringPosition.Begin(target.gameObject, inside, Spring.DefaultStrength);
        }
        return true;
    }

    /// <summary>Scrolls the panel's contents: the panel moves by the offset and its clip region back by as much, so it stays in place on screen.</summary>
    internal void Scroll(Vector3 by)
    {
        cachedTransform.localPosition += by;
        clipShift = new Vector2(clipShift.x - by.x, clipShift.y - by.y);
    }

    /// <summary>The panel the transform belongs to (the nearest in its parents).</summary>
    public static UIPanel Find(Transform trans)
    {
        return NGUITools.FindInParents<UIPanel>(trans);
    }

    protected override void OnAnchor()
    {
        Vector4 r = finalClipRegion;
        Vector4 rect = new Vector4(r.x - r.z * 0.5f, r.y - r.w * 0.5f, r.x + r.z * 0.5f, r.y + r.w * 0.5f);
        rect = AnchorRect(rect, cachedTransform);
        clipArea = new Vector4((rect.x + rect.z) * 0.5f - clipShift.x, (rect.y + rect.w) * 0.5f - clipShift.y, rect.z - rect.x, rect.w - rect.y);
    }
}
