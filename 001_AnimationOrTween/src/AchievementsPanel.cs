/*
 * Fills four AchievementPanelSlot instances (daily, two repeated/pool/mastery, event) and routes
 * their button presses to the server. Init records the panel state and fills the slots from the
 * AchievementController's cached data. While enabled, the panel subscribes to server events, so
 * fresh achievement data refills the slots. Claim and skip results hide the wait spinner, show
 * rewards and log analytics. Claim and skip requests store an analytics snapshot of the slot
 * before sending, and the response handlers read that snapshot, so it always describes the most
 * recent request. Hero rewards run through the gacha visualizer, with item rewards held until it
 * returns.
 */
using System;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievementsPanel : NGPanel
{
    [SerializeField]
    private AchievementPanelSlot dailySlot;
    [SerializeField]
    private AchievementPanelSlot repeatSlot1;
    [SerializeField]
    private AchievementPanelSlot repeatSlot2;
    [SerializeField]
    private AchievementPanelSlot eventSlot;
    [SerializeField]
    private GameObject currencyBar;

    /// <summary>
    /// Snapshot of a slot's ids as strings, taken when a request is sent, so response analytics
    /// report the request's values even if new data has refilled the slot meanwhile.
    /// </summary>
    private struct AchievementAnalyticContext
    {
        internal string achievementId;
        internal string stageIndex;
        internal string skipCost;

        internal static AchievementsPanel.AchievementAnalyticContext Generate(AchievementPanelSlot achievement)
        {
            return new AchievementAnalyticContext()
                       {
                           achievementId = achievement.AchievementId.ToString(),
                           stageIndex = achievement.StageIndex.ToString(),
                           skipCost = achievement.SkipCost.ToString()
                       };
        }
    }

    /// <summary>
    /// Item rewards held while the hero visualizer plays; shown and cleared when it returns.
    /// </summary>
    private List<PremiumItem> cachedRewards;

    /// <summary>
    /// Passed to every slot, where it decides whether skip and claim buttons appear.
    /// </summary>
    protected AchievementPanelState panelState;
    private AchievementsPanel.AchievementAnalyticContext achievementAnalyticContext;

    public void Init(AchievementPanelState panelState)
    {
        this.panelState = panelState;

        // With no cached achievement data the panel closes itself rather than showing empty slots.
        var achievementController = GameController.Instance.AchievementController;

        if (achievementController.ClientAchievements != null)
        {
            UpdateFromAchievementController(achievementController);
        }
        else
        {
            // This shouldn't happen, but if it does let's try to recover
            Debug.LogWarning("No user achievement data yet -- closing panel", this);
            ClosePanel();
        }
    }

    /// <summary>
    /// Each subscription here is paired with a removal in OnDisable, so the panel only reacts to
    /// server events while enabled.
    /// </summary>
    private void OnEnable()
    {
        // Subscribe to events from the server
        GameController.Instance.Game.ServerEvents.ReceivedUserAchievementData += OnGetAchievementData;
        GameController.Instance.Game.ServerEvents.ClaimAchievementRewardSuccess += OnClaimSuccess;
        GameController.Instance.Game.ServerEvents.ClaimAchievementRewardFailure += OnClaimRewardFailure;
        GameController.Instance.Game.ServerEvents.SkipAchievementSuccess += OnSkipSuccess;
        GameController.Instance.Game.ServerEvents.SkipAchievementFailure += OnSkipFailure;

        if (GameController.Instance.AchievementController.ClientAchievements == null)
        {
            Debug.LogWarning("has not gotten any user achievement data yet in AchievementsPanel.OnEnable()", this);
            // Without data the "HasRewardsWaiting" field is reported as "UNKNOWN"; otherwise it is
            // true if any achievement is complete.
            Analytics.LogEvent(AnalyticsEvents.AchievementsPanelOpened, "HasRewardsWaiting", "UNKNOWN", "InTown", (!GameController.IsInDungeon).ToString());
        }
        else
        {
            bool anyRewardsReadyToDisplay = GameController.Instance.AchievementController.ClientAchievements.Any(x => x.complete == true);
            Analytics.LogEvent(AnalyticsEvents.AchievementsPanelOpened, "HasRewardsWaiting", anyRewardsReadyToDisplay.ToString(), "InTown", (!GameController.IsInDungeon).ToString());
        }

        // this is a little bit redundant since in town this panel is ALWAYS on the last tab, but one could imagine
        // the devs opening a new use case where this was wrong
        currencyBar.SetActive(!GameController.IsInDungeon);
    }

    private void OnDisable()
    {
        GameController.Instance.Game.ServerEvents.ReceivedUserAchievementData -= OnGetAchievementData;
        GameController.Instance.Game.ServerEvents.ClaimAchievementRewardSuccess -= OnClaimSuccess;
        GameController.Instance.Game.ServerEvents.ClaimAchievementRewardFailure -= OnClaimRewardFailure;
        GameController.Instance.Game.ServerEvents.SkipAchievementSuccess -= OnSkipSuccess;
        GameController.Instance.Game.ServerEvents.SkipAchievementFailure -= OnSkipFailure;
    }

    /// <summary>
    /// A null record is replaced by ClientAchievementData.CreateEmpty for the requested type, and
    /// the slot lays that out instead.
    /// </summary>
    private void ShowAchievement(ClientAchievementData data, AchievementType achievementType, AchievementPanelSlot whichSlot, System.TimeSpan timeLeft)
    {
        if (data == null)
        {
            // Show the empty achievement
            var empty = ClientAchievementData.CreateEmpty(achievementType);
            whichSlot.InitializeWithAchievement(empty, timeLeft, this.panelState);
        }
        else
        {
            whichSlot.InitializeWithAchievement(data, timeLeft, this.panelState);
        }
    }

    /// <summary>
    /// Wraps the controller's cached data in the same event args the server event delivers, so both
    /// paths share OnGetAchievementData.
    /// </summary>
    protected void UpdateFromAchievementController(AchievementController achievementController)
    {
        OnGetAchievementData(new AchievementDataReceivedEventArgs(achievementController.ClientAchievements, achievementController.TimeUntilNextDaily, achievementController.TimeUntilNextEvent));
    }

    private void OnGetAchievementData(AchievementDataReceivedEventArgs eventArgs)
    {
        // Daily and event each take the first matching record, or null when none exists, which
        // ShowAchievement turns into an empty record.
        var dailyAchievement = eventArgs.achievements.FirstOrDefault(x => x.achType == AchievementType.Daily);
        ShowAchievement(dailyAchievement, AchievementType.Daily, this.dailySlot, eventArgs.timeUntilNextDaily);

        var repeatOrPool = eventArgs.achievements.Where(x => x.achType == AchievementType.Repeated ||
                                                             x.achType == AchievementType.Pool ||
                                                             x.achType == AchievementType.Mastery).ToList();
        // Exactly two repeated/pool/mastery records are required. Otherwise the method returns
        // after the daily slot is updated, so the repeat and event slots keep their previous
        // content.
        if (repeatOrPool.Count != 2)
        {
            Debug.LogError("The wrong number of repeat/pool achievements got to the client! - got " + repeatOrPool.Count);
            return;
        }
        var repeat = repeatOrPool[0];
        // Repeat slots pass zero time, which their Update never counts down.
        this.ShowAchievement(repeat, repeat.achType, this.repeatSlot1, TimeSpan.Zero);

        repeat = repeatOrPool[1];
        this.ShowAchievement(repeat, repeat.achType, this.repeatSlot2, TimeSpan.Zero);

        var eventAchievement = eventArgs.achievements.FirstOrDefault(x => x.achType == AchievementType.Event);
        ShowAchievement(eventAchievement, AchievementType.Event, this.eventSlot, eventArgs.timeUntilNextEvent);
    }

    // Server events
    private void OnClaimSuccess(AchievementRewardsEventArgs eventArgs)
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        DisplayAchievementRewards(eventArgs);

        // Gold, premium money and summoning currency are totaled from the earned items; the ids
        // come from the snapshot stored when the claim was sent.
        Analytics.LogEvent(AnalyticsEvents.AchievementRewardClaimed, 
            "AchievementId", this.achievementAnalyticContext.achievementId, "StageIndex", this.achievementAnalyticContext.stageIndex, 
            "GoldEarned", AchievementsPanel.GetItemTypeQuantityEarnedFromEvent(eventArgs, InventoryItemType.Gold).ToString(), 
            "RubiesEarned", AchievementsPanel.GetItemTypeQuantityEarnedFromEvent(eventArgs, InventoryItemType.PremiumMoney).ToString(), 
            "SummoningCrystalsEarned", AchievementsPanel.GetItemTypeQuantityEarnedFromEvent(eventArgs, InventoryItemType.RareSummoningCurrency).ToString(), 
            "HeroesEarned", eventArgs.heroesEarned.Count.ToString());
    }

    private void OnClaimRewardFailure(ReturnCode returnCode)
    {
        GameController.Instance.UIManager.HideWaitSpinner();
    }

    private void OnSkipSuccess(AchievementRewardsEventArgs eventArgs)
    {
        GameController.Instance.UIManager.HideWaitSpinner();

        DisplayAchievementRewards(eventArgs);

        Analytics.LogEvent(AnalyticsEvents.AchievementSkipped,
            "AchievementId", this.achievementAnalyticContext.achievementId, "StageIndex", this.achievementAnalyticContext.stageIndex, "SkipCost", this.achievementAnalyticContext.skipCost, 
            "GoldEarned", AchievementsPanel.GetItemTypeQuantityEarnedFromEvent(eventArgs, InventoryItemType.Gold).ToString(),
            "RubiesEarned", AchievementsPanel.GetItemTypeQuantityEarnedFromEvent(eventArgs, InventoryItemType.PremiumMoney).ToString(), 
            "SummoningCrystalsEarned", AchievementsPanel.GetItemTypeQuantityEarnedFromEvent(eventArgs, InventoryItemType.RareSummoningCurrency).ToString(), 
            "HeroesEarned", eventArgs.heroesEarned.Count.ToString());
    }
    
    private void OnSkipFailure(ReturnCode returnCode)
    {
        GameController.Instance.UIManager.HideWaitSpinner();

        // Lacking currency for a skip opens the bank so the player can buy more.
        if (returnCode == ReturnCode.NotEnoughCurrencyToPurchase)
        {
            this.OnBankButtonClicked();
        }

        Analytics.LogEvent(AnalyticsEvents.AchievementCouldNotBeSkipped,
            "Reason", returnCode.ToString(), "AchievementId", this.achievementAnalyticContext.achievementId, "StageIndex", this.achievementAnalyticContext.stageIndex, "SkipCost", this.achievementAnalyticContext.skipCost);
    }

    /// <summary>
    /// Sums the quantities of earned items whose definition has the given type; unknown item ids
    /// are skipped. Entries of 100 and 50 gold give 150 for Gold, and no matches give 0.
    /// </summary>
    private static int GetItemTypeQuantityEarnedFromEvent(AchievementRewardsEventArgs eventArgs, InventoryItemType inventoryItemType)
    {
        int quantity = 0;
        foreach (var premiumItemEarned in eventArgs.itemsEarned)
        {
            int itemId = premiumItemEarned.ItemId;
            InventoryItemDefinition itemDef = InventoryItemDefinitionController.Instance.FindById(itemId);
            if (itemDef == null)
            {
                continue;
            }

            if (itemDef.Type == inventoryItemType)
            {
                quantity += premiumItemEarned.Quantity;
            }
        }

        return quantity;
    }

    private void DisplayAchievementRewards(AchievementRewardsEventArgs eventArgs)
    {
        // Display Rewards in a Popup --- HERO REWARD
        if (eventArgs.heroesEarned.Count > 0)
        {
            // Hero rewards take over the screen: the callback hides this panel and the HUD, and
            // the HUD comes back in OnGachaPullVisualizerFinished.
            var gachaHUD = GameController.Instance.UIManager.PushMenu<GachaPullVisualizerHUD>(false);
            var heroes = new Dictionary<int, CondensedGachaPullResult>();
            foreach (var heroId in eventArgs.heroesEarned)
            {
                // Dictionary.Add throws ArgumentException if heroesEarned lists the same hero id
                // twice.
                heroes.Add(heroId, new CondensedGachaPullResult { heroAdded = true });
            }
            gachaHUD.InitForSummons(heroes, null, () => 
                {
                    this.Visible = false;
                    GameController.Instance.UIManager.HUD.Visible = false;
                });
            // Items earned alongside heroes are cached here and shown only after the visualizer
            // returns, not together with it.
            cachedRewards = eventArgs.itemsEarned;
            // The handler removes itself, so each visualizer triggers it once.
            gachaHUD.ReturningToGame += OnGachaPullVisualizerFinished;
        }
        // ITEM REWARD
        else if (eventArgs.itemsEarned.Count > 0)
        {
            GameController.Instance.UIManager.ShowItemsPurchasedPopup(eventArgs.itemsEarned);
        }
        else
        {
            Debug.LogWarning("OnClaimSuccess: no rewards!", this);
        }
    }

    /// <summary>
    /// Shows any cached items, brings the HUD back and clears the cache so the next reward starts
    /// empty.
    /// </summary>
    private void OnGachaPullVisualizerFinished(GachaPullVisualizerHUD gachaHUD)
    {
        gachaHUD.ReturningToGame -= OnGachaPullVisualizerFinished;
        if (cachedRewards != null && cachedRewards.Count > 0)
        {
            GameController.Instance.UIManager.ShowItemsPurchasedPopup(cachedRewards);
        }

        GameController.Instance.UIManager.HUD.Visible = true;
        cachedRewards = null;
    }

    /// <summary>
    /// The spinner goes up and the snapshot is stored before the request is sent, so the success or
    /// failure handler finds both in place.
    /// </summary>
    private void ClaimAchievementReward(AchievementPanelSlot achievementToClaim)
    {
        // Main Client Request
        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.ClaimAchievementReward);

        this.achievementAnalyticContext = AchievementsPanel.AchievementAnalyticContext.Generate(achievementToClaim);
        AnalyticsListener.SetHeroAddedData(this, "AchievementType", achievementToClaim.AchievementType.ToString());
        Operations.ClaimAchievementReward(achievementToClaim.AchievementId, achievementToClaim.StageIndex);
    }

    private void SkipAchievement(AchievementPanelSlot achievementToSkip)
    {
        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.SkipAchievement);

        this.achievementAnalyticContext = AchievementsPanel.AchievementAnalyticContext.Generate(achievementToSkip);
        AnalyticsListener.SetHeroAddedData(this, "AchievementType", achievementToSkip.AchievementType.ToString());
        Operations.SkipAchievement(achievementToSkip.AchievementId, achievementToSkip.StageIndex);
    }

    /// <summary>
    /// Button handlers each map one slot to a skip or claim request.
    /// </summary>
    public void OnSkipDaily()
    {
        SkipAchievement(this.dailySlot);
    }

    public void OnClaimDaily()
    {
        ClaimAchievementReward(this.dailySlot);
    }

    public void OnSkipEvent()
    {
        SkipAchievement(this.eventSlot);
    }

    public void OnClaimEvent()
    {
        ClaimAchievementReward(this.eventSlot);
    }

    public void OnSkipRepeat1()
    {
        SkipAchievement(this.repeatSlot1);
    }

    public void OnClaimRepeat1()
    {
        ClaimAchievementReward(this.repeatSlot1);
    }

    public void OnSkipRepeat2()
    {
        SkipAchievement(this.repeatSlot2);
    }

    public void OnClaimRepeat2()
    {
        ClaimAchievementReward(this.repeatSlot2);
    }

    /// <summary>
    /// Opens the bank only when the store reports payments are possible, with this panel set as the
    /// one to return to; otherwise a message box explains purchases are not allowed.
    /// </summary>
    public void OnBankButtonClicked()
    {
        if (IAPManager.Instance.CanMakePayments())
        {
            var bankPanel = GameController.Instance.UIManager.PushMenu<BankPanel>(true);
            bankPanel.LogAnalytics(this, BankPanel.Source.Panel);
            bankPanel.PopupToReturnTo = this;
        }
        else
        {
            Debug.LogWarning("Payments is currently disabled either due to system or permissions.");
            GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_IAP_NOT_ALLOWED_TITLE"), PriroRex.String("UI_IAP_NOT_ALLOWED"), PriroRex.String("UI_OK"), null);
        }
    }
}
