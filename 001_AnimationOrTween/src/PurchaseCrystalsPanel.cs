/*
 * Lists purchasable hero crystals in a grid and buys the selected one. Enabling the panel rebuilds
 * the grid, clears the candidate and subscribes to purchase-manager and server events; disabling
 * unsubscribes. A grid click reaches OnCrystalClicked, which fills in the description, costs and
 * sprite and sets CandidateCrystalId. The purchase buttons then start a soft or premium purchase
 * for that id behind a wait spinner. Server replies finish the flow: failures show a message or
 * the bank, a gacha pull opens the visualizer, and the static OnItemsPurchased shows the bought
 * items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using AvatarQuality = Photon.MmoDemo.Common.CrystalSummonQuality;
using UnityEngine;

public class PurchaseCrystalsPanel : NGPanel
{
	[SerializeField]
	private GameObject gridItemPrefab;

	[SerializeField]
	private UILabel premiumCostLabel;
	
	[SerializeField]
	private UILabel softCostLabel;

	[SerializeField]
	private UILabel crystalDescriptionLabel;

	[SerializeField]
	private UISprite crystalPurchaseCandidate;

	[SerializeField]
	private GameObject candidateBox;

	[SerializeField]
	private UIGrid crystalGrid;

	[SerializeField]
	private UILabel softCostButtonByline;

	private PurchaseCrystalsGridItem currentHighlightItem;

	/// <summary>
	/// Zero means no crystal is chosen; the setter shows the candidate box only for a nonzero id.
	/// </summary>
	private int _purchaseCandidateId;
	public int CandidateCrystalId
	{
		get
		{
			return this._purchaseCandidateId;
		}
		private set
		{
			this._purchaseCandidateId = value;
			NGUITools.SetActive(candidateBox, _purchaseCandidateId != 0);
		}
	}

	protected override void OnDestroyNGPanel()
	{
		base.OnDestroyNGPanel();
	}

	void OnEnable()
	{
		PremiumPurchaseManager.Instance.PurchasePackSuccess += OnPurchaseSuccess;
		PremiumPurchaseManager.Instance.PurchasePackFailure += OnPurchaseFailure;
		GameController.Instance.Game.ServerEvents.ItemsPurchased += OnItemsPurchased;
		GameController.Instance.Game.ServerEvents.GachaPulls += OnGachaPulled;

		RepopulateGrid();
		
		Analytics.LogEvent(AnalyticsEvents.SummoningMenuOpened);

		// Cleared after the grid is rebuilt, so each opening starts with no candidate and the
		// candidate box hidden.
		this.CandidateCrystalId = 0;
	}

	void OnDisable()
	{
		PremiumPurchaseManager.Instance.PurchasePackSuccess -= OnPurchaseSuccess;
		PremiumPurchaseManager.Instance.PurchasePackFailure -= OnPurchaseFailure;
		GameController.Instance.Game.ServerEvents.ItemsPurchased -= OnItemsPurchased;
		GameController.Instance.Game.ServerEvents.GachaPulls -= OnGachaPulled;
	}

    private void OnPurchaseSuccess()
    {
        GameController.Instance.UIManager.HideWaitSpinner();
    }
    private void OnPurchaseFailure(ReturnCode returnCode)
    {
        switch (returnCode)
        {
            // When currency purchase is unavailable, the player is sent to the bank panel or told
            // that payments are not allowed.
            case ReturnCode.CurrencyIAPUnavailable:
            {
                OnBankButtonClicked();
                break;
            }
            case ReturnCode.InsufficientBalance:
            {
                GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_NOTENOUGHMONEY"), PriroRex.String("UI_NOTENOUGHMONEYTOBUYPROMPT"), PriroRex.String("UI_OK"), null);
                break;
            }
            case ReturnCode.TooManyHeroes:
            {
                GameController.Instance.UIManager.PushMenu<TooManyHeroesPanel>(false);
                break;
            }
            default:
            {
                GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_SERVICES_DOWN_TITLE"), PriroRex.String("UI_SERVICES_DOWN_PURCHASE"), PriroRex.String("UI_OK"), null);
                break;
            }
        }

        // The spinner shown by InitiateCrystalPurchase is hidden for every failure code, after the
        // matching message or panel opens.
        GameController.Instance.UIManager.HideWaitSpinner();

		Analytics.LogEvent(AnalyticsEvents.PurchaseSummonCrystalFailed, "returnCode", returnCode.ToString());
    }

	/// <summary>
	/// Static, like OnItemsPurchased, so the flag set by the last InitiateCrystalPurchase is still
	/// readable after the panel is hidden.
	/// </summary>
	private static bool usedSoftCurrency = false;

	private static void OnItemsPurchased(int premiumPackDefId)
	{
		PremiumPackDefinition packDef = PremiumPackDefinitionController.Instance.FindById(premiumPackDefId);
		if (packDef == null)
		{
			Debug.LogError("Could not find premium pack with id: " + premiumPackDefId);
			return;
		}

		// A pack without items still logs the completion event but shows no popup.
		if (packDef.Items.Count > 0)
		{
			GameController.Instance.UIManager.ShowItemsPurchasedPopup(packDef.Items, null);
		}

		Analytics.LogEvent(AnalyticsEvents.PurchaseSummonCrystalCompleted, "id", premiumPackDefId.ToString(), "usedSoftCurrency", usedSoftCurrency.ToString());
	}
	
	private void OnGachaPulled(Dictionary<int, CondensedGachaPullResult> results)
	{
		GameController.Instance.UIManager.HideWaitSpinner();

		GachaPullVisualizerHUD gachaHUD = GameController.Instance.UIManager.PushMenu<GachaPullVisualizerHUD>(false);
		// The candidate id is passed as the single summoned crystal. When the visualizer's
		// callback runs, it hides the panel and then attaches the static OnItemsPurchased again,
		// so the handler stays attached even if OnDisable has removed it.
		// OnGachaPullVisualizerFinished detaches it when the HUD returns to the game.
		gachaHUD.InitForSummons(results, new List<int>() { CandidateCrystalId }, () =>
		{
			this.Visible = false;
			GameController.Instance.Game.ServerEvents.ItemsPurchased += OnItemsPurchased;
		});
		gachaHUD.ReturningToGame += OnGachaPullVisualizerFinished;
	}

	private static void OnGachaPullVisualizerFinished(GachaPullVisualizerHUD gachaHUD)
	{
		gachaHUD.ReturningToGame -= OnGachaPullVisualizerFinished;
		GameController.Instance.Game.ServerEvents.ItemsPurchased -= OnItemsPurchased;
	}

	public void PurchaseCrystalWithSoftCurrency()
	{
		this.InitiateCrystalPurchase(true);
	}

	public void PurchaseCrystalWithPremiumCurrency()
	{
		this.InitiateCrystalPurchase(false);
	}

	public void CancelPurchase()
	{
		this.CandidateCrystalId = 0;
	}

	private void InitiateCrystalPurchase(bool useSoftCurrency)
	{
		// A candidate without a matching pack id makes the purchase a no-op, and no spinner is
		// shown.
		int packDefId = CrystalInfoHelper.GetPackDefIdForCrystalId(this.CandidateCrystalId);
		if (packDefId == 0)
		{
			return;
		}
		
		PurchaseCrystalsPanel.usedSoftCurrency = useSoftCurrency;
		GameController.Instance.UIManager.ShowWaitSpinner(WaitSpinnerReason.PurchaseSummoningCrystal);
		
		// The soft path buys the crystal's pack, passing the flag through. The other path buys by
		// crystal id, summons at once and records the crystal id for AnalyticsListener. Both paths
		// require a nonzero pack id.
		if (useSoftCurrency)
		{
			Operations.InitiatePremiumPackPurchase(packDefId, useSoftCurrency);
		}
		else
		{
			Operations.PurchaseCrystalAndSummonImmediate(this.CandidateCrystalId);
			AnalyticsListener.SetHeroAddedData(this, new string[] { "CrystalId", CandidateCrystalId.ToString() });
		}
	}

	private void RepopulateGrid()
	{
		List<InventoryItemDefinition> crystalDefs = InventoryItemDefinitionController.Instance.Definitions
			.Where(x => x.Type == InventoryItemType.HeroCrystal && x.Quality != AvatarQuality.None).ToList();
		crystalDefs.Sort((InventoryItemDefinition left, InventoryItemDefinition right) =>
		{
			// First by rarity, then by element.
			if (left.Quality != right.Quality)
			{
				// Quality sorts descending and ties go by affinity ascending. Example: qualities 3
				// and 1 compare to 1, which is negated to -1, so the quality-3 crystal comes
				// first.
				return -(((int)left.Quality).CompareTo((int)right.Quality));
			}

			return ((int)left.AffinityType).CompareTo((int)right.AffinityType);
		});

		// Old cells are destroyed and detached before new ones are added, and the grid is
		// repositioned again after the loop to lay out the new children.
		Util.DestroyAndDetachAllChildren(crystalGrid.gameObject);
		crystalGrid.Reposition();
		foreach (InventoryItemDefinition crystalDef in crystalDefs)
		{
			GameObject crystalObject = NGUITools.AddChild(this.crystalGrid.gameObject, this.gridItemPrefab);
			PurchaseCrystalsGridItem purchaseCrystalsGridItem = crystalObject.GetComponent<PurchaseCrystalsGridItem>();
			purchaseCrystalsGridItem.Init(this, crystalDef);
		}
		crystalGrid.Reposition();
	}

	public void OnBackButtonClicked()
	{
		this.ClosePanel();
	}

	private void OnBankButtonClicked()
	{
		if (IAPManager.Instance.CanMakePayments())
		{
			BankPanel bp = GameController.Instance.UIManager.PushMenu<BankPanel>();
			bp.LogAnalytics(this, BankPanel.Source.Panel);
			bp.PopupToReturnTo = this;
		}
		else
		{
			Debug.LogWarning("Payments are currently disabled either due to system or permissions.");
			GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_IAP_NOT_ALLOWED_TITLE"), PriroRex.String("UI_IAP_NOT_ALLOWED"), PriroRex.String("UI_OK"), null);
		}
	}

	public void OnCrystalClicked(PurchaseCrystalsGridItem item, InventoryItemDefinition crystalDef)
	{
		if (crystalDef == null)
		{
			throw new ArgumentNullException("crystalDef");
		}

		// Clicking the already highlighted cell keeps its highlight, while any other previous cell
		// is unhighlighted. The clicked cell has already highlighted itself before calling here.
		if (currentHighlightItem != null && currentHighlightItem != item)
		{
			this.currentHighlightItem.Highlight(false);
		}
		this.currentHighlightItem = item;

        string crystalDescriptionText = PriroRex.String(crystalDef.DisplayName) + "\n" + PriroRex.String(CrystalInfoHelper.BuildDescriptionStringKey(crystalDef));
		this.crystalDescriptionLabel.text = crystalDescriptionText;

		// Both costs are filled in, so either purchase button can be pressed next.
		this.softCostLabel.text = PriroRex.Number(CrystalInfoHelper.GetCost(crystalDef.Id, true));
		this.premiumCostLabel.text = PriroRex.Number(CrystalInfoHelper.GetCost(crystalDef.Id, false));

		this.crystalPurchaseCandidate.spriteName = Util.GetSpriteNameForItemDef(crystalDef);

		// Setting the id also reveals the candidate box.
		this.CandidateCrystalId = crystalDef.Id;

		int summonMinutes = Util.GetCrystalSummonTimeMinutes(crystalDef);
		this.softCostButtonByline.text = PriroRex.String("UI_SUMMONTIME", CrystalInfoHelper.GetSummonTimeString(summonMinutes));
	}
}
