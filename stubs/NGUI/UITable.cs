// Replaces NGUI: UITable, which lays its children out in columns sized to their widgets' bounds, at start and whenever asked.
using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
{
    public delegate void OnReposition();

    public enum Direction
    {
        Down,
        Up,
    }

    /// <summary>Children per row (0 = a single column).</summary>
    public int columns = 0;
    public Direction direction = Direction.Down;
    /// <summary>Space around each cell.</summary>
    public Vector2 padding = Vector2.zero;
    public bool sorted = false;
    public bool hideInactive = true;
    public bool keepWithinPanel = false;
    public OnReposition onReposition;

    protected UIPanel ownPanel;
    protected bool ready = false;
    protected bool repositionPending = false;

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

    protected virtual void Init()
    {
        ready = true;
        ownPanel = NGUITools.FindInParents<UIPanel>(gameObject);
    }

    protected virtual void Start()
    {
        Init();
        Reposition();
        enabled = false;
    }

    protected virtual void LateUpdate()
    {
        if (repositionPending)
        {
            Reposition();
        }
        enabled = false;
    }

    /// <summary>
    /// Lays the children out: each column is as wide as its widest child and each row as high as
    /// its highest, plus padding; rows go down (or up).
    /// </summary>
    [ContextMenu("Execute")]
    public virtual void Reposition()
    {
        if (Application.isPlaying && !ready && NGUITools.GetActive(this))
        {
            repositionPending = true;
            return;
        }
        if (!ready)
        {
            Init();
        }
        repositionPending = false;
        Transform myTrans = transform;
        List<Transform> list = ChildrenToPlace(myTrans, hideInactive);
        if (sorted)
        {
            list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        }
        int cols = columns > 0 ? columns : 1;
        int rows = (list.Count + cols - 1) / cols;
        Bounds[] bounds = new Bounds[list.Count];
        float[] colWidth = new float[cols];
        float[] rowHeight = new float[rows];
        for (int i = 0; i < list.Count; ++i)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i], !hideInactive);
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
        }
        float y = 0f;
        for (int row = 0; row < rows; ++row)
        {
            float x = 0f;
            for (int col = 0; col < cols && row * cols + col < list.Count; ++col)
            {
                int i = row * cols + col;
                Transform t = list[i];
                Bounds b = bounds[i];
                float px = x + padding.x - b.min.x;
                float py = direction == Direction.Down ? -(y + padding.y) - b.max.y : y + padding.y - b.min.y;
                t.localPosition = new Vector3(px, py, t.localPosition.z);
                x += colWidth[col] + padding.x * 2f;
            }
            y += rowHeight[row] + padding.y * 2f;
        }
        if (keepWithinPanel && ownPanel != null)
        {
            ownPanel.ConstrainTargetToBounds(myTrans, true);
        }
        if (onReposition != null)
        {
            onReposition();
        }
    }
}
