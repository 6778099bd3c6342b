/*
 * Offers to link the current account to Facebook. The upgrade button logs where it was pressed and
 * whether a session already exists, then starts the login and upgrade with success and failure
 * callbacks. Success closes the panel. Failure logs out, shows an error and leaves the panel open.
 * In tutorial mode, declining, success and failure each log the same tutorial step.
 */
using System;
using Facebook;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;
using UnityEngine;

public class FacebookUpgradePanel : NGPanel 
{
    private Action closeCallback;
    private bool tutorialMode;

    public void OnFacebookUpgradeClicked()
    {
        NGPanel peek = GameController.Instance.UIManager.PeekMenu();
        // The location is GameMenuPanel only when that panel is on top of the menu stack; every
        // other case reports CharacterSelectPanel.
        FacebookUpgradeLocation location = (peek is GameMenuPanel) ? FacebookUpgradeLocation.GameMenuPanel : FacebookUpgradeLocation.CharacterSelectPanel;
        Analytics.LogEvent(AnalyticsEvents.Facebook_Upgrade, "Location", location.ToString(), "Result", FacebookUtil.IsSessionValid() ? "FACEBOOK" : "GUEST", "NewPlayer", GameController.Instance.Game.IsTutorialDungeon.ToString());
        FacebookUtil.FacebookLogInAndUpgradeAccount(UpgradeSuccess, UpgradeFailure, this);
    }

    public void OnNoUpgradeClicked()
    {
        if (tutorialMode)
        {
            Analytics.LogTutorial(TutorialAnalyticSteps.FB_ACCEPT_UPGRADE_PANEL);
        }
        ClosePanel();
    }

    public void InitAsTutorialMode()
    {
        tutorialMode = true;
    }

    public void SetCloseCallback(Action callback)
    {
        closeCallback = callback;
    }

    private void UpgradeSuccess()
    {
        // The callback can arrive after the panel is destroyed, and Unity's overloaded equality
        // makes a destroyed object compare equal to null.
        if (this == null)
        {
            return;
        }

        if (tutorialMode)
        {
            Analytics.LogTutorial(TutorialAnalyticSteps.FB_ACCEPT_UPGRADE_PANEL);
        }
        ClosePanel();
    }

    private void UpgradeFailure()
    {
        if (this == null)
        {
            return;
        }

        FacebookUtil.FacebookLogout();
        GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_FACEBOOK"), PriroRex.String("UI_FACEBOOK_ACCOUNT_ERROR"), PriroRex.String("UI_OK"), null);

        if (MessageBox.StackPaused)
        {
            MessageBox.StackPaused = false;
        }

        Analytics.LogEvent(AnalyticsEvents.Facebook_UpgradeError);
        if (tutorialMode)
        {
            Analytics.LogTutorial(TutorialAnalyticSteps.FB_ACCEPT_UPGRADE_PANEL);
        }
    }

    protected override void ClosePanel()
    {
        // The tutorial flag is cleared before closing. The close callback runs after the base
        // close, so it sees the panel already closed.
        tutorialMode = false;
        base.ClosePanel();
        if (closeCallback != null)
        {
            closeCallback();
        }
    }
}
