// Replaces NGUI: UITable, which lays its children out in a column sized to their widgets' bounds, at start and whenever asked.
using UnityEngine;

public class UITable : UIWidgetContainer
{
    bool ready = false;
    bool repositionPending = false;

    public bool repositionNow
    {
        set
        {
            if (value)
            {
                repositionPending = true;
                enabled = true;
            }
        }
    }

    void Start()
    {
        ready = true;
        Reposition();
        enabled = false;
    }

    void LateUpdate()
    {
        if (repositionPending)
        {
            Reposition();
        }
        enabled = false;
    }

    /// <summary>Lays the active children out in a column going down, each as high as its widgets.</summary>
    [ContextMenu("Execute")]
    public void Reposition()
    {
        if (Application.isPlaying && !ready && NGUITools.GetActive(this))
        {
            repositionPending = true;
            return;
        }
        ready = true;
        repositionPending = false;
        float y = 0f;
        foreach (Transform t in ChildrenToPlace(transform, true))
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, false);
            t.localPosition = new Vector3(-b.min.x, -y - b.max.y, t.localPosition.z);
            y += b.size.y;
        }
    }
}
