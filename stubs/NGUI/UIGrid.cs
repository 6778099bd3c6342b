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

    protected virtual void Start()
    {
        if (!mInitDone)
        {
            Init();
        }
        bool smooth = animateSmoothly;
        animateSmoothly = false;
        Reposition();
        animateSmoothly = smooth;
        enabled = false;
    }

    protected virtual void Update()
    {
        if (mReposition)
        {
            Reposition();
        }
        enabled = false;
    }

    /// <summary>Orders the children by name.</summary>
    protected virtual void Sort(List<Transform> list)
    {
        list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
    }

    /// <summary>Puts each child in its cell: cell (col, row) is at (col * cellWidth, -row * cellHeight).</summary>
    [ContextMenu("Execute")]
    public virtual void Reposition()
    {
        if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this))
        {
            mReposition = true;
            return;
        }
        if (!mInitDone)
        {
            Init();
        }
        mReposition = false;
        Transform myTrans = transform;
        List<Transform> list = ChildrenToPlace(myTrans, hideInactive);
        if (sorted)
        {
            Sort(list);
        }
        int col = 0;
        int row = 0;
        foreach (Transform t in list)
        {
            float depth = t.localPosition.z;
            Vector3 pos = new Vector3(cellWidth * col, -cellHeight * row, depth);
            if (animateSmoothly && Application.isPlaying)
            {
                SpringPosition.Begin(t.gameObject, pos, 15f).updateScrollView = true;
            }
            else
            {
                t.localPosition = pos;
            }
            if (++col >= maxPerLine && maxPerLine > 0)
            {
                col = 0;
                ++row;
            }
        }
        if (keepWithinPanel && mPanel != null)
        {
            mPanel.ConstrainTargetToBounds(myTrans, true);
        }
        if (onReposition != null)
        {
            onReposition();
        }
    }
}
