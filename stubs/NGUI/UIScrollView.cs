// Replaces NGUI: UIScrollView, which scrolls its panel's contents by moving the panel and shifting its clip offset the opposite way. Includes the members the game added to its copy (onPress, disableDrag, RecalculateBounds).
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
        Custom,
    }

    public enum DragEffect
    {
        None,
        Momentum,
        MomentumAndSpring,
    }

    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    /// <summary>Which corner of the contents ResetPosition shows.</summary>
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;

    /// <summary>Called when a press on the view is released.</summary>
    public OnDragNotification onDragFinished;
    /// <summary>Called when the view is pressed.</summary>
    public OnDragNotification onPress;
    /// <summary>While set, drags don't move the contents.</summary>
    public bool disableDrag;

    UIPanel mPanel;
    Bounds mBounds;
    bool mCalculatedBounds;
    bool mPressed;
    bool mIgnoreCallbacks;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null)
            {
                mPanel = GetComponent<UIPanel>();
            }
            return mPanel;
        }
    }

    /// <summary>Bounds of the contents in the panel's space (cached until recalculated).</summary>
    public Bounds bounds
    {
        get
        {
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
            }
            return mBounds;
        }
    }

    public bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; }
    }

    public bool canMoveVertically
    {
        get { return movement == Movement.Vertical || movement == Movement.Unrestricted; }
    }

    public void RecalculateBounds()
    {
        mCalculatedBounds = false;
    }

    /// <summary>Scrolls by the offset: the panel moves, its clip region stays where it was on screen.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        Vector2 co = panel.clipOffset;
        co.x -= relative.x;
        co.y -= relative.y;
        panel.clipOffset = co;
        UpdateScrollbars(false);
    }

    /// <summary>
    /// Scrolls so the view shows the point of the contents given as fractions: x from left (0) to
    /// right (1), y from top (0) to bottom (1).
    /// </summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        float hx = clip.z * 0.5f;
        float hy = clip.w * 0.5f;
        float cx = canMoveHorizontally ? Mathf.Lerp(b.min.x + hx, b.max.x - hx, x) : clip.x;
        float cy = canMoveVertically ? Mathf.Lerp(b.max.y - hy, b.min.y + hy, y) : clip.y;
        mIgnoreCallbacks = !updateScrollbars;
        MoveRelative(new Vector3(clip.x - cx, clip.y - cy, 0f));
        mIgnoreCallbacks = false;
    }

    /// <summary>Scrolls back to the contents' starting corner.</summary>
    [ContextMenu("Reset Clipping Position")]
    public void ResetPosition()
    {
        if (NGUITools.GetActive(this))
        {
            mCalculatedBounds = false;
            Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
            SetDragAmount(pv.x, 1f - pv.y, true);
        }
    }

    /// <summary>Scrolls to where the scroll bars say.</summary>
    public void UpdatePosition()
    {
        if (!mIgnoreCallbacks && (horizontalScrollBar != null || verticalScrollBar != null))
        {
            mIgnoreCallbacks = true;
            mCalculatedBounds = false;
            Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
            float x = horizontalScrollBar != null ? horizontalScrollBar.value : pv.x;
            float y = verticalScrollBar != null ? verticalScrollBar.value : 1f - pv.y;
            SetDragAmount(x, y, false);
            mIgnoreCallbacks = false;
            UpdateScrollbars(true);
        }
    }

    /// <summary>Sets the scroll bars to where the view is (0 at the start, 1 at the end).</summary>
    public void UpdateScrollbars(bool recalculateBounds)
    {
        if (recalculateBounds)
        {
            mCalculatedBounds = false;
        }
        if (mIgnoreCallbacks || (horizontalScrollBar == null && verticalScrollBar == null))
        {
            return;
        }
        mIgnoreCallbacks = true;
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        if (horizontalScrollBar != null)
        {
            float range = b.size.x - clip.z;
            horizontalScrollBar.value = range > 0f ? (clip.x - clip.z * 0.5f - b.min.x) / range : 0f;
        }
        if (verticalScrollBar != null)
        {
            float range = b.size.y - clip.w;
            verticalScrollBar.value = range > 0f ? (b.max.y - (clip.y + clip.w * 0.5f)) / range : 0f;
        }
        mIgnoreCallbacks = false;
    }

    /// <summary>
    /// Brings the contents back inside the view: at once, or by a SpringPanel. Returns whether
    /// they had to move.
    /// </summary>
    public bool RestrictWithinBounds(bool instant)
    {
        Bounds b = bounds;
        Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
        if (!canMoveHorizontally)
        {
            constraint.x = 0f;
        }
        if (!canMoveVertically)
        {
            constraint.y = 0f;
        }
        if (constraint.sqrMagnitude <= 0.1f)
        {
            return false;
        }
        if (!instant && dragEffect == DragEffect.MomentumAndSpring)
        {
            SpringPanel.Begin(panel.gameObject, transform.localPosition + constraint, 13f);
        }
        else
        {
            MoveRelative(constraint);
        }
        return true;
    }

    /// <summary>A press on the view (sent on by UIDragScrollView): press recalculates the bounds, release restricts the contents.</summary>
    public void Press(bool pressed)
    {
        if (pressed)
        {
            mPressed = true;
            mCalculatedBounds = false;
            SpringPanel sp = GetComponent<SpringPanel>();
            if (sp != null)
            {
                sp.enabled = false;
            }
            if (onPress != null)
            {
                onPress();
            }
        }
        else if (mPressed)
        {
            mPressed = false;
            if (restrictWithinPanel && panel.hasClipping)
            {
                RestrictWithinBounds(dragEffect == DragEffect.None);
            }
            if (onDragFinished != null)
            {
                onDragFinished();
            }
        }
    }

    /// <summary>Moves the contents by the current touch's delta, along the allowed axes.</summary>
    public void Drag()
    {
        if (!mPressed || disableDrag || !enabled || UICamera.currentTouch == null)
        {
            return;
        }
        Vector2 d = UICamera.currentTouch.delta;
        Vector3 offset = new Vector3(canMoveHorizontally ? d.x : 0f, canMoveVertically ? d.y : 0f, 0f);
        if (offset.sqrMagnitude > 0f)
        {
            MoveRelative(offset);
        }
    }
}
