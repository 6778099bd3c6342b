using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Send a registered event delegate based on Pressed/Hover mouse state changes.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Event Delegate")]
public class UIButtonEventDelegate : UIWidgetContainer
{
    public static UIButtonEventDelegate current;

    /// <summary>
    /// List of delegates to call when the state changes.
    /// </summary>

    public List<EventDelegate> onTrigger = new List<EventDelegate>();

    /// <summary>
    /// Whether the button currently interactable.
    /// </summary>

    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider c = collider;
            // Without a collider the button counts as disabled, even though the setter falls back
            // to the enabled flag.
            return c && c.enabled;
        }
        set
        {
            Collider c = collider;
            if (c != null) c.enabled = value;
            else enabled = value;
        }
    }

    /// <summary>
    /// Call the delegates on press.
    /// </summary>

    void OnPress(bool isPressed)
    {
        // Fires on release only, and only if the pointer is still over this object, so dragging
        // off cancels.
        if (onTrigger != null && !isPressed && (UICamera.hoveredObject == gameObject))
        {
            // current is set only while the delegates run, so handlers can find the button that
            // fired them.
            current = this;
            EventDelegate.Execute(onTrigger);
            current = null;
        }
    }
}
