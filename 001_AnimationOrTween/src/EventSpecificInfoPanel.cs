/*
 * While enabled, the panel blocks player input and shows the current event info as a grid of rows.
 * Enabling subscribes to the info reply and the generic server error, then requests the data
 * behind a wait spinner. Disabling restores input, unsubscribes and clears the grid. The timeout
 * and any server error both end in a connection-failed box whose button closes the panel.
 */
using System;
using System.Collections.Generic;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;
using UnityEngine;

public class EventSpecificInfoPanel : NGPanel
{
    [SerializeField]
    private GameObject eventInfoDataPrefab;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private UIScrollView scrollView;

    private void OnEnable()
    {
        Player player = GameController.Instance.PlayerComponent;
        if (player != null)
        {
            player.PlayerInput.enabled = false;
        }

        // Listeners are attached before the request so the reply cannot be missed.
        GameController.Instance.Game.ServerEvents.ReceivedEventInfo += ReceivedEventInfo;
        GameController.Instance.Game.ServerEvents.GenericServerError += GenericServerError;
        GetEventInfo();
    }

    private void OnDisable()
    {
        Player player = GameController.Instance.PlayerComponent;
        if (player != null)
        {
            player.PlayerInput.enabled = true;
        }

        GameController.Instance.Game.ServerEvents.ReceivedEventInfo -= ReceivedEventInfo;
        GameController.Instance.Game.ServerEvents.GenericServerError -= GenericServerError;
        Util.DestroyAndDetachAllChildren(grid.gameObject);
    }

    public void CloseButtonClicked()
    {
        ClosePanel();
    }

    private void GetEventInfo()
    {
        NGUIManager uiManager = GameController.Instance.UIManager;
        Action timeoutCallback = OnTimeout;
        uiManager.ShowWaitSpinner(this, WaitSpinnerReason.GetEventInfo, 10f, timeoutCallback);
        Operations.GetCurrentEventInfoData();
    }

    private void OnTimeout()
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_CONNECTION_FAILED"), PriroRex.String("UI_CONNECTION_TIMEOUT"), PriroRex.String("UI_Ok"), CloseButtonClicked);
    }

    private void GenericServerError(ReturnCode code)
    {
        OnTimeout();
    }

    private void ReceivedEventInfo(List<SerializableEventInfo> eventInfo)
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        scrollView.ResetPosition();
        // The old rows are cleared first so repeated replies do not stack rows, and a null list
        // leaves the grid empty.
        Util.DestroyAndDetachAllChildren(grid.gameObject);
        if (eventInfo == null)
        {
            return;
        }

        for (int i = 0; i < eventInfo.Count; ++i)
        {
            SerializableEventInfo data = eventInfo[i];
            if (data == null)
            {
                continue;
            }
            GameObject child = NGUITools.AddChild(grid.gameObject, eventInfoDataPrefab);
            EventSpecificInfoData singularData = child.GetComponent<EventSpecificInfoData>();
            if (singularData == null)
            {
                continue;
            }

            singularData.Init(data, this);
        }

        // Layout runs once after all rows are added, then the scroll view is updated to the new
        // content.
        grid.Reposition();
        scrollView.UpdatePosition();
    }
    
    public void OnHelpButtonClicked()
    {
        // The panel closes itself before the help panel is pushed.
        CloseButtonClicked();
        GameController.Instance.UIManager.PushMenu<EventInfoHelpPanel>(false);
    }
}
