// Replaces NGUI: UIWidgetContainer, the common base of NGUI's interaction scripts (buttons, toggles, grids, tables).
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
    /// <summary>The children a grid or table lays out: all of them, or only the active ones.</summary>
    protected static List<Transform> ChildrenToPlace(Transform parent, bool hideInactive)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform t = parent.GetChild(i);
            if (t && (!hideInactive || NGUITools.GetActive(t.gameObject)))
            {
                list.Add(t);
            }
        }
        return list;
    }
}
