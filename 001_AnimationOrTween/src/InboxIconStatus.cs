/*
 * Tints the inbox icon to show whether the inbox holds mail. Static report methods can be called
 * from anywhere, and a server inbox-status event also drives the tint. Start subscribes this
 * instance's handlers, shows the empty tint and then requests the current status. OnDestroy
 * removes the same handlers. New and opened use the same colour, so only empty versus non-empty is
 * visible.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Photon.MmoDemo.Client;

public class InboxIconStatus : MonoBehaviour {
    [SerializeField] private UISprite iconForeground;

    [SerializeField] private Color mailFullColor = Color.white;
    [SerializeField] private Color mailEmptyColor = Color.grey;

    /// <summary>
    /// These events are static and shared by all instances, so each report reaches every live icon.
    /// </summary>
    private static event Action InboxMessageReceivedEvent;
    private static event Action InboxOpenedEvent;
    private static event Action InboxEmptiedEvent;

    public static void ReportInboxMessageReceived() {
        if (InboxMessageReceivedEvent != null) {
            InboxMessageReceivedEvent();
        }
    }
    public static void ReportInboxOpened() {
        if (InboxOpenedEvent != null) {
            InboxOpenedEvent();
        }
    }
    public static void ReportInboxEmpty() {
        if (InboxEmptiedEvent != null) {
            InboxEmptiedEvent();
        }
    }

    private void Start() {
        InboxMessageReceivedEvent += MarkAsNew;
        InboxOpenedEvent += MarkAsOpened;
        InboxEmptiedEvent += MarkAsEmpty;

        // Unsubscribed in OnDestroy through the same GameController path.
        GameController.Instance.Game.ServerEvents.InboxStatusReceived += UpdateStatus;

        // The empty tint stays until the status reply arrives.
        MarkAsEmpty();
        Operations.GetInboxStatus();
    }

    private void OnDestroy() {


        InboxMessageReceivedEvent -= MarkAsNew;
        InboxOpenedEvent -= MarkAsOpened;
        InboxEmptiedEvent -= MarkAsEmpty;

        GameController.Instance.Game.ServerEvents.InboxStatusReceived -= UpdateStatus;


    }

    /// <summary>
    /// Count is checked first, so count 0 shows empty whatever unreadCount is. Count 5 with unread
    /// 0 shows opened, and count 5 with unread 2 shows new.
    /// </summary>
    private void UpdateStatus(long count, long unreadCount, List<int> messageTypes) {
        if (count == 0) {
            MarkAsEmpty();
        } else if (unreadCount == 0) {
            MarkAsOpened();
        } else {
            MarkAsNew();
        }
    }

    private void MarkAsNew() {
        iconForeground.color = mailFullColor;
        iconForeground.MakePixelPerfect();
    }

    private void MarkAsOpened() {
        iconForeground.color = mailFullColor;
        iconForeground.MakePixelPerfect();
    }

    private void MarkAsEmpty() {
        iconForeground.color = mailEmptyColor;
        iconForeground.MakePixelPerfect();
    }
}
