// Replaces NGUI: SpringPosition, which glides an object to a target position frame by frame.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
    /// <summary>Refresh the scroll bars of the scroll view above while moving.</summary>
    public bool updateScrollView = false;

    Vector3 target = Vector3.zero;
    float strength = 10f;

    void Update()
    {
        Transform t = transform;
        Vector3 pos = t.localPosition;
        pos = Vector3.Lerp(pos, target, NGUIMath.SpringLerp(strength, Time.deltaTime));
        bool done = (pos - target).sqrMagnitude < 0.01f;
        if (done)
        {
            pos = target;
            enabled = false;
        }
        t.localPosition = pos;
        if (updateScrollView)
        {
            UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
            if (sv != null)
            {
                sv.UpdateScrollbars(true);
            }
        }
    }

    /// <summary>Starts (or redirects) the glide of the object to the local position.</summary>
    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPosition>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }
}
