using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Panel used to give notifications to the top level tray panel. Can be a group if split into multiple scenes.
/// </summary>
public class TrayButtonNotificationPanel : NotificationPanel
{
    [SerializeField] private List<NotificationPanel> panels = new List<NotificationPanel>();

    private void OnEnable()
    {
        // The count resets on enable; it is rebuilt only when a child raises panelUpdated.
        Count = 0;

        if (panels == null)
        {
            return;
        }

        // The refresh comes after subscribing, so updates raised during the refresh are counted.
        panels.ForEach(x => x.panelUpdated += OnPanelUpdated);

        RefreshNotification();
    }

    private void OnDisable()
    {
        if (panels == null)
        {
            return;
        }

        panels.ForEach(x => x.panelUpdated -= OnPanelUpdated);
    }

    private void OnPanelUpdated()
    {
        int tempCount = 0;
        // Each child adds at most one, however many notifications it holds.
        panels.ForEach(x => tempCount += x.HasNotifications ? 1 : 0);
        Count = tempCount;
    }

    public override void RefreshNotification()
    {
        // Unlike OnEnable and OnDisable, this does not check panels for null.
        panels.ForEach(x => x.RefreshNotification());
    }
}
