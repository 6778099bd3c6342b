using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Modal message box with one or two buttons. Messages are queued and shown one at a time over
/// whatever is open (the box is shown and hidden through Visible, not the menu stack); while
/// StackPaused is set, new messages wait in the queue.
/// </summary>
public class MessageBox : NGPanel
{
    /// <summary>Which button the Android back key presses, if any.</summary>
    public enum BackButtonEnum
    {
        ButtonOne,
        ButtonTwo,
        Disable
    }

    private class Message
    {
        public string Title, Text, ButtonOneText, ButtonTwoText, IconName;
        public Action ButtonOneCallback, ButtonTwoCallback;
        public int CurrencyAmount;
        public BackButtonEnum BackButton;
    }

    private static readonly Queue<Message> pending = new Queue<Message>();
    private static bool stackPaused;

    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel messageLabel;
    [SerializeField] private UIButton buttonOne;
    [SerializeField] private UILabel buttonOneLabel;
    [SerializeField] private UIButton buttonTwo;
    [SerializeField] private UILabel buttonTwoLabel;
    [SerializeField] private GameObject currencyGroup;
    [SerializeField] private UILabel currencyLabel;
    [SerializeField] private UISprite currencyIcon;

    private Message shown;

    /// <summary>The box while it shows a message, else null.</summary>
    public static MessageBox current { get; private set; }

    /// <summary>Setting it to false shows the next queued message when none is showing.</summary>
    public static bool StackPaused
    {
        get { return stackPaused; }
        set
        {
            stackPaused = value;
            ShowNext();
        }
    }

    public string Title { get { return titleLabel.text; } }
    public string Text { get { return messageLabel.text; } }
    public string ButtonOneText { get { return buttonOneLabel.text; } }
    /// <summary>Empty when the box has a single button.</summary>
    public string ButtonTwoText { get { return NGUITools.GetActive(buttonTwo.gameObject) ? buttonTwoLabel.text : string.Empty; } }

    public static void PushMessage(string title, string message, string buttonText, Action buttonCallback)
    {
        PushMessage(title, message, buttonText, buttonCallback, null, null, 0, null, BackButtonEnum.ButtonOne);
    }

    public static void PushMessage(string title, string message, string buttonOneText, Action buttonOneCallback, string buttonTwoText, Action buttonTwoCallback, BackButtonEnum backButton)
    {
        PushMessage(title, message, buttonOneText, buttonOneCallback, buttonTwoText, buttonTwoCallback, 0, null, backButton);
    }

    /// <summary>A non-empty iconName shows currencyAmount with that icon (a price).</summary>
    public static void PushMessage(string title, string message, string buttonOneText, Action buttonOneCallback, string buttonTwoText, Action buttonTwoCallback, int currencyAmount, string iconName, BackButtonEnum backButton)
    {
        pending.Enqueue(new Message
        {
            Title = title,
            Text = message,
            ButtonOneText = buttonOneText,
            ButtonOneCallback = buttonOneCallback,
            ButtonTwoText = buttonTwoText,
            ButtonTwoCallback = buttonTwoCallback,
            CurrencyAmount = currencyAmount,
            IconName = iconName,
            BackButton = backButton
        });
        ShowNext();
    }

    private static void ShowNext()
    {
        if (stackPaused || current != null || pending.Count == 0)
        {
            return;
        }

        NGUIManager uiManager = GameController.Instance != null ? GameController.Instance.UIManager : null;
        if (uiManager == null)
        {
            return;
        }

        MessageBox box = uiManager.GetOrCreateMenuInstance<MessageBox>();
        if (box != null)
        {
            box.Show(pending.Dequeue());
        }
    }

    private void Awake()
    {
        EventDelegate.Set(buttonOne.onClick, OnButtonOneClicked);
        EventDelegate.Set(buttonTwo.onClick, OnButtonTwoClicked);
    }

    private void Show(Message message)
    {
        shown = message;
        current = this;

        titleLabel.text = message.Title ?? string.Empty;
        messageLabel.text = message.Text ?? string.Empty;
        buttonOneLabel.text = message.ButtonOneText ?? string.Empty;

        bool hasButtonTwo = !string.IsNullOrEmpty(message.ButtonTwoText);
        NGUITools.SetActive(buttonTwo.gameObject, hasButtonTwo);
        buttonTwoLabel.text = hasButtonTwo ? message.ButtonTwoText : string.Empty;

        bool hasCurrency = !string.IsNullOrEmpty(message.IconName);
        NGUITools.SetActive(currencyGroup, hasCurrency);
        if (hasCurrency)
        {
            currencyLabel.text = PriroRex.Number(message.CurrencyAmount);
            currencyIcon.spriteName = message.IconName;
        }

        Visible = true;
    }

    public void OnButtonOneClicked()
    {
        Close(shown != null ? shown.ButtonOneCallback : null);
    }

    public void OnButtonTwoClicked()
    {
        Close(shown != null ? shown.ButtonTwoCallback : null);
    }

    public void OnAndroidBackButtonPressed()
    {
        if (shown == null)
        {
            return;
        }

        switch (shown.BackButton)
        {
            case BackButtonEnum.ButtonOne:
                OnButtonOneClicked();
                break;
            case BackButtonEnum.ButtonTwo:
                OnButtonTwoClicked();
                break;
        }
    }

    /// <summary>
    /// Hides the box before running the callback, so the callback may close the panel below or push
    /// another message; the next queued message follows.
    /// </summary>
    private void Close(Action callback)
    {
        if (shown == null)
        {
            return;
        }

        shown = null;
        current = null;
        Visible = false;

        if (callback != null)
        {
            callback();
        }

        ShowNext();
    }

    protected override void OnDestroyNGPanel()
    {
        if (current == this)
        {
            current = null;
        }
        base.OnDestroyNGPanel();
    }
}
