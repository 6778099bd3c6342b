// Replaces NGUI: SpringPosition, which glides an object to a target position frame by frame.
using UnityEngine;

public class SpringPosition : Spring
{
    /// <summary>Refresh the scroll bars of the scroll view above while moving.</summary>
    public bool updateScrollView = false;

    protected override void Move(Vector3 from, Vector3 to)
    {
        transform.localPosition = to;
        UIScrollView view = updateScrollView ? NGUITools.FindInParents<UIScrollView>(gameObject) : null;
        if (view != null)
        {
            view.UpdateScrollbars(true);
        }
    }

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        return Glide<SpringPosition>(go, pos, strength);
    }
}
