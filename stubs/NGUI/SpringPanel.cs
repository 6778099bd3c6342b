// Replaces NGUI: SpringPanel, which glides a scrolled panel to a target position (its clip region staying in place on screen). It gives way to a press on the panel's scroll view.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class SpringPanel : Spring
{
    protected override void Update()
    {
        UIScrollView view = GetComponent<UIScrollView>();
        if (view != null && view.held)
        {
            enabled = false;
            return;
        }
        base.Update();
    }

    protected override void Move(Vector3 from, Vector3 to)
    {
        GetComponent<UIPanel>().Scroll(to - from);
        UIScrollView view = GetComponent<UIScrollView>();
        if (view != null)
        {
            view.UpdateScrollbars(false);
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        return Glide<SpringPanel>(go, pos, strength);
    }
}
