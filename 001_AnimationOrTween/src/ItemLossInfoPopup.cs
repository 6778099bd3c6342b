using System;
using UnityEngine;

/// <summary>
/// Warns that leaving the dungeon loses what was found in it. Confirm closes the popup and runs the
/// callback given to Init; cancel only closes it.
/// </summary>
public class ItemLossInfoPopup : NGPanel
{
    [SerializeField] private UIButton confirmButton;
    [SerializeField] private UIButton cancelButton;

    private Action onConfirm;

    private void Awake()
    {
        EventDelegate.Set(confirmButton.onClick, OnConfirmButtonClicked);
        EventDelegate.Set(cancelButton.onClick, OnCloseButtonPressed);
    }

    public void Init(Action onConfirm)
    {
        this.onConfirm = onConfirm;
    }

    public void OnConfirmButtonClicked()
    {
        Action callback = onConfirm;
        // Cleared first so the callback runs at most once per Init.
        onConfirm = null;
        ClosePanel();
        if (callback != null)
        {
            callback();
        }
    }
}
