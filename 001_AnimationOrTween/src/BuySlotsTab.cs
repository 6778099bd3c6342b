/*
 * Lets the player spend premium currency on one more hero slot. Enabling the tab subscribes to the
 * slot pack and purchase events. When no pack definition is cached yet, it requests the slot packs
 * behind a wait spinner with a 10 second timeout. OnGetHeroSlotPacks caches the first resolvable
 * definition and fills the label and button through UpdatePanelInfo; the buy button then goes
 * through OnPurchasePack and PurchasePack, and the result handlers hide the spinner and report to
 * the player. The cached definition survives disabling, so later enables send no new request.
 */
using UnityEngine;

using Photon.MmoDemo.Client;

using Photon.MmoDemo.Common;

/// <summary>
/// Tab that lets the player buy additional hero slots with premium currency
/// </summary>

public class BuySlotsTab : MonoBehaviour {


    [SerializeField] private UILabel messageLabel;
    [SerializeField] private UIButton buyButton;
    [SerializeField] private UILabel buyButtonLabel;

    /// <summary>
    /// Set by OnGetHeroSlotPacks and never cleared in this class. OnPurchasePack refuses to buy
    /// while it is null.
    /// </summary>
    private PremiumPackDefinition additionalSlotPremiumPackDef;
    
    private void OnEnable()
    {
        // register the events that we're going to respond to
        ServerEvents serverEvents = GameController.Instance.Game.ServerEvents;
        serverEvents.GetHeroSlotPacks                    += OnGetHeroSlotPacks;
        serverEvents.GetHeroSlotPacksFailed              += OnGetHeroSlotPacksFailed;
        serverEvents.PremiumPackPurchaseFailure          += PackPurchaseFailure;
        serverEvents.PremiumPackPurchaseSuccess          += PackPurchaseSuccess;
        
        // start to process events when the panel is enabled
        GetSlotPackInfo();


    }
    
    // attempt to get the premium pack information
    // if cached we will show it here, if not we need wait for a response from
    // the server
    private void GetSlotPackInfo()
    {        
        // When the definition is already cached, nothing is requested and no spinner is shown.
        if(additionalSlotPremiumPackDef == null)
        {
            // OnGetHeroSlotPacks, OnGetHeroSlotPacksFailed and the timeout callback each hide this
            // spinner.
            GameController.Instance.UIManager.ShowWaitSpinner(null, WaitSpinnerReason.GetHeroSlotPacks, 10f, GetHeroSlotPacksTimeOut);
            Operations.GetHeroSlotPacks();
        }
    }
    
    // handler for OnDisable
    private void OnDisable()
    {
        ServerEvents serverEvents = GameController.Instance.Game.ServerEvents;
        serverEvents.GetHeroSlotPacks                    -= OnGetHeroSlotPacks;
        serverEvents.GetHeroSlotPacksFailed              -= OnGetHeroSlotPacksFailed;
        serverEvents.PremiumPackPurchaseFailure          -= PackPurchaseFailure;
        serverEvents.PremiumPackPurchaseSuccess          -= PackPurchaseSuccess;
    }
    
    #region UI Update

        //update the panel content if we havve cached data
    private void UpdatePanelInfo()
    {        
        // Without a definition, the button shows a fixed error label and is disabled, so no
        // purchase can start from it.
        if (additionalSlotPremiumPackDef == null)
        {
            Debug.LogError("additional slot premium pack definition can't be found!", this);
            buyButtonLabel.text = "ERROR";
            buyButton.isEnabled = false;
            return;
        }

        buyButtonLabel.text = PriroRex.Number(additionalSlotPremiumPackDef.PremiumCurrencyCost);

        SerializableUser user = GameController.Instance.UserInformation;
        // Buying stays possible only while the user's slot count is below the cap from
        // RpgStatController. For example, 20 slots against a cap of 30 enables the button, while
        // 30 against 30 shows the full message and disables it.
        if (user.MaxHeroListSize < RpgStatController.Instance.Stats.MaxHeroListSize)
        {
            messageLabel.text = PriroRex.String("UI_BUY_MORE_SLOTS_MSG");
            buyButton.isEnabled = true;
        }
        else
        {
            messageLabel.text = PriroRex.String("UI_BUY_MORE_SLOTS_FULL_MSG");
            buyButton.isEnabled = false;
        }
    }

    #endregion
        
    #region Server Events

    // callback when we receive information about premium pack
    private void OnGetHeroSlotPacks( int[] defIds)
    {
        // For MVP there should only be one pack def id
        foreach(int id in defIds)
        {
            // Ids that don't resolve are logged and skipped. The first id that resolves becomes
            // the cached definition and ends the loop, so any further ids are ignored.
            var packDef = PremiumPackDefinitionController.Instance.FindById(id);
            if(packDef == null)
            {
                Debug.LogError("Couldn't find premium pack definition for id " + id);
                continue;
            }

            additionalSlotPremiumPackDef = packDef;
            UpdatePanelInfo();
            break;
        }

        // A null definition here means the id array was empty or no id resolved, and the player is
        // told the services are down.
        if (additionalSlotPremiumPackDef == null)
        {
            GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_SERVICES_DOWN_TITLE"), PriroRex.String("UI_SERVICES_DOWN"), PriroRex.String("UI_OK"));
        }

        // The spinner is hidden on every path through this handler, whether or not a definition
        // was found.
        GameController.Instance.UIManager.HideWaitSpinner();
    }
    
    // on get hero slot pack failure
    private void OnGetHeroSlotPacksFailed( ReturnCode returnCode )
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_SERVICES_DOWN_TITLE"), PriroRex.String("UI_SERVICES_DOWN"), PriroRex.String("UI_OK"));
    }


    // send a purchase request for the premium pack
    private void PurchasePack( PremiumPackDefinition pack )
    {
        // PackPurchaseSuccess, PackPurchaseFailure and BuyHeroSlotPacksTimeOut each hide this
        // spinner.
        GameController.Instance.UIManager.ShowWaitSpinner(null, WaitSpinnerReason.PurchaseHeroSlotPacks, 10f, BuyHeroSlotPacksTimeOut);
        Operations.InitiatePremiumPackPurchase( pack.Id, false );

        Analytics.LogEvent(AnalyticsEvents.addSlotConfirm, "cost", pack.PremiumCurrencyCost.ToString());
    }

    // timeout callback for the get hero slot packs server request
    private void GetHeroSlotPacksTimeOut()
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_CONNECTION_FAILED"), PriroRex.String("UI_CONNECTION_TIMEOUT"), PriroRex.String("UI_OK"));
    }
    
    // timeout callback for the buy hero slot server request
    private void BuyHeroSlotPacksTimeOut()
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_CONNECTION_FAILED"), PriroRex.String("UI_CONNECTION_TIMEOUT"), PriroRex.String("UI_OK"));
    }

    // callback from premium pack purchase success
    private void PackPurchaseSuccess()
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        // The slot count shown is read from UserInformation when this handler runs. The following
        // UpdatePanelInfo re-checks the cap, so the button turns off once the count reaches it.
        GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_HERO_SLOT_PURCHASE_SUCCESS"), PriroRex.String("UI_HERO_SLOT_PURCHASE_SUCCESS_DESC", PriroRex.Number(GameController.Instance.UserInformation.MaxHeroListSize)), PriroRex.String("UI_OK"));

        // update panel with new info
        UpdatePanelInfo();

        Analytics.LogEvent(AnalyticsEvents.addSlotSuccess, 
                            "slotCount", GameController.Instance.UserInformation.MaxHeroListSize.ToString());
    }
    
    // callback from premium pack purchase failure
    private void PackPurchaseFailure(ReturnCode code)
    {
        GameController.Instance.UIManager.HideWaitSpinner();

        // Each failure code gets its own response, and the code's name is logged to analytics
        // after the switch.
        switch(code)
        {
            // For too little premium currency, the message box offers a second button that runs
            // OnBuyRubies, with the back button disabled.
            case ReturnCode.InsufficientPremiumCurrency:
                GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_NOTENOUGHRUBIES"),
                        PriroRex.String("UI_NOTENOUGHRUBIES_MSG"), PriroRex.String("UI_OK"), null, PriroRex.String("UI_BUYMORE"), OnBuyRubies, MessageBox.BackButtonEnum.Disable);
                break;

            // The server reports no room for more slots, so the panel is refreshed to show the
            // full message and disable buying.
            case ReturnCode.MaxHeroListSlotsReached:
                Debug.LogError("max hero slots reached");
                UpdatePanelInfo();
                break;

            default:
                GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_HERO_SLOT_PURCHASE_FAIL"), PriroRex.String("UI_HERO_SLOT_PURCHASE_FAIL_DESC"), PriroRex.String("UI_OK"));
                break;
        }

        Analytics.LogEvent(AnalyticsEvents.addSlotFail, "reason", code.ToString());
    }

    /// <summary>
    /// Opens the bank only when payments are allowed; otherwise it shows a message saying purchases
    /// aren't allowed.
    /// </summary>
    private void OnBuyRubies()
    {
        if (IAPManager.Instance.CanMakePayments())
        {
            // The top menu is read before the bank is pushed, so the analytics event records the
            // panel the player came from, tagged with the message box source.
            NGPanel panel = GameController.Instance.UIManager.PeekMenu();
            var bankPanel = GameController.Instance.UIManager.PushMenu<BankPanel>(true);
            bankPanel.LogAnalytics(panel, BankPanel.Source.MessageBox);
        }
        else
        {
            Debug.LogWarning("Payments is currently disabled either due to system or permissions.");

            GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_IAP_NOT_ALLOWED_TITLE"), PriroRex.String("UI_IAP_NOT_ALLOWED"), PriroRex.String("UI_OK"));
        }
    }

        #endregion
        
        #region Panel Events
        
        // event caller for purchase button clicked from unity inpector
    public void OnPurchasePack()
    {
        // Guards the inspector button against clicks that arrive before the pack definition has
        // been cached.
        if (additionalSlotPremiumPackDef == null)
        {
            Debug.LogError("additional slot premium pack def isn't cached!  Can't purchase a pack", this);
            return;
        }

        PurchasePack(additionalSlotPremiumPackDef);
    }
    
    #endregion
}
