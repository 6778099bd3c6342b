/*
 * Runs a hero-summoning screen with three parts: a paged grid of summon crystals from the
 * inventory, a row of summon slots that crystals are dragged into, and a speed-up dialog for a
 * slot that is still summoning. OnEnable subscribes to purchase, inventory and server events, and
 * OnDisable removes the same handlers; each user-data update resets slot lock states and rebuilds
 * the grid. Slotting a crystal asks for confirmation (skipped in the tutorial) and then sends a
 * begin-summon operation; rushing or opening a slot sends other operations. Gacha pull results
 * arrive through OnGachaPulled and are shown in a visualizer HUD. While an ad speed-up is running,
 * results are queued until the video finishes and are then shown one after another.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;

public class SummonHeroesPanel : NGPanel
{
	#region Events

	/// <summary>
	/// Raised after the speed-up dialog is activated and its time label is set, before its scale-up
	/// tween starts.
	/// </summary>
	public event System.Action OnSpeedupDialogOpened;
	/// <summary>
	/// Raised by OnSummonHeroButtonPressed, which the finish-now and summon-now handlers also call
	/// after sending their server operation.
	/// </summary>
	public event System.Action OnSummonHero;
	/// <summary>
	/// Raised at the end of every RepopulateGrid, after the paging buttons have been updated, so
	/// listeners see the rebuilt grid items.
	/// </summary>
	public event System.Action OnGridRepopulated;
	/// <summary>
	/// Raised by ConfirmSummonCrystal only when the slot and its crystal slot exist and the
	/// begin-summon operation has been sent.
	/// </summary>
	public event System.Action OnConfirmCrystalSlotted;
	/// <summary>
	/// Raised by CancelSummonCrystal every time, even when the slot passed in was null.
	/// </summary>
	public event System.Action OnCancelCrystalSlotted;

	#endregion

#region Inspector Variables

	[SerializeField] UIButton backButton = null;
	[SerializeField] UIButton nextPageButton = null;
	[SerializeField] UIButton prevPageButton = null;
	[SerializeField] UILabel totalCrystalsLabel = null;

	/// <summary>
	/// The list index is the slot index sent to the server and must line up with the user's
	/// CrystalSummons list; slot 0 is the one the tutorial uses.
	/// </summary>
	[SerializeField] List<SummonSlot> summonSlots = null;

	[SerializeField] GameObject speedUpDialog = null;
	[SerializeField] GameObject speedUpBlocker = null;
	[SerializeField] GameObject speedUpButtonGroup = null;
	[SerializeField] GameObject finishNowButtonObj = null;
	[SerializeField] UILabel finishNowCostLabel = null;
	[SerializeField] UILabel speedUpTimeLabel = null;
	[SerializeField] GameObject speedUpSummonNowButtonObj = null;

	[SerializeField] UIGrid itemGrid = null;
	[SerializeField] GameObject iconButtonPrefab = null;
	[SerializeField] UILabel noCrystalsLabel = null;

	[SerializeField] GameObject tutorialCrystalPointToObject = null;

	/// <summary>
	/// Number of crystal icons per grid page; at 0 the page window is empty and no icons are
	/// created.
	/// </summary>
	[SerializeField] int maxGridItemsPerPage = 0;

#endregion

#region Member Variables

	const string adColonyAppId = "YOUR_ADCOLONY_APP_ID";
	const string adColonyZoneId = "YOUR_ADCOLONY_ZONE_ID";

	// while false, gacha pull results are immediately shown
	// while true, gacha pull results are put in a queue until this is set back to false
	bool delayGachaPull = false;
	/// <summary>
	/// Holds pull results that arrive while delayGachaPull is true; CheckGachaPullQueue takes out
	/// one result each time a visualizer returns to the game.
	/// </summary>
	Queue<Dictionary<int, CondensedGachaPullResult>> gachaPullQueue = new Queue<Dictionary<int, CondensedGachaPullResult>>();

	/// <summary>
	/// Zero-based page index; the previous-page button clamps it at 0, and the next-page button
	/// raises it only while HasNextItemGridPage is true.
	/// </summary>
	int currentItemGridPage = 0;
	/// <summary>
	/// Recomputed by every RepopulateGrid as the sum of the counts of all crystal types, not only
	/// the ones on the current page.
	/// </summary>
	int totalCrystalCount = 0;

	/// <summary>
	/// The grid crystal last dragged; CancelSummonCrystal makes it draggable again, and
	/// ConfirmSummonCrystal clears it.
	/// </summary>
	DragDropCrystal crystal = null;
	/// <summary>
	/// Copied from slotSpeedingUp when the watch-video button is pressed, so the ad flow keeps its
	/// slot after CloseSpeedUpDialog resets slotSpeedingUp to -1.
	/// </summary>
	int slotPlayingAd = -1;
	/// <summary>
	/// Slot shown in the speed-up dialog, or -1 while the dialog is closed; UpdateSpeedUpData and
	/// summon-now return early on -1.
	/// </summary>
	int slotSpeedingUp = -1;
	/// <summary>
	/// Crystal id handed to the gacha visualizer; set before each rush, open or ad operation and
	/// reset to 0 on every OnEnable.
	/// </summary>
	int currentSummoningCrystalId = 0;

	/// <summary>
	/// True while the dialog's scale tween runs; set when a tween starts and cleared by the tween's
	/// completion message. The dialog's button handlers ignore presses while it is true.
	/// </summary>
	bool speedUpDialogTransitioning = false;

#endregion

#region Properties

	/// <summary>
	/// Set in UserDataUpdated when the hero count has reached the max list size (for example 50 of
	/// 50). When true, finish-now and summon-now open the too-many-heroes panel instead.
	/// </summary>
	public bool TooManyHeroes { get; private set; }

	/// <summary>
	/// Turning this on locks every slot except slot 0 at once. Turning it off unlocks nothing here;
	/// the next UserDataUpdated reapplies the server's lock states.
	/// </summary>
	public bool TutorialMode
	{
		get
		{
			return _tutorialMode;
		}

		set
		{
			_tutorialMode = value;
			if (_tutorialMode)
			{
				for (int i = 1; i < summonSlots.Count; i++)
				{
					summonSlots[i].SetLockedState(SummonSlot.LockedState.LockedAndUnavailableToUnlock);
				}
			}
		}
	}

	bool HasNextItemGridPage
	{
		get
		{
			// With 6 items per page on page 0 the threshold is 6, so 7 crystals mean a next page
			// exists and 6 crystals mean none.
			int myAdditionalCrystalCount = (currentItemGridPage + 1) * (maxGridItemsPerPage);
			return (totalCrystalCount > myAdditionalCrystalCount);
		}
	}

	bool _tutorialMode;

#endregion

#region Lifecycle

    protected override void OnDestroyNGPanel()
    {
        base.OnDestroyNGPanel();
    }

	/// <summary>
	/// Runs once per component, unlike OnEnable, so the ad library is configured and its finished
	/// callback is set only once.
	/// </summary>
	void Start()
	{
		InitializeAdColony();
	}

	void OnEnable()
	{
		// Cache and Subscribe to purchase events
		var pps = PremiumPurchaseManager.Instance;
		// Handlers are attached before the cached data is applied below, so updates that arrive
		// after this point also reach the panel.
		pps.PurchasePackSuccess += this.OnPurchaseSuccess;
		pps.PurchasePackFailure += this.OnPurchaseFailure;

		// Subscribe to UserData update events
		var invController = GameController.Instance.InventoryController;
		invController.InventoryUpdatedAction += this.RepopulateGrid;

		var serverEvents = GameController.Instance.Game.ServerEvents;
		serverEvents.UserInfoReceived += this.UserDataUpdated;

		// Subscribe to Gacha pull response events
		serverEvents.GachaPulls += this.OnGachaPulled;

		serverEvents.DebugSpeedupCrystalSummon += this.OnDebugSpeedupCrystalSummon;

		// Prefill the panel with the latest cached data.
		SerializableUser serializedUser = GameController.Instance.UserInformation;
		// Applies the cached user data through the same path as a server update; this also sets
		// slot states and TooManyHeroes, and rebuilds the grid.
		UserDataUpdated(serializedUser);

		// Log Analytics ("how many crystals are in storage, how many slots are open on the user's internet machine when they visit this GUI?")
		LogVisitSummonHeroPage();

		foreach (SummonSlot summonSlot in summonSlots) 
		{
			summonSlot.Refresh();
		}

		// Schedules one more grid rebuild through Unity's Invoke, in addition to the one
		// UserDataUpdated just did.
		this.Invoke("RepopulateGrid", 0f);
		GameController.Instance.UIManager.HUD.PlayerViewedHeroReadyMessage = false;

		currentSummoningCrystalId = 0;
	}

	/// <summary>
	/// Removes exactly the handlers that OnEnable added, so a hidden panel gets no purchase,
	/// inventory or server callbacks.
	/// </summary>
	void OnDisable()
	{
		// Cache and Unsubscribe to purchase events
		var pps = PremiumPurchaseManager.Instance;
		pps.PurchasePackSuccess -= this.OnPurchaseSuccess;
		pps.PurchasePackFailure -= this.OnPurchaseFailure;

		// Unsubscribe to UserData update events
		var invController = GameController.Instance.InventoryController;
		invController.InventoryUpdatedAction -= this.RepopulateGrid;
		var serverEvents = GameController.Instance.Game.ServerEvents;
		serverEvents.UserInfoReceived -= this.UserDataUpdated;

		// Unsubscribe to Gacha pull response events
		serverEvents.GachaPulls -= this.OnGachaPulled;

		serverEvents.DebugSpeedupCrystalSummon -= this.OnDebugSpeedupCrystalSummon;
	}

#endregion

#region Event Callbacks

	void OnPurchaseSuccess()
	{
		GameController.Instance.UIManager.HideWaitSpinner();
	}

	/// <summary>
	/// Chooses a follow-up screen from the failure code; the wait spinner is hidden after every
	/// branch.
	/// </summary>
	void OnPurchaseFailure(ReturnCode returnCode)
	{
		switch (returnCode)
		{
			case ReturnCode.InvalidRequest:
				// This is the case where they don't have enough currency. The correct response for this scenario appears to be
				// to push them to the bank
				OnBankButtonClicked();
				break;

			case ReturnCode.HeroCapacityFull:
				// show too many heroes panel
				GameController.Instance.UIManager.PushMenu<TooManyHeroesPanel>(false);
				break;

			default:
				// Most normal errors should be caught and communicated earlier than this. This branch handles things like
				// the wrong number of consumables being specified on the call.
				GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_SERVICES_DOWN_TITLE"), PriroRex.String("UI_SERVICES_DOWN_PURCHASE"), PriroRex.String("UI_OK"), null);
				break;
		}

		GameController.Instance.UIManager.HideWaitSpinner();
	}

	/// <summary>
	/// The tutorial skips the confirmation popup and sends the summon at once; otherwise the
	/// popup's OK and Cancel buttons lead to confirm or cancel.
	/// </summary>
	public void OnCrystalSlotted(SummonSlot summonSlot)
	{
		if (GameController.Instance.TutorialActive)
		{
			ConfirmSummonCrystal(summonSlot);
		}
		else
		{
			ShowConfirmationPopup(summonSlot);
		}
	}

	private void UserDataUpdated(SerializableUser userData)
	{
		// Refresh the UI with the new data.
		UpdateSummonSlotData(userData);
		TooManyHeroes = userData.Heroes.Count >= userData.MaxHeroListSize;

		RepopulateGrid();

		// If we are currently summoning, check to see if we can exit the wait spinner
		NGUIManager uiManager = GameController.Instance.UIManager;
		// Hides the spinner only when it was shown for a crystal being slotted, so spinners shown
		// for pulls or transactions stay up until their own response arrives.
		if (uiManager.WaitSpinnerIsActive && (uiManager.CurrentWaitSpinnerReason == WaitSpinnerReason.CrystalSlotted))
		{
			GameController.Instance.UIManager.HideWaitSpinner();
		}
	}

	private void LogVisitSummonHeroPage()
	{
		// The counts are nested: filled slots are the unlocked slots holding a crystal (id other
		// than 0), and completed slots are the filled slots whose summon is done.
		List<SummonSlot> allUnlockedSummonSlots = summonSlots.FindAll(x => x.IsUnlocked);
		List<SummonSlot> filledSummonSlots = allUnlockedSummonSlots.FindAll(x => x.CrystalSlot.CrystalItemId != 0);
		List<SummonSlot> completedSummonSlots = filledSummonSlots.FindAll(x => x.IsComplete);

		Analytics.LogEvent(AnalyticsEvents.VisitSummonHeroPage,
			"CrystalCountShiny", CrystalCount(CrystalSummonQuality.Shiny).ToString(),
			"CrystalCountNormal", CrystalCount(CrystalSummonQuality.Normal).ToString(),
			"CrystalCountDull", CrystalCount(CrystalSummonQuality.Dull).ToString(),
			"UnlockedSlots", allUnlockedSummonSlots.Count.ToString(),
			"FilledSlots", filledSummonSlots.Count.ToString(),
			"CompletedSlots", completedSummonSlots.Count.ToString());
	}

	private static int CrystalCount(CrystalSummonQuality quality)
	{
		return GameController.Instance.InventoryController.GetInventoryCountForCrystalQuality(quality);
	}

	/// <summary>
	/// Destroys every grid child and rebuilds only the current page. Crystal types are sorted and
	/// walked in order, and each owned crystal gets a global index; icons are created for indexes
	/// inside the page window while totalCrystalCount keeps adding up across all types.
	/// </summary>
	void RepopulateGrid()
	{
		// Clear the old grid items
		Util.DestroyAndDetachAllChildren(itemGrid.gameObject);
		itemGrid.Reposition();

		bool haveCrystals = false;

		// Find crystals and repopulate
		List<InventoryItemDefinition> crystalDefinitions = InventoryItemDefinitionController.Instance.Definitions.Where(x => x.Type == InventoryItemType.SummonCrystal).ToList();

		// Sort crystal definition in order of rarity, then attribute
		crystalDefinitions.Sort(delegate(InventoryItemDefinition left, InventoryItemDefinition right)
		{
			// bigger quality numbers indicate higher quality, so do the comparison reversed
			if (left.Quality != right.Quality)
			{
				// The result is negated so that higher quality sorts first; within one quality,
				// lower affinity values come first.
				return -((int)left.Quality).CompareTo((int)right.Quality);
			}
			else
			{
				return ((int)left.AffinityType).CompareTo((int)right.AffinityType);
			}
		});

		// Global index of the first crystal on this page; for example, page 2 with 4 per page
		// starts at 8.
		int currentGridItemIndex = (currentItemGridPage * maxGridItemsPerPage);
		int currentGridItemCount = 0;
		totalCrystalCount = 0;

		// First pass: look for item instances only
		foreach (InventoryItemDefinition def in crystalDefinitions)
		{
			int itemId = def.Id;
			int numItemMultiWeapons = GameController.Instance.InventoryController.GetNumItems(itemId);
			totalCrystalCount += numItemMultiWeapons;

			// With 4 per page, page 1, type A holding 3 and type B holding 5: the window starts at
			// 4. After A the total is 3, so no icons are made. After B the total is 8, and indexes
			// 4 to 7 give four B icons.
			for (int i = currentGridItemIndex; ((i < totalCrystalCount) && (currentGridItemCount < maxGridItemsPerPage)); i++)
			{
				haveCrystals = true;

				// Create the new crystal item and assign icon data.
				GameObject newGridItem = NGUITools.AddChild(itemGrid.gameObject, iconButtonPrefab);
				var gridItem = newGridItem.GetComponent<SummonHeroesGridItem>();
				gridItem.Init(this, def);

				var dragDropCrystal = newGridItem.GetComponentInChildren<DragDropCrystal>();
				if (dragDropCrystal != null)
				{
					// Records which crystal starts a drag, so a cancelled slotting can make it
					// draggable again; the handler goes away when the icon is destroyed by the
					// next rebuild.
					dragDropCrystal.OnDragStart += this.OnDragStarted;
				}

				currentGridItemCount++;
				currentGridItemIndex++;
			}
		}

		itemGrid.Reposition();

		// Show any empty-text message if necessary
		NGUITools.SetActive(noCrystalsLabel.gameObject, !haveCrystals);

		// Total crystals
		totalCrystalsLabel.text = PriroRex.String("UI_TOTAL_CRYSTALS", PriroRex.Number(totalCrystalCount));

		// Update show/hide flags for nextPage button.
		UpdatePrevNextPageButtons();

		if (OnGridRepopulated != null) OnGridRepopulated();
	}

	private void OnDragStarted(DragDropCrystal gridItem)
	{
		crystal = gridItem;
	}

	// Gacha Pull result callback
	private void OnGachaPulled(Dictionary<int, CondensedGachaPullResult> results)
	{
		// The spinner is hidden before the queue check, so a queued result does not leave the
		// spinner on.
		GameController.Instance.UIManager.HideWaitSpinner();

		if (delayGachaPull)
		{
			gachaPullQueue.Enqueue(results);
			return;
		}

		ShowGachaPull(results);
	}

	private void ShowGachaPull(Dictionary<int,CondensedGachaPullResult> results)
	{
		var gachaHUD =  GameController.Instance.UIManager.PushMenu<GachaPullVisualizerHUD>(false);
		// The visualizer gets the one crystal id last recorded, and a callback that hides this
		// panel.
		gachaHUD.InitForSummons(results, new List<int>() { currentSummoningCrystalId }, () => { this.Visible = false; });

		// This handler removes itself from the event on the visualizer that raised it.
		gachaHUD.ReturningToGame += OnGachaPullVisualizerFinished;
		// When this visualizer returns to the game, the next queued result, if any, is shown,
		// which chains through the whole queue.
		gachaHUD.ReturningToGame += (GachaPullVisualizerHUD notUsed) => CheckGachaPullQueue();
	}

	/// <summary>
	/// Shows at most one queued result; the rest wait for that visualizer's ReturningToGame event.
	/// </summary>
	private void CheckGachaPullQueue()
	{
		if (gachaPullQueue.Count > 0)
		{
			var results = gachaPullQueue.Dequeue();
			ShowGachaPull(results);
		}
	}

	private static void OnGachaPullVisualizerFinished(GachaPullVisualizerHUD gachaHUD)
	{
		gachaHUD.ReturningToGame -= OnGachaPullVisualizerFinished;
	}

	/// <summary>
	/// Hides the spinner and shows the connection-timeout message box.
	/// </summary>
	private static void GetSummonCrystalTimeout()
	{
		GameController.Instance.UIManager.HideWaitSpinner();
		GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_CONNECTION_FAILED"), PriroRex.String("UI_CONNECTION_TIMEOUT"), PriroRex.String("UI_OK"), null);
	}

	/// <summary>
	/// Stores the id that the next gacha visualizer will show.
	/// </summary>
	public void OnCookedCrystalFinishAttempt(int crystalId)
	{
		currentSummoningCrystalId = crystalId;
	}

#endregion

#region Button Actions

	public void OnSummonHeroButtonPressed()
	{
		// show summon heroes dialog
		if (this.OnSummonHero != null) OnSummonHero();
	}

	/// <summary>
	/// Run by the watch-ad button of the message box: starts the ad flow for slotPlayingAd, then
	/// shrinks the speed-up dialog.
	/// </summary>
	private void Speedup()
	{
		PlayVideoAd();

		CloseSpeedUpDialog();
	}

	public void OnSpeedupButtonPressed( int slotIndex )
	{
		ShowSpeedUpDialog(slotIndex);
	}

	public void OnBackButtonClicked()
	{
		ClosePanel();
	}

	private void OnBankButtonClicked()
	{
		if(IAPManager.Instance.CanMakePayments())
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

	public void OnSummonHeroInfoClicked()
	{
		GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_SUMMON_HEROES"), PriroRex.String("UI_SUMMON_HEROES_INFO", PriroRex.String("UI_PREMIUMCURRENCYLABEL")), PriroRex.String("UI_OK"), null);
	}

	public void OnPrevPageButtonClicked()
	{
		// Clamped so that pressing it on page 0 stays on page 0.
		currentItemGridPage = Math.Max(currentItemGridPage - 1, 0);
		UpdatePrevNextPageButtons();
		RepopulateGrid();
	}

	public void OnNextPageButtonClicked()
	{
		if (HasNextItemGridPage)
		{
			++currentItemGridPage;
			UpdatePrevNextPageButtons();
			RepopulateGrid();
		}
	}

	public void OnBuyMoreCrystalsButtonClicked()
	{
        GameController.Instance.UIManager.PushMenu<PurchaseCrystalsPanel>(true);
	}

	/// <summary>
	/// Clears the dragged-crystal reference and confirms locally before the server call, showing a
	/// spinner that UserDataUpdated hides. Analytics reports the slot as 1-based.
	/// </summary>
	private void ConfirmSummonCrystal(SummonSlot summonSlot)
	{
		crystal = null;

		if (summonSlot != null && summonSlot.CrystalSlot != null)
		{
			// Show incoming remote call dialog, and remove the crystal for now until it's confirmed
			summonSlot.ConfirmCrystalSlotted();
			GameController.Instance.UIManager.ShowWaitSpinner(WaitSpinnerReason.CrystalSlotted);

			// Place the crystal in the server summons slots
			Operations.BeginCrystalSummon(summonSlot.CrystalSlot.CrystalItemId, summonSlot.SlotIndex);

			Analytics.LogEvent(AnalyticsEvents.StartCrystalCook,
				"id", summonSlot.CrystalSlot.CrystalItemId.ToString(),
				"slot num", (summonSlot.SlotIndex + 1).ToString());

			if (OnConfirmCrystalSlotted != null) OnConfirmCrystalSlotted();
		}
	}

	/// <summary>
	/// Makes the dragged crystal usable again and resets the slot's crystal to id 0, which means
	/// empty.
	/// </summary>
	private void CancelSummonCrystal(SummonSlot summonSlot)
	{
		if (crystal != null)
		{
			// Make it draggable again for future drags
			crystal.Draggable = true;
		}

		if (summonSlot != null && summonSlot.CrystalSlot != null)
		{
			// Make sure our crystal changes are there.
			summonSlot.CrystalSlot.Init(0);
		}

		if (OnCancelCrystalSlotted != null) OnCancelCrystalSlotted();
	}

	// speedup a crystal in a summoner slot
	public void OnFinishNowButtonPressed()
	{
		if (speedUpDialogTransitioning)
		{
			return;
		}

		if (TooManyHeroes)
		{
			GameController.Instance.UIManager.PushMenu<TooManyHeroesPanel>(false);
			return;
		}

		int currentCrystalId = summonSlots[slotSpeedingUp].CurrentCrystalId;

		if (!summonSlots[slotSpeedingUp].IsComplete)
		{
			GameController.Instance.UIManager.ShowWaitSpinner(WaitSpinnerReason.OpenTransaction);

			AnalyticsListener.SetHeroAddedData(this, "CrystalId", currentCrystalId.ToString());
			currentSummoningCrystalId = currentCrystalId;
			Operations.RushCrystalSummonCompletion(slotSpeedingUp);
		}

		// Negative when the completion time has already passed; the minutes are rounded up and
		// then bucketed for analytics.
		TimeSpan totalTimeDifference = this.summonSlots[this.slotSpeedingUp].CompletionTimeStamp - DateTime.UtcNow;
		Analytics.LogEvent(AnalyticsEvents.FinishCrystalCook,
			"id", currentCrystalId.ToString(),
			"timeRemaining", Util.BucketValue(Mathf.Ceil((float)totalTimeDifference.TotalMinutes)).ToString(),
			"cost", finishNowCostLabel.text);

		OnSummonHeroButtonPressed();

		CloseSpeedUpDialog();
	}

	// user wants to speed up current summoning crystal slot by watching an ad
	public void OnWatchVideoButtonPressed()
	{
		if (speedUpDialogTransitioning)
		{
			return;
		}

		// Stores the slot for the ad flow, because CloseSpeedUpDialog will reset slotSpeedingUp
		// before the server responds.
		this.slotPlayingAd = slotSpeedingUp;

		// calculate time that will be deducted from current summon crystal slot
		TimeSpan speedUpTime = TimeSpan.FromSeconds(this.summonSlots[this.slotPlayingAd].AdSpeedupTime);
		string speedUpTimeString = FormatSpeedUpTime(speedUpTime);

		// The watch button runs Speedup, "no thanks" does nothing, and the back button acts as the
		// second button.
		GameController.Instance.UIManager.ShowMessageBox(
			PriroRex.String("UI_SUMMONCRYSTAL_SPEEDUP_TITLE"),
			PriroRex.String("UI_SUMMONCRYSTAL_SPEEDUP_MSG", speedUpTimeString),
			PriroRex.String("UI_SUMMONCRYSTAL_SPEEDUP_WATCH_AD"), this.Speedup,
			PriroRex.String("UI_SUMMONCRYSTAL_SPEEDUP_NOTHANKS"), null,
			MessageBox.BackButtonEnum.ButtonTwo);
	}

	/// <summary>
	/// Opens a slot whose summon has finished. The spinner set here is hidden by OnGachaPulled when
	/// the pull result arrives.
	/// </summary>
	public void OnSpeedUpSummonNowButtonPressed()
	{
		if (speedUpDialogTransitioning)
		{
			return;
		}

		// sanity check
		if (slotSpeedingUp < 0)
		{
			return;
		}

		if (TooManyHeroes)
		{
			GameController.Instance.UIManager.PushMenu<TooManyHeroesPanel>(false).Init(TooManyHeroesLocation.SummonHero);
			return;
		}
		int currentCrystalId = summonSlots[slotSpeedingUp].CurrentCrystalId;
		AnalyticsListener.SetHeroAddedData(this, "CrystalId", currentCrystalId.ToString());
		currentSummoningCrystalId = currentCrystalId;

		GameController.Instance.UIManager.ShowWaitSpinner(WaitSpinnerReason.GachaPull);

		Operations.OpenCookedSummoningCrystal(slotSpeedingUp);

		OnSummonHeroButtonPressed();

		CloseSpeedUpDialog();
	}

	public void OnCancelSpeedUpButtonPressed()
	{
		if (speedUpDialogTransitioning)
		{
			return;
		}

		CloseSpeedUpDialog();
	}

	public bool SpeedUpDialogVisible
	{
		get; private set;
	}

	/// <summary>
	/// Ignores slots with no crystal (id 0). It fills in the ad time, raises the opened event, sets
	/// up the button state and starts a 0.25-second scale-up tween.
	/// </summary>
	private void ShowSpeedUpDialog(int slotIndex)
	{
		if (summonSlots[slotIndex].CurrentCrystalId == 0)
		{
			return;
		}		

		// If the user touches this, kill the speedup dialog!
		NGUITools.SetActive(speedUpBlocker, true);

		NGUITools.SetActive(speedUpDialog, true);

		// sets current summon slot index
		this.slotSpeedingUp = slotIndex;

		// calculate time that will be deducted from current summon crystal slot
		TimeSpan speedUpTime = TimeSpan.FromSeconds(this.summonSlots[this.slotSpeedingUp].AdSpeedupTime);
		string speedUpTimeString = FormatSpeedUpTime(speedUpTime);

		speedUpTimeLabel.text = speedUpTimeString;

		if (this.OnSpeedupDialogOpened != null) this.OnSpeedupDialogOpened();

		// we need to check on the state of a few things, so set us up for updates to those
		NGUITools.SetActive(speedUpButtonGroup, true);
		NGUITools.SetActive(speedUpSummonNowButtonObj, false);
		UpdateSpeedUpData();

		// add transition up api
		// dialog scales up starting from bottom
		Hashtable args = new Hashtable();
		// The Y scale starts at 0, so the dialog grows upward to full size; the oncomplete message
		// calls OnSpeedUpDialogTransitionUpComplete on this object.
		speedUpDialog.transform.localScale = new Vector3(1.0f, 0f, 1.0f);
		args.Add("time", 0.25f);
		args.Add("easetype", iTween.EaseType.easeOutBack);
		args.Add("oncompletetarget", this.gameObject);
		args.Add("oncomplete", "OnSpeedUpDialogTransitionUpComplete");
		args.Add("islocal", true);
		args.Add("x", 1.0f);
		args.Add("y", 1.0f);
		args.Add("z", 1.0f);
		iTween.ScaleTo(speedUpDialog, args);
		speedUpDialogTransitioning = true;

		SpeedUpDialogVisible = true;
	}

	/// <summary>
	/// Uses only the Hours, Minutes and Seconds parts of the span, so whole days are dropped, and
	/// zero parts are left out. For example, 90 seconds gives the one-minute text, a space, then
	/// the 30-seconds text; a zero span gives an empty string.
	/// </summary>
	private string FormatSpeedUpTime(TimeSpan speedUpTime)
	{
		string speedUpTimeString = string.Empty;

		if (speedUpTime.Hours > 0)
		{
			if (speedUpTime.Hours == 1)
			{
				speedUpTimeString = PriroRex.String("UI_HOUR_SINGULAR", PriroRex.Number(speedUpTime.Hours));
			}
			else
			{
				speedUpTimeString = PriroRex.String("UI_HOUR_PLURAL", PriroRex.Number(speedUpTime.Hours));
			}
		}

		if (speedUpTime.Minutes > 0)
		{
			if (speedUpTimeString.Length > 0)
			{
				speedUpTimeString += " ";
			}

			if (speedUpTime.Minutes == 1)
			{
				speedUpTimeString += PriroRex.String("UI_MINUTE_SINGULAR", PriroRex.Number(speedUpTime.Minutes));
			}
			else
			{
				speedUpTimeString += PriroRex.String("UI_MINUTE_PLURAL", PriroRex.Number(speedUpTime.Minutes));
			}
		}

		if (speedUpTime.Seconds > 0)
		{
			if (speedUpTimeString.Length > 0)
			{
				speedUpTimeString += " ";
			}

			if (speedUpTime.Seconds == 1)
			{
				speedUpTimeString += PriroRex.String("UI_SECOND_SINGULAR", PriroRex.Number(speedUpTime.Seconds));
			}
			else
			{
				speedUpTimeString += PriroRex.String("UI_SECOND_PLURAL", PriroRex.Number(speedUpTime.Seconds));
			}
		}

		return speedUpTimeString;
	}

	/// <summary>
	/// Cancels the once-per-second refresh and starts the shrink tween. The dialog object stays
	/// active until the tween ends, but SpeedUpDialogVisible becomes false at once.
	/// </summary>
	private void CloseSpeedUpDialog()
	{
		NGUITools.SetActive(speedUpBlocker, false);

		// sets current summon slot index to invalid
		this.slotSpeedingUp = -1;

		this.CancelInvoke("UpdateSpeedUpData");

		// add transition down api
		// dialog scales down starting from bottom
		Hashtable args = new Hashtable();
		speedUpDialog.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		args.Add("time", 0.25f);
		args.Add("easetype", iTween.EaseType.easeInBack);
		args.Add("oncompletetarget", this.gameObject);
		args.Add("oncomplete", "OnSpeedUpDialogTransitionDownComplete");
		args.Add("islocal", true);
		args.Add("x", 1.0f);
		args.Add("y", 0.0f);
		args.Add("z", 1.0f);
		iTween.ScaleTo(speedUpDialog, args);
		speedUpDialogTransitioning = true;

		SpeedUpDialogVisible = false;
	}

	void OnSpeedUpDialogTransitionUpComplete()
	{
		this.speedUpDialogTransitioning = false;
	}

	/// <summary>
	/// The dialog is deactivated only after the shrink has finished, so the tween stays visible.
	/// </summary>
	void OnSpeedUpDialogTransitionDownComplete()
	{
		this.speedUpDialogTransitioning = false;
		NGUITools.SetActive(speedUpDialog, false);
	}

	/// <summary>
	/// Re-runs itself every second while the slot is still summoning, updating the finish-now cost.
	/// With 125 seconds left and 60 seconds per unit, 125/60 is about 2.08, which rounds up to 3.
	/// The loop stops when time runs out, when the dialog closes, or when the crystal definition is
	/// missing.
	/// </summary>
	private void UpdateSpeedUpData()
	{
		// sanity check
		if (slotSpeedingUp < 0)
		{
			return;
		}

		DateTime completionTimeStamp = this.summonSlots[this.slotSpeedingUp].CompletionTimeStamp;

		TimeSpan totalTimeDifference = new TimeSpan(completionTimeStamp.Ticks - DateTime.UtcNow.Ticks);

		// Once the time has run out, the speed-up buttons are swapped for summon-now, and no
		// further refresh is scheduled.
		if (totalTimeDifference.Ticks <= 0)
		{
			NGUITools.SetActive(speedUpButtonGroup, false);
			NGUITools.SetActive(speedUpSummonNowButtonObj, true);
		}
		else
		{
			int currentCrystalId = summonSlots[slotSpeedingUp].CurrentCrystalId;
			InventoryItemDefinition currentCrystalDef = InventoryItemDefinitionController.Instance.FindById(currentCrystalId);
			if (currentCrystalDef == null)
			{
				Debug.LogError("UpdateSpeedUpData: Failed to get crystal definition using id: " + currentCrystalId);
				return;
			}

			int secondsPerRuby = Util.GetSecondsPerRubyCostForCrystalQuality(currentCrystalDef.Quality);
			float rubyCost = (float)totalTimeDifference.TotalSeconds;
			int finalRubyCost = Mathf.CeilToInt(rubyCost / secondsPerRuby);

			finishNowCostLabel.text = PriroRex.Number(finalRubyCost);

			this.Invoke("UpdateSpeedUpData", 1f);
		}
	}

	/// <summary>
	/// Takes the summon duration in minutes from the slotted crystal's definition and formats it
	/// with FormatSummonTimeShort. OK confirms; Cancel and the back button cancel.
	/// </summary>
	public void ShowConfirmationPopup(SummonSlot summonSlot)
	{
		TimeSpan timeSpan = new TimeSpan(0, Util.GetCrystalSummonTimeMinutes(summonSlot.CrystalSlot.CrystalItemDef), 0);
		string timeLabel = FormatSummonTimeShort(timeSpan);

		GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_USE_SUMMON_CRYSTAL_TITLE"),
			PriroRex.String("UI_USE_SUMMON_CRYSTAL_DESC", timeLabel),
			PriroRex.String("UI_OK"),
			() => ConfirmSummonCrystal(summonSlot),
			PriroRex.String("UI_CANCEL"),
			() => CancelSummonCrystal(summonSlot),
			MessageBox.BackButtonEnum.ButtonTwo);
	}

	/// <summary>
	/// Previous is enabled past page 0, and next is enabled while crystals remain beyond the
	/// current page.
	/// </summary>
	private void UpdatePrevNextPageButtons()
	{
		// Update show/hide flags for prevPage button.
		prevPageButton.isEnabled = (currentItemGridPage > 0);

		// Update show/hide flags for nextPage button.
		nextPageButton.isEnabled = HasNextItemGridPage;
	}

	/// <summary>
	/// A count mismatch is only logged; the loop covers the shorter of the two lists. Outside the
	/// tutorial, with 2 slots unlocked, slots 0 and 1 are unlocked, slot 2 can be unlocked, and
	/// slots 3 and up cannot be unlocked yet.
	/// </summary>
	private void UpdateSummonSlotData(SerializableUser userData)
	{
		if (this.summonSlots.Count != userData.CrystalSummons.Count)
		{
			Debug.LogError("summonSlots list in SummonHeroesPanel does NOT match up with the Crystal Summons list on the server!  Old user data?");
		}

		int unlockedSlots = userData.SummonSlotsUnlocked;

		for (int slotIndex = 0; slotIndex < this.summonSlots.Count && slotIndex < userData.CrystalSummons.Count; ++slotIndex)
		{
			int crystalId = userData.CrystalSummons[slotIndex].ItemId;
			long completionTimeStamp = userData.CrystalSummons[slotIndex].CompletionTimeStamp.Ticks;
			this.summonSlots[slotIndex].Init(crystalId, completionTimeStamp);

			if (this.TutorialMode)
			{
				if (slotIndex == 0)
				{
					this.summonSlots[slotIndex].SetLockedState(SummonSlot.LockedState.Unlocked);
				}
				else
				{
					this.summonSlots[slotIndex].SetLockedState(SummonSlot.LockedState.LockedAndUnavailableToUnlock);
				}
			}
			else
			{
				SummonSlot.LockedState lockedState;
				if (slotIndex < unlockedSlots)
				{
					lockedState = SummonSlot.LockedState.Unlocked;
				}
				else if (slotIndex == unlockedSlots)
				{
					lockedState = SummonSlot.LockedState.LockedButAvailableToUnlock;
				}
				else
				{
					lockedState = SummonSlot.LockedState.LockedAndUnavailableToUnlock;
				}
				this.summonSlots[slotIndex].SetLockedState(lockedState);
			}
		}
	}

	/// <summary>
	/// The largest non-zero unit is printed unpadded, and each smaller unit is padded to two
	/// digits. For example, 1h 5m 3s gives 1, 05 and 03, each with its short label and separated by
	/// the delimiter. A span under one second gives an empty string.
	/// </summary>
	public static string FormatSummonTime(TimeSpan timeDiff)
	{
		var delimeter = PriroRex.String("UI_TIME_DELIMITER");
		var dayLabel = PriroRex.String("UI_DAYS_COUNTER_SHORT");
		var hourLabel = PriroRex.String("UI_HOURS_COUNTER_SHORT");
		var minLabel = PriroRex.String("UI_MINUTES_COUNTER_SHORT");
		var secLabel = PriroRex.String("UI_SECONDS_COUNTER_SHORT");

		if (timeDiff.Days > 0)
		{
			return PriroRex.Number(timeDiff.Days, "#0") + dayLabel + delimeter +
				PriroRex.Number(timeDiff.Hours, "00") + hourLabel + delimeter +
				PriroRex.Number(timeDiff.Minutes, "00") + minLabel + delimeter +
				PriroRex.Number(timeDiff.Seconds, "00") + secLabel;
		}

		if (timeDiff.Hours > 0)
		{
			return PriroRex.Number(timeDiff.Hours, "#0") + hourLabel + delimeter +
				PriroRex.Number(timeDiff.Minutes, "00") + minLabel + delimeter +
				PriroRex.Number(timeDiff.Seconds, "00") + secLabel;
		}

		if (timeDiff.Minutes > 0)
		{
			return PriroRex.Number(timeDiff.Minutes, "#0") + minLabel + delimeter +
				PriroRex.Number(timeDiff.Seconds, "00") + secLabel;
		}

		if (timeDiff.Seconds > 0)
		{
			return PriroRex.Number(timeDiff.Seconds, "#0") + secLabel;
		}

		return string.Empty;
	}

	/// <summary>
	/// Builds each unit from seconds upward, so each larger unit knows if the next smaller one made
	/// text and then adds one trailing space. For example, 1 minute 30 seconds gives the minutes
	/// text with a space, then the seconds text; a zero unit gives no text.
	/// </summary>
	public static string FormatSummonTimeShort(TimeSpan timeDiff)
	{
		// lets get this party started...
		// we will be building this string in the following way "sec min hour day" or "sec min hour" or "sec min" or "sec" if it is applicable.
		Func<int, string, string, string, string> currentAppendedFormatFunction = (currentValue, previousStringValue, singularCounter, pluralCounter) =>
		{
			string localResult = string.Empty;

			if (currentValue > 0)
			{
				localResult = PriroRex.Number(currentValue, "#0") + " " + PriroRex.String(currentValue == 1 ? singularCounter : pluralCounter);
				if (!string.IsNullOrEmpty(previousStringValue))
				{
					localResult += " ";
				}
			}

			return localResult;
		};

		var seconds = currentAppendedFormatFunction(timeDiff.Seconds, string.Empty, "UI_SECONDS_COUNTER_SINGLE", "UI_SECONDS_COUNTER");
		var minutes = currentAppendedFormatFunction(timeDiff.Minutes, seconds, "UI_MINUTES_COUNTER_SINGLE", "UI_MINUTES_COUNTER");
		var hours = currentAppendedFormatFunction(timeDiff.Hours, minutes, "UI_HOURS_COUNTER_SINGLE", "UI_HOURS_COUNTER");
		var days = currentAppendedFormatFunction(timeDiff.Days, hours, "UI_DAYS_COUNTER_SINGLE", "UI_DAYS_COUNTER");

		return days + hours + minutes + seconds;
	}

#endregion

#region Ad Speedup

	/// <summary>
	/// The finished callback is set before configuration, so OnVideoFinished is ready for any video
	/// shown later.
	/// </summary>
	void InitializeAdColony()
	{
		AdColony.OnVideoFinished = OnVideoFinished;
		AdColony.Configure("version:1.0.0.0,store:google", adColonyAppId, new string[]{adColonyZoneId});
	}

	/// <summary>
	/// Works only on iOS and Android, and only for a slot in range. If a video is available, pull
	/// results are held back before the speed-up operation is sent, and OnDebugSpeedupCrystalSummon
	/// plays the video when the server answers. If not, OnVideoFinished(false) resets the ad state
	/// right away.
	/// </summary>
	public void PlayVideoAd()
	{
		if (Application.platform != RuntimePlatform.IPhonePlayer
			&& Application.platform != RuntimePlatform.Android)
		{
			Debug.LogError("PlayVideoAd(): Ads are not supported on this platform");
			return;
		}

		if (this.slotPlayingAd < 0 || this.slotPlayingAd > this.summonSlots.Count - 1)
		{
			Debug.LogError("PlayVideoAd(): Slot is out of range: " + this.slotPlayingAd);
			return;
		}

		int currentCrystalId = summonSlots[slotPlayingAd].CurrentCrystalId;

		if (AdColony.IsVideoAvailable (adColonyZoneId))
		{
			GameController.Instance.UIManager.ShowWaitSpinner(WaitSpinnerReason.SpeedupCrystalSummon);

			delayGachaPull = true;

			// Perform speedup crystal summon
			// When we process the operation response data, we will receive a OnDebugSpeedupCrystalSummon() call.
			currentSummoningCrystalId = currentCrystalId;
			Operations.DebugSpeedupCrystalSummon(this.slotPlayingAd);
		}
		else
		{
			GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_NO_ADS_AVAILABLE_TITLE"), PriroRex.String("UI_NO_ADS_AVAILABLE_MESSAGE"), PriroRex.String("UI_OK"), null);

			OnVideoFinished (false);

			SummonSlot targetSlot = summonSlots [slotPlayingAd];
			string actualTimeRemaining = Util.BucketValue(Mathf.Ceil((float)targetSlot.GetTimeRemaining().TotalMinutes)).ToString();
			Analytics.LogEvent(AnalyticsEvents.CrystalCookTimeChange,
				"id", currentCrystalId.ToString(),
				"timeRemaining", actualTimeRemaining,
				"videoAdAvailable", false.ToString());
		}
	}

	/// <summary>
	/// Server reply to the ad speed-up. A reply for another slot, or one out of range, clears the
	/// hold flag so queued pulls are not stuck. Otherwise the slot gets its new completion time,
	/// and analytics reports 0 minutes if that time has passed.
	/// </summary>
	void OnDebugSpeedupCrystalSummon(int slot, DateTime newTime)
	{
		//For debugging purposes
		Debug.Log("Debug Speedup Crystal Summon Slot: " + slot + " time: " + newTime.ToLocalTime());

		GameController.Instance.UIManager.HideWaitSpinner();

		if (this.slotPlayingAd != slot)
		{
			this.delayGachaPull = false;
			Debug.LogError("OnDebugSpeedupCrystalSummon(): Different slot than expected arrived from server. Expected " + this.slotPlayingAd + " instead of " + slot);
			return;
		}

		if (slot < 0 || slot > this.summonSlots.Count - 1)
		{
			this.delayGachaPull = false;
			Debug.LogError("OnDebugSpeedupCrystalSummon(). Invalid Summon slot index. Index = " + slot);
			return;
		}

		SummonSlot targetSlot = summonSlots[slot];
		targetSlot.SetCompletionTimeStamp(newTime.Ticks);
		targetSlot.Refresh();

		string actualTimeRemaining;
		if (newTime < DateTime.UtcNow)
		{
			actualTimeRemaining = "0";
		}
		else
		{
			actualTimeRemaining = Util.BucketValue(Mathf.Ceil((float)targetSlot.GetTimeRemaining().TotalMinutes)).ToString();
		}

		Analytics.LogEvent(AnalyticsEvents.CrystalCookTimeChange,
			"id", targetSlot.CrystalSlot.CrystalItemId.ToString(),
			"timeRemaining", actualTimeRemaining,
			"videoAdAvailable", true.ToString());

		int currentCrystalId = summonSlots[slotPlayingAd].CurrentCrystalId;
		AnalyticsListener.SetHeroAddedData(this, "CrystalId", currentCrystalId.ToString());

		// The peer service is enabled and audio is muted for the video; OnVideoFinished reverses
		// both.
		GameController.Instance.EnablePeerService();
		AudioController.MuteVolume(true);

		AdColony.ShowVideoAd(adColonyZoneId);
	}

	/// <summary>
	/// Releases the pull hold, restores audio and the peer service, then shows the first queued
	/// result, if any.
	/// </summary>
	void OnVideoFinished(bool ad_was_shown)
	{
		this.delayGachaPull = false;
		AudioController.MuteVolume(false);

		GameController.Instance.DisablePeerService();

		CheckGachaPullQueue();
	}

#endregion

#region Tutorial

	/// <summary>
	/// Turns every UIButton under the panel on or off, including the back and paging buttons, along
	/// with every crystal icon currently in the grid.
	/// </summary>
	public void SetButtonInput(bool enable)
	{
		Debug.Log("SummonHeroesPanel: SetButtonInput: "+enable); 
		var buttons = GetComponentsInChildren<UIButton>();
		if (buttons != null)
		{
			Array.ForEach(buttons, x =>
			{
				x.isEnabled = enable;
			});
		}

		var gridItems = itemGrid.GetComponentsInChildren<SummonHeroesGridItem>();
		if (gridItems != null)
		{
			Array.ForEach(gridItems, x =>
			{
				x.SetEnabled(enable);
			});
		}
	}

    public void EnableBackButton(bool enable)
    {
        backButton.isEnabled = enable;
    }

    /// <summary>
    /// Turns on or off only the crystal icon chosen by GetTutorialCrystalPointToObj.
    /// </summary>
    public void EnablePointToTutorialCrystal(bool enable)
    {
        var tutCrystalObj = GetTutorialCrystalPointToObj();
        if (tutCrystalObj != null)
        {
            var gridItem = tutCrystalObj.GetComponent<SummonHeroesGridItem>();
            if (gridItem != null)
            {
                gridItem.SetEnabled(enable);
            }
        }
    }

    /// <summary>
    /// Looks only at icons in the grid's current page. It prefers a tutorial-quality crystal and
    /// falls back to a normal one; if neither is found, it logs an error and returns null.
    /// </summary>
    public GameObject GetTutorialCrystalPointToObj()
    {
        List<SummonHeroesGridItem> gridItems = itemGrid.GetComponentsInChildren<SummonHeroesGridItem>().ToList();
        SummonHeroesGridItem gridItem = gridItems.FirstOrDefault(x => x.ItemDef.Quality == CrystalSummonQuality.Tutorial);
        if (gridItem == null)
        {
            gridItem = gridItems.FirstOrDefault(x => x.ItemDef.Quality == CrystalSummonQuality.Normal);
            if (gridItem == null)
            {
                Debug.LogError("Could not find a summoning crystal of tutorial or normal quality in the inventory grid!", this);
                return null;
            }
        }
        return gridItem.gameObject;
    }

    /// <summary>
    /// The drop target inside slot 0, where the tutorial asks the player to drag a crystal.
    /// </summary>
    public GameObject GetTutorialDropSlotObj()
    {
        DragDropCrystalContainer dropSlot = summonSlots[0].GetComponentInChildren<DragDropCrystalContainer>();
        if (dropSlot != null)
        {
            return dropSlot.gameObject;
        }
        Debug.LogError("Couldn't find a DragDropCrystalComponent in summonSlots[0]");
        return null;
    }

    public GameObject GetSummonHeroButtonObj()
    {
        return summonSlots[0].GetSummonHeroButtonObj();
    }

    /// <summary>
    /// Returns false when slot 0's summon button object has no UIButton under it; otherwise it sets
    /// the button's state and returns true.
    /// </summary>
    public bool TryEnableSummonHeroButton(bool enable)
    {
        GameObject summonHeroObj = GetSummonHeroButtonObj();
        UIButton button = summonHeroObj.GetComponentInChildren<UIButton>();
        if (button == null)
        {
            Debug.LogError("summon hero button isn't active!  There is no hero in that slot!");
            return false;
        }
        button.isEnabled = enable;
        return true;
    }

    /// <summary>
    /// The tutorial uses slot 0, so this reports whether that slot's summon time is done.
    /// </summary>
    public bool IsTutorialSlotSummonTimeComplete()
    {
        SummonSlot tutorialSlot = summonSlots[0];
        return tutorialSlot.IsComplete;
    }

    public GameObject GetFinishNowButtonObj()
    {
        return finishNowButtonObj;
    }

    public void EnableFinishNowButton(bool enable)
    {
        GameObject finishNowObj = GetFinishNowButtonObj();
        UIButton button = finishNowObj.GetComponentInChildren<UIButton>();
        button.isEnabled = enable;
    }

    public GameObject GetBackButtonObj()
    {
        return backButton.gameObject;
    }

#endregion
}
