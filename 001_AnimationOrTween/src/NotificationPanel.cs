using System;
using UnityEngine;

/// <summary>
/// Badge showing a count of things needing the player's attention; subclasses set Count. The badge
/// object is shown while the count is above zero, and panelUpdated is raised on every set.
/// </summary>
public abstract class NotificationPanel : MonoBehaviour
{
    [SerializeField] private GameObject badge;
    [SerializeField] private UILabel countLabel;

    private int count;

    public event Action panelUpdated;

    public int Count
    {
        get { return count; }
        protected set
        {
            count = value;
            countLabel.text = PriroRex.Number(count);
            NGUITools.SetActive(badge, count > 0);
            if (panelUpdated != null)
            {
                panelUpdated();
            }
        }
    }

    public bool HasNotifications
    {
        get { return count > 0; }
    }

    /// <summary>Recounts from the current data.</summary>
    public abstract void RefreshNotification();
}
