/*
 * Keeps local notifications keyed by id and hands them to ELANManager when the app pauses or
 * quits. On exit the list is emptied, and ScheduleNotificationsEvent lets listeners re-add entries
 * through AddNotification. The future entries are then sent in time order. On resume, all pending
 * notifications are cancelled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotificationController : MonoBehaviour 
{
    private class NotificationData
    {
        public string id;
        public string title;
        public string text;
        public DateTime timestamp;
    }
    private List<NotificationData> notifications = new List<NotificationData>();
    public event Action ScheduleNotificationsEvent;
    public event Action<string> OnLocalNotificationOpen;

    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            NotificationsOnExit();
        }
        else
        {
            NotificationsOnEntry();
        }
    }

    private void OnApplicationQuit()
    {        
        NotificationsOnExit();
    }

    public void AddNotification(string id, DateTime timestamp, string title, string text)
    {
        // Adding an id that already exists overwrites its title, text and time instead of adding a
        // second entry.
        NotificationData notification = this.notifications.Find(item => item.id == id);
        if (notification != null)
        {
            notification.title = title;
            notification.text = text;
            notification.timestamp = timestamp;
        }
        else
        {
            NotificationData newNotification = new NotificationData(){ id=id, title=title, text=text, timestamp=timestamp };
            this.notifications.Add(newNotification);
        }
    }
    
    private void NotificationsOnEntry()
    {
        ClearNotifications();
    }

    private void NotificationsOnExit()
    {        
        // The list is cleared before the event is raised, so only notifications that listeners add
        // during this exit get scheduled.
        notifications.Clear();
        if (ScheduleNotificationsEvent != null)
        {
            ScheduleNotificationsEvent();
        }
        ScheduleNotifications();
    }
    
    private void ScheduleNotifications()
    {
        ClearNotifications();
        DateTime now = DateTime.UtcNow;
        // Timestamps are compared against UTC now, so they are expected in UTC. Entries at or
        // before now are dropped.
        notifications.RemoveAll(item => item.timestamp <= now);
        notifications.Sort(delegate(NotificationData left, NotificationData right) { return left.timestamp.CompareTo(right.timestamp); });

        int badgeCount = 1;
        foreach (var notification in notifications)
        {            
            ScheduleLocalNotification(notification.timestamp, notification.title, notification.text, badgeCount, notification.id);
            badgeCount++;
        }
    }

    private void ClearNotifications()
    {
        ELANManager.CancelAllNotifications();
    }

    private void ScheduleLocalNotification(DateTime timeStamp, string title, string text, int badgeCount, string id)
    {
        // The delay is the number of seconds from now, truncated by the long cast. A time 90.7
        // seconds ahead is sent as 90.
        TimeSpan ts = timeStamp - DateTime.UtcNow;
        ELANManager.SendNotification(title, text, (long)ts.TotalSeconds);
    }
}
