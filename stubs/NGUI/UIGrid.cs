// Replaces NGUI: UIGrid, which lays its children out in fixed-size cells, row by row, at start and whenever asked.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public delegate void OnReposition();

    public enum Arrangement
    {
        Horizontal,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    /// <summary>Cells per line before a new line starts (0 = one line).</summary>
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>Children glide to their cells (SpringPosition) instead of jumping.</summary>
    public bool animateSmoothly = false;
    /// <summary>Order the children by name.</summary>
    public bool sorted = false;
    public bool hideInactive = true;
    public bool keepWithinPanel = false;
    /// <summary>Called after each reposition.</summary>
    public OnReposition onReposition;

    // The game's UIGridPlus reads and sets these under these names.
    protected bool mReposition = false;
    protected UIPanel mPanel;
    protected bool mInitDone = false;

    /// <summary>Setting it lays the grid out again on the next update.</summary>
    public bool repositionNow
    {
        set
        {
            if (value)
            {
                mReposition = true;
                enabled = true;
            }
        }
    }

    protected virtual void Init()
    {
        mInitDone = true;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
    }

    /// <summary>Lays the children out once the grid starts; after that, only when asked.</summary>
    protected virtual void Start()
    {
        if (!mInitDone)
        {
            Init();
        }
        Reposition();
        enabled = false;
    }

    /// <summary>Runs only after repositionNow woke the grid: one layout, then asleep again.</summary>
    protected virtual void Update()
    {
        enabled = false;
        if (mReposition)
        {
            Reposition();
        }
    }

    /// <summary>Orders the children by name.</summary>
    protected virtual void Sort(List<Transform> list)
    {
        list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
    }

    /// <summary>Puts each child in its cell: cell (col, row) is at (col * cellWidth, -row * cellHeight).</summary>
    public virtual void Reposition()
    {
        if (!mInitDone)
        {
            Init();
        }
        mReposition = false;
        List<Transform> children = ChildrenToPlace(transform, hideInactive);
        if (sorted)
        {
            Sort(children);
        }
        int perLine = maxPerLine > 0 ? maxPerLine : int.MaxValue;
        for (int i = 0; i < children.Count; ++i)
        {
            Transform child = children[i];
            Vector3 cell = new Vector3(cellWidth * (i % perLine), -cellHeight * (i / perLine), child.localPosition.z);
            if (animateSmoothly)
            {
                SpringPosition.Begin(child.gameObject, cell, Spring.DefaultStrength).updateScrollView = true;
            }
            else
            {
                child.localPosition = cell;
            }
        }
        if (keepWithinPanel && mPanel != null)
        {
            mPanel.ConstrainTargetToBounds(transform, true);
        }
        if (onReposition != null)
        {
            onReposition();
        }
    }
}
