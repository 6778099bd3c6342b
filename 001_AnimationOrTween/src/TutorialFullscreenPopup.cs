using System;
using UnityEngine;

/// <summary>
/// Full-screen tutorial message, pushed non-exclusively over the current screen. Tapping it closes
/// it and raises OnClose.
/// </summary>
public class TutorialFullscreenPopup : NGPanel
{
    [SerializeField] private UILabel messageLabel;
    [SerializeField] private UIButton closeButton;

    public event Action OnClose;

    public string Text { get { return messageLabel.text; } }

    private void Awake()
    {
        EventDelegate.Set(closeButton.onClick, OnCloseButtonPressed);
    }

    public void Init(string message)
    {
        messageLabel.text = message;
    }

    protected override void ClosePanel()
    {
        base.ClosePanel();
        if (OnClose != null)
        {
            OnClose();
        }
    }
}
