// Replaces NGUI: SpringPanel, which glides a scrolled panel to a target position frame by frame (keeping its clip region in place on screen).
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    float strength = 10f;

    void Update()
    {
        UIPanel panel = GetComponent<UIPanel>();
        Transform t = transform;
        Vector3 before = t.localPosition;
        Vector3 after = Vector3.Lerp(before, target, NGUIMath.SpringLerp(strength, Time.deltaTime));
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done)
        {
            after = target;
            enabled = false;
        }
        t.localPosition = after;
        Vector3 offset = after - before;
        if (panel != null)
        {
            Vector2 co = panel.clipOffset;
            co.x -= offset.x;
            co.y -= offset.y;
            panel.clipOffset = co;
        }
        UIScrollView sv = GetComponent<UIScrollView>();
        if (sv != null)
        {
            sv.UpdateScrollbars(false);
        }
    }

    /// <summary>Starts (or redirects) the glide of the panel's object to the position.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }
}
