using System;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

/// <summary>
/// The player's inbox. Each show requests the messages from the server and lists them as
/// InboxMessagePanel rows stacked by their heights; accepting collects a message (or all
/// acceptable ones) and shows the items it held, deleting removes it.
/// </summary>
public class InboxPanel : NGPanel
{
    private const float rowSpacing = 8f;

    [SerializeField]
    public GameObject backButton;
    [SerializeField]
    public UIButton acceptAllButton;
    [SerializeField]
    private InboxMessagePanel messagePrefab;
    [SerializeField]
    private GameObject messageRoot;
    [SerializeField]
    private UIWidget background;
    [SerializeField]
    private UIScrollView scrollView;

    /// <summary>Raised each time the rows have been rebuilt from a server reply.</summary>
    public event Action OnMessageListReady;
    /// <summary>Raised after an accept, once the popup listing the received items is closed (at once when there were none).</summary>
    public event Action itemPopupClosed;
    public event Action OnInboxMessageCollected;

    private readonly List<InboxMessagePanel> rows = new List<InboxMessagePanel>();

    private void Awake()
    {
        UIEventListener.Get(backButton).onClick = go => OnCloseButtonPressed();
        EventDelegate.Set(acceptAllButton.onClick, OnAcceptAllButtonClicked);
    }

    private void OnEnable()
    {
        GameController.Instance.Game.ServerEvents.InboxDataReceived += OnInboxDataReceived;
        GameController.Instance.Game.ServerEvents.InboxDataReceivedFailed += OnInboxDataReceivedFailed;
    }

    private void OnDisable()
    {
        GameController.Instance.Game.ServerEvents.InboxDataReceived -= OnInboxDataReceived;
        GameController.Instance.Game.ServerEvents.InboxDataReceivedFailed -= OnInboxDataReceivedFailed;
    }

    protected override void OnVisibilityChanged()
    {
        SetControllerLock(Visible);
        base.OnVisibilityChanged();

        if (Visible)
        {
            nguiManager.ShowWaitSpinner(this, WaitSpinnerReason.GetInboxData);
            Operations.GetInboxData();
        }
    }

    private void OnInboxDataReceived(Dictionary<object, object>[] data)
    {
        nguiManager.HideWaitSpinner();

        foreach (InboxMessagePanel row in rows)
        {
            DestroyRow(row);
        }
        rows.Clear();

        List<SerializableInboxMessage> messages = InboxHelper.DeserializeFromPhoton(data);
        foreach (SerializableInboxMessage message in messages)
        {
            if (!InboxHelper.IsValidMessageType(message.type))
            {
                continue;
            }

            InboxMessagePanel row = NGUITools.AddChild(messageRoot, messagePrefab.gameObject).GetComponent<InboxMessagePanel>();
            row.Init(this, background, message);
            // Init destroys rows of types it does not show, before setting their id.
            if (row.messageID != null)
            {
                rows.Add(row);
            }
        }

        List<string> unread = messages.Where(x => !x.hasBeenSeen).Select(x => x.id).ToList();
        if (unread.Count > 0)
        {
            Operations.InboxMessageMarkAsRead(unread);
        }

        LayoutRows();

        if (OnMessageListReady != null)
        {
            OnMessageListReady();
        }
    }

    private void OnInboxDataReceivedFailed()
    {
        nguiManager.HideWaitSpinner();
        nguiManager.ShowMessageBox(string.Empty, PriroRex.String("UI_CONNECTION_FAILED"), PriroRex.String("UI_OK"), null);
        ClosePanel();
    }

    /// <summary>Collects one message and shows the items of its payload.</summary>
    public void AcceptMessage(string messageId, InboxMessageTypeEnum messageType, List<IPayload> payload)
    {
        Operations.InboxMessageCollect(messageId);
        RemoveRows(rows.Where(x => x.messageID == messageId).ToList());

        if (OnInboxMessageCollected != null)
        {
            OnInboxMessageCollected();
        }
        ShowReceivedItems(payload);
    }

    public void DeleteMessage(string messageId, InboxMessageTypeEnum messageType)
    {
        Operations.InboxMessageDelete(messageId);
        RemoveRows(rows.Where(x => x.messageID == messageId).ToList());
    }

    /// <summary>Collects every listed message that shows an accept button.</summary>
    public void OnAcceptAllButtonClicked()
    {
        List<InboxMessagePanel> acceptable = rows.Where(x => NGUITools.GetActive(x.acceptButton.gameObject)).ToList();
        if (acceptable.Count == 0)
        {
            return;
        }

        Operations.InboxMessageCollectAll();
        List<IPayload> payload = acceptable.Where(x => x.Payload != null).SelectMany(x => x.Payload).ToList();
        RemoveRows(acceptable);

        if (OnInboxMessageCollected != null)
        {
            OnInboxMessageCollected();
        }
        ShowReceivedItems(payload);
    }

    private void ShowReceivedItems(List<IPayload> payload)
    {
        // Equal items are summed into one line; heroes arrive with the user update instead.
        List<PremiumItem> items = (payload ?? new List<IPayload>())
            .OfType<ItemPayload>()
            .Where(x => x.Count > 0)
            .GroupBy(x => x.ItemId)
            .Select(x => new PremiumItem { ItemId = x.Key, Quantity = x.Sum(p => p.Count) })
            .ToList();

        if (items.Count == 0)
        {
            OnItemPopupClosed();
            return;
        }
        nguiManager.ShowItemsPurchasedPopup(items, OnItemPopupClosed);
    }

    private void OnItemPopupClosed()
    {
        if (itemPopupClosed != null)
        {
            itemPopupClosed();
        }
    }

    private void RemoveRows(List<InboxMessagePanel> removed)
    {
        foreach (InboxMessagePanel row in removed)
        {
            rows.Remove(row);
            DestroyRow(row);
        }
        LayoutRows();
    }

    private static void DestroyRow(InboxMessagePanel row)
    {
        if (row != null)
        {
            Util.DestroyandDetach(row.gameObject);
        }
    }

    /// <summary>Stacks the rows top down and updates the accept-all button and the inbox icon.</summary>
    private void LayoutRows()
    {
        float y = 0f;
        foreach (InboxMessagePanel row in rows)
        {
            row.transform.localPosition = new Vector3(0f, -y, 0f);
            y += row.BackgroundHeight + rowSpacing;
        }

        acceptAllButton.isEnabled = rows.Any(x => NGUITools.GetActive(x.acceptButton.gameObject));

        if (rows.Count == 0)
        {
            InboxIconStatus.ReportInboxEmpty();
        }
        else
        {
            InboxIconStatus.ReportInboxOpened();
        }

        scrollView.ResetPosition();
        DelayedUpdateScrollBar(scrollView);
    }
}
