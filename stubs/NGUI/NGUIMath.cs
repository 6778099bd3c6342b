// Replaces NGUI: NGUIMath, the UI's geometry helpers (widget bounds, pivot offsets, clip constraints).
using UnityEngine;

public static class NGUIMath
{
    /// <summary>Where the pivot lies in the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        Vector2 v = new Vector2(0.5f, 0.5f);
        if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.BottomLeft) v.x = 0f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
        else if (pv == UIWidget.Pivot.BottomLeft || pv == UIWidget.Pivot.Bottom || pv == UIWidget.Pivot.BottomRight) v.y = 0f;
        return v;
    }

    /// <summary>Bounds of the widgets under trans, in world space.</summary>
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        return CalculateAbsoluteWidgetBounds(trans, false);
    }

    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans, bool considerInactive)
    {
        if (trans == null)
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        return Calculate(null, trans, considerInactive, trans.position);
    }

    /// <summary>Bounds of the widgets under trans, in trans's own space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        return CalculateRelativeWidgetBounds(trans, trans, false);
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
    {
        return CalculateRelativeWidgetBounds(trans, trans, considerInactive);
    }

    /// <summary>Bounds of the widgets under content, in relativeTo's space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        return CalculateRelativeWidgetBounds(relativeTo, content, false);
    }

    static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
    {
        if (relativeTo == null || content == null)
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        return Calculate(relativeTo, content, considerInactive, Vector3.zero);
    }

    static Bounds Calculate(Transform relativeTo, Transform content, bool considerInactive, Vector3 empty)
    {
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        bool any = false;
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
        {
            if (!considerInactive && !w.enabled)
            {
                continue;
            }
            foreach (Vector3 c in w.worldCorners)
            {
                Vector3 p = relativeTo != null ? relativeTo.InverseTransformPoint(c) : c;
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
                any = true;
            }
        }
        return any ? new Bounds((min + max) * 0.5f, max - min) : new Bounds(empty, Vector3.zero);
    }

    /// <summary>Bounds enclosing the points.</summary>
    internal static Bounds BoundsOf(Vector3[] points)
    {
        Vector3 min = points[0];
        Vector3 max = points[0];
        foreach (Vector3 p in points)
        {
            min = Vector3.Min(min, p);
            max = Vector3.Max(max, p);
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }

    /// <summary>
    /// How far to move a rectangle [min, max] so that it covers the area [areaMin, areaMax] if it
    /// is larger, or stays inside it if it is smaller.
    /// </summary>
    internal static Vector2 ConstrainRect(Vector2 min, Vector2 max, Vector2 areaMin, Vector2 areaMax)
    {
        return new Vector2(Constrain(min.x, max.x, areaMin.x, areaMax.x), Constrain(min.y, max.y, areaMin.y, areaMax.y));
    }

    static float Constrain(float min, float max, float areaMin, float areaMax)
    {
        if (max - min > areaMax - areaMin)
        {
            if (min > areaMin) return areaMin - min;
            if (max < areaMax) return areaMax - max;
        }
        else
        {
            if (min < areaMin) return areaMin - min;
            if (max > areaMax) return areaMax - max;
        }
        return 0f;
    }
}
