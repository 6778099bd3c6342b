using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

/// <summary>
/// BankPanel where players can purchase premium currency
/// </summary>
public class BankPanel : NGPanel {
    #region Public Instance Members

    /// <summary>
    /// where this panel should return when it's closed
    /// </summary>
    public NGPanel PopupToReturnTo { get; set; }

    /// <summary>
    /// what invoked the bank panel
    /// </summary>
    public enum Source
    {
        CurrencyBar,
        MessageBox,
        Panel,
    }

    #endregion

    #region Set by inspector

    [SerializeField] private GameObject packPrefab;

    [SerializeField] private UIGrid packGrid;

    [SerializeField] private UIScrollView draggablePanel;

    [SerializeField] private float relativeGridResizePadding = 0.05f;

    #endregion

    // private
    private float packPrefabAspectRatio = 1.0f;

    // Awake callback for Unity
    private void Awake()
    {
        // Cached before any resize, so it reflects the prefab's cell shape as set in the
        // inspector; a zero cellHeight would give an infinite or NaN ratio.
        packPrefabAspectRatio  = packGrid.cellWidth / packGrid.cellHeight;
    }

    // Disable peer service while the app has focus, enable it otherwise
    public void OnApplicationFocus(bool onFocus)
    {
        // Peer service is off while the app has focus and on when focus is lost, for example while
        // a store purchase dialog is in front.
        if (onFocus)
        {
            GameController.Instance.DisablePeerService();
        }
        else
        {
            GameController.Instance.EnablePeerService();
        }
    }
    
    // when panel is visibility changes
    protected override void OnVisibilityChanged()
    {
        // lock controls if this popup is visible
        SetControllerLock(Visible);

        // Controls are locked before the base visibility handling runs.
        base.OnVisibilityChanged();

        if (Visible)
        {
            // start coroutine to initialize the application after a delay
            StopCoroutine("RetrieveIAPDefinitions");
            // Started by name so the StopCoroutine call above can cancel a pending run; showing
            // the panel twice in a row then asks for definitions only once.
            StartCoroutine("RetrieveIAPDefinitions");
        }
    }

    // register callbacks
    private void OnEnable()
    {
        // Handlers are attached only while the component is enabled and detached in OnDisable, so
        // the singleton never calls into a disabled panel.
        IAPManager.Instance.OnGetIAPDefintionsSuccess += HandleOnGetIAPDefintionsSuccess;
        IAPManager.Instance.OnGetIAPDefintionsFailure += HandleOnGetIAPDefintionsFailure;
        IAPManager.Instance.OnPurchaseProductSuccess  += HandleOnPurchaseProductSuccess;
        IAPManager.Instance.OnPurchaseProductFailure  += HandleOnPurchaseProductFailure;
    }

    // unregister callbacks
    private void OnDisable()
    {
        IAPManager.Instance.OnGetIAPDefintionsSuccess -= HandleOnGetIAPDefintionsSuccess;
        IAPManager.Instance.OnGetIAPDefintionsFailure -= HandleOnGetIAPDefintionsFailure;
        IAPManager.Instance.OnPurchaseProductSuccess  -= HandleOnPurchaseProductSuccess;
        IAPManager.Instance.OnPurchaseProductFailure  -= HandleOnPurchaseProductFailure;
    }

    // coroutine to get initialize the IAP environment
    private IEnumerator RetrieveIAPDefinitions()
    {
        // On a cache hit the handler still fires through GetIAPDefintions, so the grid is rebuilt
        // through the same success path without a spinner.
        if (IAPManager.Instance.HasIAPDefinitionsCached())
        {
            // populate grid from cached data
            IAPManager.Instance.GetIAPDefintions();
        }
        else
        {
            // The spinner stays up for at most 10 seconds if neither success nor failure arrives.
            GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.GetCurrencyPacks, 10.0f, null);

            // One frame is allowed so the spinner can draw before the request starts.
            yield return new WaitForEndOfFrame();

            IAPManager.Instance.GetIAPDefintions();
        }
    }

    /// <summary>
    /// log the source of the bank panel
    /// </summary>
    /// <param name="panel">Panel that invoked the bank panel</param>
    /// <param name="source">Object that invoked the bank panel</param>
    public void LogAnalytics(NGPanel panel, Source source)
    {
        string originString = panel.GetType().ToString();
        var hdtp = panel as HeroDeckTeamPanel;
        if(hdtp != null)
        {
            // Hero deck panels add their current state, so the origin reads like
            // "HeroDeckTeamPanel_<state>".
            originString += "_" + hdtp.CurrentPanelState.ToString();
        }

        if(source != Source.Panel)
        {
            // A plain Panel source adds no suffix; CurrencyBar or MessageBox is appended, for
            // example "HeroDeckTeamPanel_<state>_MessageBox".
            originString += "_" + source.ToString();
        }

        Analytics.LogEvent(AnalyticsEvents.presentStore, "location", originString);
    }

    // update the size of the grid cells based on the dimension of the panel,
    // keeping the aspect ratio of the pack prefab
    private void UpdateGridSize()
    {
        // padding will be 5% of the panel height
        var padding = relativeGridResizePadding * draggablePanel.panel.height;

        // cell height will be the height of the panel, minus the padding
        var cellHeight = draggablePanel.panel.height - padding;

        // Example: a panel height of 400 with padding 0.05 gives padding 20 and a cell height of
        // 380; with an aspect ratio of 0.5 the cell width is 190.
        packGrid.cellHeight = cellHeight;
        packGrid.cellWidth  = cellHeight * packPrefabAspectRatio;
    }
    
    #region IAP and Network Events

        #region IAPManager

    // called when there is a failure to retrieve IAP Definitions from IAPManager
    private void HandleOnGetIAPDefintionsFailure()
    {
        // A Unity object that has been destroyed compares equal to null, so a late callback on a
        // dead panel stops here.
        if(this == null)
        {
            return;
        }

        // When definitions cannot be loaded the bank closes and the caller panel is shown again.
        OnCloseButtonClicked();
    }

    // on get iap definition success event handler
    private void HandleOnGetIAPDefintionsSuccess( List<IAPDefinition> defList)
    {       
        // make this this panel is initialized
        if(this == null)
        {
            Debug.LogError("BankPanel is NULL for HandleOnGetIAPDefintionsSuccess callback");
            return;
        }
        
        // make sure the list is not null
        if(defList == null)
        {
            Debug.LogError("IAP definition id list from server is null");
            // The spinner is hidden here so a null list does not leave it on screen until its
            // timeout.
            GameController.Instance.UIManager.HideWaitSpinner();
            return;
        }

        // reset the position of the grid to top
        draggablePanel.ResetPosition();
        
        // destroy all item inside the grid
        Util.DestroyAndDetachAllChildren(packGrid.gameObject);

        // adjust grid size based on panel size
        UpdateGridSize(); 
       
        // add item to list based on items retrieved
        foreach(IAPDefinition iapDef in defList)
        {
            if (iapDef == null)
            {
                continue;
            }
            
            // Old children are destroyed and the grid is resized before this, so every new pack
            // uses the current cell size.
            var item = NGUITools.AddChild( packGrid.gameObject, packPrefab );

            var pack = item.GetComponent<CurrencyPackPanel>();
            pack.Parent = this;
            pack.Populate(iapDef);

            // set background panel dimension
            // Use UIGrid.cellHeight if drawing a vertical grid.
            // Use UIGrid.cellWidth if drawing a horizontal grid.
            pack.Background.SetDimensions((int)packGrid.cellWidth, (int)packGrid.cellHeight);
        }

        // Reposition lays out the new children first; the scroll view and scroll bar then take
        // their size from that layout.
        packGrid.Reposition();
        draggablePanel.UpdatePosition();
        DelayedUpdateScrollBar(draggablePanel);

        // The spinner is also hidden on a cache hit, when none was shown.
        GameController.Instance.UIManager.HideWaitSpinner();
    }
    
    // on close button clicked
    public void OnCloseButtonClicked()
    {
        if(this == null)
        {
            return;
        }

        // close this panel
        OnCloseButtonPressed();

        // make the caller visible again
        if( this.PopupToReturnTo != null)
        {
            PopupToReturnTo.Visible = true;
        }
    }

    #endregion

        #region Item purchased

    // attempt to purchase a currency pack
    public void PurchaseCurrencyPack( IAPDefinition iapDef )
    {
        // The spinner stays up until one of the purchase handlers below hides it.
        GameController.Instance.UIManager.ShowWaitSpinner( WaitSpinnerReason.IAPTransaction );

        // One unit of the product is bought per request.
        IAPManager.Instance.PurchaseProduct( iapDef, 1 );

        Analytics.LogEvent(AnalyticsEvents.storeConfirm, 
                            "name", iapDef.Name, 
                            "id", iapDef.Id.ToString(), 
                            "price", iapDef.Price.ToString());

    }

    //on purchase product success
    void HandleOnPurchaseProductSuccess(IAPDefinition def)
    {
        if(this == null)
        {
            // return if we get here due to a delayed caller and no longer have 
            // a live reference to this object.
            return;
        }

        GameController.Instance.UIManager.HideWaitSpinner();

        Analytics.LogEvent(AnalyticsEvents.storePurchaseCompleted, 
                            "name", def.Name, 
                            "id", def.Id.ToString(), 
                            "price", def.Price.ToString());

        // The popup always shows a single premium currency item, sized by the pack's currency
        // amount.
        var item = new PremiumItem { ItemId = -1392073479, Quantity = def.AppSpecificCurrencyAmount };
        // Closing the popup closes the bank as well and returns to the caller panel.
        GameController.Instance.UIManager.ShowItemsPurchasedPopup(new List<PremiumItem>{item}, OnCloseButtonClicked);

        // refresh the player profile
        GameController.Instance.PremiumCurrencyHelper.GetCurrentBalance();
    }
    
    //on purchase failure
    void HandleOnPurchaseProductFailure()
    {
        if(this == null)
        {
            // return if we get here due to a delayed caller and no longer have 
            // a live reference to this object.
            return;
        }

        GameController.Instance.UIManager.HideWaitSpinner();
        // Dismissing the failure box also closes the bank.
        GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_IAP_FAILED_TITLE"), PriroRex.String("UI_IAP_FAILED_MESSAGE"), PriroRex.String("UI_OK"), OnCloseButtonClicked);

        Analytics.LogEvent(AnalyticsEvents.storePurchaseFailed);
    }

    #endregion

    #endregion

}
