// Replaces NGUI: UIScrollView, which scrolls its panel's contents by moving the panel and shifting its clip offset the opposite way. Includes the members the game added to its copy (onPress, disableDrag, RecalculateBounds).
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
    }

    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    /// <summary>Shows and sets how far down the contents the view is (0 at the top, 1 at the bottom).</summary>
    public UIProgressBar verticalScrollBar;

    /// <summary>Called when a press on the view is released.</summary>
    public OnDragNotification onDragFinished;
    /// <summary>Called when the view is pressed.</summary>
    public OnDragNotification onPress;
    /// <summary>While set, drags don't move the contents.</summary>
    public bool disableDrag;

    UIPanel ownPanel;
    Bounds contentBounds;
    bool boundsKnown;
    /// <summary>Set while the view is pressed; a glide of its panel gives way to it.</summary>
    internal bool held;

    public UIPanel panel
    {
        get
        {
            if (ownPanel == null)
            {
                ownPanel = GetComponent<UIPanel>();
            }
            return ownPanel;
        }
    }

    /// <summary>Bounds of the contents in the panel's space (cached until recalculated).</summary>
    Bounds bounds
    {
        get
        {
            if (!boundsKnown)
            {
                boundsKnown = true;
                contentBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
            }
            return contentBounds;
        }
    }

    bool vertical
    {
        get { return movement == Movement.Vertical; }
    }

    public void RecalculateBounds()
    {
        boundsKnown = false;
    }

    /// <summary>Scrolls by the offset: the panel moves, its clip region stays where it was on screen.</summary>
    public void MoveRelative(Vector3 relative)
    {
        panel.Scroll(relative);
        UpdateScrollbars(false);
    }

    /// <summary>
    /// Scrolls along the view's direction to the share of the contents given: 0 shows their start (the
    /// top, or the left edge), 1 their end.
    /// </summary>
    void ScrollTo(float share)
    {
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        Vector3 offset = Vector3.zero;
        if (vertical)
        {
            float top = b.max.y - clip.w * 0.5f;
            offset.y = clip.y - (top - share * (b.size.y - clip.w));
        }
        else
        {
            float left = b.min.x + clip.z * 0.5f;
            offset.x = clip.x - (left + share * (b.size.x - clip.z));
        }
        MoveRelative(offset);
    }

    /// <summary>Scrolls back to the start of the contents.</summary>
    public void ResetPosition()
    {
        if (NGUITools.GetActive(this))
        {
            boundsKnown = false;
            ScrollTo(0f);
        }
    }

    /// <summary>Scrolls to where the scroll bar says.</summary>
    public void UpdatePosition()
    {
        if (verticalScrollBar != null && vertical)
        {
            boundsKnown = false;
            ScrollTo(verticalScrollBar.value);
        }
    }

    /// <summary>Sets the scroll bar to how far down the contents the view is.</summary>
    public void UpdateScrollbars(bool recalculateBounds)
    {
        if (recalculateBounds)
        {
            boundsKnown = false;
        }
        if (verticalScrollBar == null)
        {
            return;
        }
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        float range = b.size.y - clip.w;
        verticalScrollBar.value = range > 0f ? (b.max.y - (clip.y + clip.w * 0.5f)) / range : 0f;
    }

    /// <summary>
    /// Brings the contents back inside the view: at once, or by a SpringPanel. Returns whether
    /// they had to move.
    /// </summary>
    public bool RestrictWithinBounds(bool instant)
    {
        Bounds b = bounds;
        Vector3 back = panel.CalculateConstrainOffset(b.min, b.max);
        // Only along the view's direction.
        back = vertical ? new Vector3(0f, back.y, 0f) : new Vector3(back.x, 0f, 0f);
        if (back == Vector3.zero)
        {
            return false;
        }
        if (instant)
        {
            MoveRelative(back);
        }
        else
        {
            SpringPanel.Begin(gameObject, transform.localPosition + back, Spring.DefaultStrength);
        }
        return true;
    }

    /// <summary>A press on the view (sent on by UIDragScrollView): press recalculates the bounds and holds off any glide, release restricts the contents.</summary>
    public void Press(bool pressed)
    {
        if (pressed)
        {
            held = true;
            boundsKnown = false;
            if (onPress != null)
            {
                onPress();
            }
        }
        else if (held)
        {
            held = false;
            if (panel.hasClipping)
            {
                RestrictWithinBounds(false);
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
        if (!held || disableDrag || !enabled || UICamera.currentTouch == null)
        {
            return;
        }
        Vector2 d = UICamera.currentTouch.delta;
        Vector3 offset = vertical ? new Vector3(0f, d.y, 0f) : new Vector3(d.x, 0f, 0f);
        if (offset.sqrMagnitude > 0f)
        {
            MoveRelative(offset);
        }
    }
}
