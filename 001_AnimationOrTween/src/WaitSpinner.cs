/*
 * A blocking wait panel is shown while a request is pending, and it can close itself after a
 * timeout. StartWaiting records the calling panel, reason and callback, shows the panel and
 * schedules CloseOnTimeout with Invoke. StopWaitSpinner closes the calling panel, runs the
 * callback once and asks UIManager to hide the spinner. A services-down event or a change in
 * visibility during a wait also ends the wait and cancels the pending timeout.
 */
using UnityEngine;

public class WaitSpinner : NGPanel
{
    public NGPanel CallingPanel { get; private set; }
    public float TimeoutSeconds { get; private set; }
    public bool CurrentlyWaiting { get; private set; }
    public WaitSpinnerReason WaitReason { get; private set; }

    private System.Action TimeoutCallback {get;set;}

    protected override void OnVisibilityChanged()
    {
        // Controller input stays locked for as long as the spinner is visible and is released when
        // it hides.
        SetControllerLock(Visible);

        base.OnVisibilityChanged();
        
        // If visibility changes while a wait is still recorded, the scheduled CloseOnTimeout is
        // cancelled and the callback is dropped without being called.
        if ( CurrentlyWaiting )
        {
            if ( Visible )
            {
                Debug.LogWarning("WaitSpinner: OnVisibilityChanged with Visible == true and CurrentlyWaiting == true?, what?", this);
            }
            
            CancelInvoke();
            CurrentlyWaiting = false;
            TimeoutCallback = null;
        }
        
    }

    private void OnEnable()
    {
        GameController.Instance.Game.ServerEvents.ServicesDown += OnServicesDown;
    }

    private void OnDisable()
    {
        GameController.Instance.Game.ServerEvents.ServicesDown -= OnServicesDown;
    }
    
    public void OnServicesDown()
    {
        StopWaitSpinner();
        // StopWaitSpinner does not cancel invokes itself, so the pending timeout is cancelled here
        // to stop a second message box appearing later.
        CancelInvoke();

        GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_SERVICES_DOWN_TITLE"),
            PriroRex.String("UI_SERVICES_DOWN"), PriroRex.String("UI_OK"), null);
    }
    
    public void StartWaiting(WaitSpinnerReason reason)
    {
        StartWaiting(null, 0f, null, reason);
    }
    
    public void StartWaiting(NGPanel callingPanel, float timeoutSeconds, System.Action timeoutCallback, WaitSpinnerReason reason)
    {
        // A new wait replaces the current one. The old timer is cancelled, and the old callback is
        // overwritten without ever being invoked.
        if ( CurrentlyWaiting )
        {
            Debug.LogWarning("Called ShowWaitSpinner with reason " + reason + " from panel " + (callingPanel != null ? callingPanel.name : "(null)") + " but the wait spinner already waiting with reason " + WaitReason + "! This might cause issues with incorrect timeouts to the wrong panel!", callingPanel);            
            CancelInvoke();
        }
        
        CallingPanel = callingPanel;
        TimeoutSeconds = timeoutSeconds;
        Visible = true;
        TimeoutCallback = timeoutCallback;
        WaitReason = reason;
        CurrentlyWaiting = true;
        
        // A timeout of zero or less, as the reason-only overload passes, means the wait lasts
        // until something else stops it.
        if ( timeoutSeconds > 0.0f )
        {
            Invoke("CloseOnTimeout", TimeoutSeconds);
        }
    }
    
    void CloseOnTimeout()
    {
        // log the analytic
        Analytics.LogEvent(AnalyticsEvents.WaitSpinnerTimeout,
                           "Reason", WaitReason.ToString(),
                           "CallingPanel",
                           CallingPanel == null ? string.Empty : CallingPanel.name);

        // The wait is stopped before the no-response box is shown, so the calling panel is closed
        // and the callback has run by then.
        StopWaitSpinner();
        string messageText = PriroRex.String("UI_NO_RESPONSE_MESSAGE");

        GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_NO_RESPONSE_TITLE"),
                              messageText, PriroRex.String("UI_OK"), null);        
            
    }
    
    private void StopWaitSpinner()
    {
        // If the calling panel is the top of the menu stack it is popped; otherwise it is only
        // hidden.
        if ( CallingPanel != null )
        {
            NGPanel uiManagerTop = GameController.Instance.UIManager.PeekMenu();
            if ( CallingPanel == uiManagerTop )
            {
                GameController.Instance.UIManager.PopMenu();
            }
            else
            {
                CallingPanel.Visible = false;
            }
        }

        CurrentlyWaiting = false;
        // The callback is cleared after it runs, so it fires at most once per wait.
        if ( TimeoutCallback != null )
        {
            TimeoutCallback.Invoke();
            TimeoutCallback = null;
        }

        GameController.Instance.UIManager.HideWaitSpinner();
    }
}
