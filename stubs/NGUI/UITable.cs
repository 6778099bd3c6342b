// Replaces NGUI: UITable, which lays its children out in a column sized to their widgets' bounds, at start and whenever asked.
using UnityEngine;

public class UITable : UIWidgetContainer
{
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

    /// <summary>Lays the children out once the table starts; after that, only when asked.</summary>
    void Start()
    {
        Reposition();
        enabled = false;
    }

    /// <summary>Runs only after repositionNow woke the table: one layout, then asleep again.</summary>
    void LateUpdate()
    {
        enabled = false;
        if (repositionPending)
        {
            Reposition();
        }
    }

    /// <summary>Lays the active children out in a column going down, each as high as its widgets.</summary>
    public void Reposition()
    {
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
