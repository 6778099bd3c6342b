/*
 * Runs a hero-management panel with five tabs (loadout, train, sell, buy slots, evolve), only one
 * active at a time, above a shared grid of hero inventory items. When the panel becomes visible it
 * builds one drop item per owned hero, then sorts them by the saved sort choice. Sorting names
 * each grid child with its zero-padded rank and then asks the grid to reposition. When new user
 * info arrives from the server, the items are rebuilt or refreshed depending on the tab, then
 * re-sorted, and the count label is updated. Leaving the loadout tab, by switching tab or pressing
 * back, requires a valid deck and saves it first.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

public class HeroDeckTeamPanel : NGPanel
{
	public enum PanelState
	{
		Loadout,
		Train,
		Sell,
		BuySlots,
		Evolve
	}
	
	/// <summary>
	/// PlayerPrefs key holding the chosen SortingType as an int; Start reads it and every sort
	/// change writes it.
	/// </summary>
	private const string sortPrefKey = "HERO_MANAGEMENT_SORT_PREF_KEY";
	
	[SerializeField]
	UILabel				titleLabel;
	[SerializeField]
	LoadoutTab			loadoutTab;
	[SerializeField]
	TrainHeroesTab		trainTab;
	[SerializeField]
	EvolveHeroesTab 	evolveTab;
	[SerializeField]
	SellHeroesTab		sellTab;
	[SerializeField]
	BuySlotsTab			buySlotsTab;
	[SerializeField]
	UILabel				labelDeckName;
	[SerializeField]
	public UIGrid		InventoryGrid;
	[SerializeField]
	GameObject			heroDropItemPrefab;
	[SerializeField]
	public GameObject	backButton;
	[SerializeField]
	UILabel				heroInventoryLabel;
	[SerializeField]
	public UIButton		trainHeroesTab;

	
	/// <summary>
	/// One instantiated item per owned hero, created in the order of UserInformation.Heroes;
	/// PopulateHeroDropItems destroys and rebuilds the whole list.
	/// </summary>
	public List<GameObject> heroDropItemList = new List<GameObject>();
	/// <summary>
	/// Per-hero summaries built by SortHeroList; callers set it to null before forcing a re-sort.
	/// </summary>
	private List<SortingContainer> sortedHeroes;
	
	[SerializeField]
	private UILabel		sortedByLabel;
	[SerializeField]
	private UIGrid 		sortByGrid;
	[SerializeField]
	private UIButton	sortByButton;
	
	/// <summary>
	/// Starts as Invalid so the first ChangeListSorting call never matches and always sorts;
	/// callers also set it to Invalid to force a re-sort with the same type.
	/// </summary>
	private SortingType sortType = SortingType.Invalid;
	/// <summary>
	/// Saved to PlayerPrefs by its int value, so reordering these members would change what an
	/// already stored preference means.
	/// </summary>
	enum SortingType
	{
		Rarity,
		Affinity,
		Attack,
		Health,
		Level,
		Name,
		Age,
		Invalid
	}
	
	/// <summary>
	/// Raised by SwitchStates after the new tab is active, and only when the state actually
	/// changed.
	/// </summary>
	public event System.Action<PanelState> OnStateChanged;
	
	private PanelState currentPanelState;
	public PanelState CurrentPanelState {
		get { return currentPanelState; }
	}
	
	/// <summary>
	/// Set by OnBackButtonClicked just before ClosePanel; the hide branch of OnVisibilityChanged
	/// reads it and clears it, so the difficulty reset happens only on a real close.
	/// </summary>
	private bool closingPanel;
	
	/// <summary>
	/// Cache shared by TutorialDropItem and TutorialTrainDropItem: whichever getter fills it first
	/// decides what both return until ResetTutorialDropItem clears it.
	/// </summary>
	HeroDropItem _tutorialDropItem;
	public HeroDropItem TutorialDropItem
	{
		get
		{
			if(GameController.Instance.TutorialActive)
			{
				if(_tutorialDropItem == null &&
					this.InventoryGrid.transform.childCount > 0)
				{
					// First grid child in transform order; the cache stays null while the grid has
					// no children.
					_tutorialDropItem = this.InventoryGrid.transform.GetChild(0).GetComponent<HeroDropItem>();
				}
				
				return _tutorialDropItem;
			}
			return null;
		}
	}
	
	public HeroDropItem TutorialTrainDropItem
	{
		get
		{
			if(GameController.Instance.TutorialActive)
			{
				if(_tutorialDropItem == null)
				{
					// Looks for the child named "000": before any sort this is the first hero in
					// the user's list, and after SortHeroList it is the hero ranked first by the
					// current sort.
					Transform targetChildHeroSlot = this.InventoryGrid.transform.FindChild("000");
					if(targetChildHeroSlot != null)
					{
						_tutorialDropItem = targetChildHeroSlot.gameObject.GetComponent<HeroDropItem>();
					}
				}
				
				return _tutorialDropItem;
			}
			return null;
		}
	}
	
	/// <summary>
	/// Like the other tutorial getters, returns null outside a tutorial or when the referenced slot
	/// is not assigned.
	/// </summary>
	public GameObject TutorialDropSlotLead
	{
		get
		{
			if(GameController.Instance.TutorialActive && loadoutTab.LeaderContainer != null)
			{
				return loadoutTab.LeaderContainer.gameObject;
			}
			return null;
		}
	}
	
	public GameObject TutorialDropSlotSupport
	{
		get
		{
			if(GameController.Instance.TutorialActive && loadoutTab.slot2Container != null)
			{
				return loadoutTab.slot2Container.gameObject;
			}
			return null;
		}
	}

	public GameObject TutorialDropSlotTrain
	{
		get
		{
			if(GameController.Instance.TutorialActive && trainTab.heroSlot != null)
			{
				return trainTab.heroSlot.gameObject;
			}
			return null;
		}
	}
	
	public GameObject TutorialTrainButton
	{
		get
		{
			if(GameController.Instance.TutorialActive && trainTab.trainButton != null)
			{
				return trainTab.trainButton.gameObject;
			}
			return null;
		}
	}

	
	/// <summary>
	/// Deactivates every tab, then activates Loadout. SetTabActive also overwrites the title on
	/// each call, so the Loadout call must come last for its title to stay.
	/// </summary>
	void Awake()
	{
		SetTabActive(PanelState.Loadout, false);
		SetTabActive(PanelState.Sell, false);
		SetTabActive(PanelState.Train, false);
		SetTabActive(PanelState.BuySlots, false);
		SetTabActive(PanelState.Evolve, false);
		currentPanelState = PanelState.Loadout;
		SetTabActive(currentPanelState, true);
	}
	
	void Start()
	{
		//load the sorting they last has going into the screen
		int sortType = PlayerPrefs.GetInt(sortPrefKey);
		// PlayerPrefs.GetInt returns 0 when the key is missing, and 0 casts to SortingType.Rarity,
		// so a first visit sorts by rarity. Because sortType starts as Invalid, this call always
		// sorts.
		ChangeListSorting((SortingType)sortType);
	}
	
	/// <summary>
	/// Subscribes to user-info updates (OnDisable unsubscribes), closes the sort menu and forces
	/// the Loadout tab. Switching to Loadout from another tab skips deck validation, which applies
	/// only when leaving Loadout.
	/// </summary>
	void OnEnable()
	{
		GameController.Instance.Game.ServerEvents.UserInfoReceived += HandleUserInfoReceived;
		this.InventoryGrid.gameObject.SetActive(true);
		this.sortByGrid.gameObject.SetActive(false);
		sortByButton.isEnabled = true;
		UpdateHeroInventoryInfo();
		SwitchStates(PanelState.Loadout);
	}
	
	/// <summary>
	/// Turns the leader slot's collider on or off, which decides whether the slot receives input.
	/// </summary>
	public void SetLeaderSlotEnabled(bool enabled)
	{
		loadoutTab.LeaderContainer.GetComponent<BoxCollider>().enabled = enabled;
	}
	
	public void SetSupportSlotsEnabled(bool enabled)
	{
		loadoutTab.slot1Container.GetComponent<BoxCollider>().enabled = enabled;
		loadoutTab.slot2Container.GetComponent<BoxCollider>().enabled = enabled;
		loadoutTab.slot3Container.GetComponent<BoxCollider>().enabled = enabled;
	}
	
	void OnDisable()
	{
		GameController.Instance.Game.ServerEvents.UserInfoReceived -= HandleUserInfoReceived;
	}
	
	public void ResetTutorialDropItem()
	{
		_tutorialDropItem = null;
	}
	
	/// <summary>
	/// Only Sell and Evolve return true; HandleUserInfoReceived then rebuilds every item instead of
	/// refreshing the existing ones in place.
	/// </summary>
	public bool CouldUpdatedUserInfoChangeHeroes
	{
		get
		{
			return 
				currentPanelState == PanelState.Sell ||
				currentPanelState == PanelState.Evolve;
		}
	}
	
	/// <summary>
	/// After a rebuild the new items carry names in user-list order, so the list is re-sorted with
	/// the same type to restore the order shown.
	/// </summary>
	public void HandleUserInfoReceived(Photon.MmoDemo.Common.SerializableUser obj)
	{
		if(CouldUpdatedUserInfoChangeHeroes)
		{
			PopulateHeroDropItems();
		}
		else
		{
			RefreshHeroDropItems();
		}
		sortedHeroes = null;
		// Save the current type and reset it to Invalid, so the equality check in
		// ChangeListSorting does not skip the re-sort.
		SortingType type = sortType;
		sortType = SortingType.Invalid;
		ChangeListSorting(type);
		UpdateHeroInventoryInfo();
	}
	
	private void UpdateHeroInventoryInfo()
	{
		int heroCount = GameController.Instance.UserInformation.Heroes.Count;
		int maxHeroSize = GameController.Instance.UserInformation.MaxHeroListSize;
		// The count may exceed the limit; for example 52 heroes against a maximum of 50 shows the
		// ratio in red.
		if(heroCount > maxHeroSize)
		{
			heroInventoryLabel.color = Color.red;
		}
		else
		{
			heroInventoryLabel.color = Color.white;
		}
		heroInventoryLabel.text = PriroRex.String("UI_RATIO", PriroRex.Number(heroCount), PriroRex.Number(maxHeroSize));
	}
	
	public void SetStageDifficultyInfo(int stageStrength, Affinity stageAffinity)
	{
		loadoutTab.SetStageDifficultyInfo(stageStrength, stageAffinity);
	}
	
	/// <summary>
	/// When the panel is on another tab, the switch to Loadout cannot be refused, because
	/// SwitchStates validates only when leaving Loadout.
	/// </summary>
	public void InitWithDeck(int deckIndex)
	{
		//make sure we are at the loadout screen going into the map
		if(currentPanelState != PanelState.Loadout)
		{
			SwitchStates(PanelState.Loadout);
		}

		loadoutTab.InitWithDeck(deckIndex);
		Analytics.LogEvent(AnalyticsEvents.Viewed_Decks, "location", "Map");
	}
	
	protected override void OnVisibilityChanged()
	{
		// On show: rebuild every item, force a re-sort with the saved type, then refill the
		// loadout slots if that tab is current.
		if(Visible)
		{
			PopulateHeroDropItems();
			sortedHeroes = null;
			SortingType type = sortType;
			sortType = SortingType.Invalid;
			ChangeListSorting(type);

			switch(currentPanelState)
			{
			case PanelState.Loadout:
				loadoutTab.FillLoadout();
				break;
			}
		}
		else
		{
			//the panel is closing, and we don't want it to reset the difficulty in the time
			//the panel becomes invisible and actually dissappears
			if(closingPanel)
			{
				SetStageDifficultyInfo(0, Affinity.None);
				closingPanel = false;
			}
		}
	}
	
	/// <summary>
	/// On the Loadout tab an invalid deck shows a message and cancels the close; a valid deck is
	/// saved and its index passed to Operations.ChangeDeck. Other tabs close without saving.
	/// </summary>
	public void OnBackButtonClicked()
	{
		if(currentPanelState == PanelState.Loadout)
		{
			if(!loadoutTab.CheckSelectedDeckValid())
			{
				GameController.Instance.UIManager.ShowMessageBox(  
					PriroRex.String("UI_LEADER_REQUIRED"),
					PriroRex.String("UI_LEADER_REQUIRED_INFO"),
					PriroRex.String("UI_OK"),
					null);
				return;
			}
			else
			{
				loadoutTab.SaveDecks();
				Operations.ChangeDeck(loadoutTab.SelectedDeckIndex);
			}
		}

		closingPanel = true;
		ClosePanel();
	}
	
	/// <summary>
	/// DestroyImmediate removes the old items at once, so the reposition at the end sees only the
	/// new children.
	/// </summary>
	void PopulateHeroDropItems()
	{
		if(heroDropItemList.Count > 0)
		{
			foreach(GameObject heroDropItem in heroDropItemList)
			{
				NGUITools.DestroyImmediate(heroDropItem);
			}
			heroDropItemList.Clear();
		}

		int heroCount = GameController.Instance.UserInformation.Heroes.Count;
		for(int i = 0; i < heroCount; ++i)
		{
			GameObject heroDropItem = NGUITools.AddChild(this.InventoryGrid.gameObject, heroDropItemPrefab);
			// Zero-padded index, for example 7 becomes "007"; names follow user-list order until
			// SortHeroList renames them by rank.
			heroDropItem.name = i.ToString("D3");
			heroDropItemList.Add (heroDropItem);
			
			HeroDropItem item = heroDropItem.GetComponent<HeroDropItem>();
			item.Init(GameController.Instance.UserInformation.Heroes[i].HeroInstanceId);
			// Show and hide of each item's hero card switch the active tab's preview panel off and
			// back on.
			item.onHideCard += HandleHeroCardHide;
			item.onShowCard += HandleHeroCardShow;
		}

		this.InventoryGrid.repositionNow = true;
	}

	/// <summary>
	/// Updates the existing items in place; does nothing before PopulateHeroDropItems has created
	/// any.
	/// </summary>
	void RefreshHeroDropItems()
	{
		if(heroDropItemList.Count == 0)
		{
			return;
		}
		foreach(GameObject heroDropItem in heroDropItemList)
		{
			HeroDropItem item = heroDropItem.GetComponent<HeroDropItem>();
			item.Refresh();
		}
	}

	/// <summary>
	/// Disables the preview panel of the Loadout or Train tab while a hero card is shown; other
	/// tabs ignore the event.
	/// </summary>
	void HandleHeroCardShow ()
	{
		switch(currentPanelState)
		{
		case PanelState.Loadout:
			UIPanel previewPanel = loadoutTab.leaderPreview.GetComponent<UIPanel>();
			if(previewPanel != null)
			{
				previewPanel.enabled = false;
			}
			break;
		case PanelState.Train:
			previewPanel = trainTab.heroPreview.GetComponent<UIPanel>();
			if(previewPanel != null)
			{
				previewPanel.enabled = false;
			}
			break;
		default:
			break;
		}
	}
	
	void HandleHeroCardHide ()
	{
		switch(currentPanelState)
		{
		case PanelState.Loadout:
			UIPanel previewPanel = loadoutTab.leaderPreview.GetComponent<UIPanel>();
			if(previewPanel != null)
			{
				previewPanel.enabled = true;
			}
			//the player was able to potentially remove a leader, so we need to refresh the team panel.
			loadoutTab.InitWithDeck(DeckManager.Instance.currentDeckIndex);
			break;
		case PanelState.Train:
			previewPanel = trainTab.heroPreview.GetComponent<UIPanel>();
			if(previewPanel != null)
			{
				previewPanel.enabled = true;
			}
			// Lets the train tab recompute after the card closes, since its slot contents may have
			// changed.
			trainTab.HandleOnItemChanged();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// A hero whose definition or level cannot be resolved is skipped with a warning, so
	/// sortedHeroes can be shorter than heroDropItemList; those heroes' items keep their previous
	/// names.
	/// </summary>
	private void SortHeroList()
	{
		sortedHeroes = new List<SortingContainer>();
		for(int i = 0; i < GameController.Instance.UserInformation.Heroes.Count; i++)
		{
			SerializableHero hero = GameController.Instance.UserInformation.Heroes[i];

			int heroDefId = hero.HeroDefinitionId;
			HeroDefinition heroDef = HeroDefinitionController.Instance.FindById(heroDefId);
			if(heroDef == null)
			{
				Debug.LogWarning("Could not find hero definition for id: " + heroDefId + " in GetSortedHeroList() for HeroSelectPanel.");
				continue;
			}

			int heroExpCount = hero.HeroExperience;
			LevelDefinition heroLevelDef = LevelDefinitionController.Instance.GetDefinitionForExperience(heroExpCount);
			if(heroLevelDef == null)
			{
				Debug.LogWarning("Could not find level definition for exp: " + heroExpCount + " in GetSortedHeroList() for HeroSelectPanel.");
				continue;
			}
			
			SortingContainer container = new SortingContainer
			{
				heroDef = heroDef,
				level = heroLevelDef.Level,
				evolutionLevel = hero.HeroEvolution,
				health = HeroHelper.CalculateHeroMaxHP(heroDef, hero.HeroEvolution, heroLevelDef.Level),
				attack = HeroHelper.CalculateHeroAttackPower(heroDef, hero.HeroEvolution, heroLevelDef.Level),
				rarity = (int)heroDef.Rarity,
				userHeroListInstanceId = hero.HeroInstanceId,
				heroAffinity = heroDef.AffinityType
			};
			
			sortedHeroes.Add(container);
		}
		
		switch(sortType)
		{
		case SortingType.Level:
			// Every comparator except Name compares hero2 to hero1, giving descending order:
			// levels 12 and 30 put 30 first. Ties fall to rarity, evolution, affinity, then
			// definition id. Two copies of the same definition with equal keys compare equal, and
			// List.Sort is not stable, so their relative order can vary.
			sortedHeroes.Sort(delegate(SortingContainer hero1, SortingContainer hero2) {
				int levelComparison = hero2.level.CompareTo(hero1.level);
				int rarityComparison = hero2.rarity.CompareTo(hero1.rarity);
				int evoComparison = hero2.evolutionLevel.CompareTo(hero1.evolutionLevel);
				int affinityComparison = hero2.heroAffinity.CompareTo(hero1.heroAffinity);
				int idComparison = hero2.heroDef.Id.CompareTo(hero1.heroDef.Id);
				return (levelComparison != 0) ? levelComparison :
					(rarityComparison != 0) ? rarityComparison :
					(evoComparison != 0) ? evoComparison :
					(affinityComparison != 0) ? affinityComparison :
					idComparison; });
			break;
		case SortingType.Rarity:
			sortedHeroes.Sort(delegate(SortingContainer hero1, SortingContainer hero2) {
				int rarityComparison = hero2.rarity.CompareTo(hero1.rarity);
				int evoComparison = hero2.evolutionLevel.CompareTo(hero1.evolutionLevel);
				int levelComparison = hero2.level.CompareTo(hero1.level);
				int affinityComparison = hero2.heroAffinity.CompareTo(hero1.heroAffinity);
				int idComparison = hero2.heroDef.Id.CompareTo(hero1.heroDef.Id);
				return (rarityComparison != 0) ? rarityComparison :
					(evoComparison != 0) ? evoComparison :
					(levelComparison != 0) ? levelComparison :
					(affinityComparison != 0) ? affinityComparison :
					idComparison; });
			break;
		case SortingType.Affinity:
			sortedHeroes.Sort(delegate(SortingContainer hero1, SortingContainer hero2) {
				int affinityComparison = hero2.heroAffinity.CompareTo(hero1.heroAffinity);
				int rarityComparison = hero2.rarity.CompareTo(hero1.rarity);
				int evoComparison = hero2.evolutionLevel.CompareTo(hero1.evolutionLevel);
				int levelComparison = hero2.level.CompareTo(hero1.level);
				int idComparison = hero2.heroDef.Id.CompareTo(hero1.heroDef.Id);
				return (affinityComparison != 0) ? affinityComparison :
					(rarityComparison != 0) ? rarityComparison :
					(evoComparison != 0) ? evoComparison :
					(levelComparison != 0) ? levelComparison :
					idComparison; });
			break;
		case SortingType.Attack:
			// Attack and Health break ties only on rarity, level and definition id, not on
			// evolution or affinity.
			sortedHeroes.Sort(delegate(SortingContainer hero1, SortingContainer hero2) {
				int attackComparison = hero2.attack.CompareTo(hero1.attack);
				int rarityComparison = hero2.rarity.CompareTo(hero1.rarity);
				int levelComparison = hero2.level.CompareTo(hero1.level);
				int idComparison = hero2.heroDef.Id.CompareTo(hero1.heroDef.Id);
				return (attackComparison != 0) ? attackComparison :
					(rarityComparison != 0) ? rarityComparison :
					(levelComparison != 0) ? levelComparison :
					idComparison; });
			break;
		case SortingType.Health:
			sortedHeroes.Sort(delegate(SortingContainer hero1, SortingContainer hero2) {
				int healthComparison = hero2.health.CompareTo(hero1.health);
				int rarityComparison = hero2.rarity.CompareTo(hero1.rarity);
				int levelComparison = hero2.level.CompareTo(hero1.level);
				int idComparison = hero2.heroDef.Id.CompareTo(hero1.heroDef.Id);
				return (healthComparison != 0) ? healthComparison :
					(rarityComparison != 0) ? rarityComparison :
					(levelComparison != 0) ? levelComparison :
					idComparison; });
			break;
		case SortingType.Age:
			// No comparison here: the list, still in UserInformation.Heroes order, is reversed, so
			// the user's last hero comes first.
			sortedHeroes.Reverse();
			break;
		case SortingType.Name:
			sortedHeroes.Sort(delegate(SortingContainer hero1, SortingContainer hero2) {
				// The only ascending key, compared on localized display names; ties put higher
				// evolution, then higher level, first, with no id tie-break.
				int nameComparison = PriroRex.String(hero1.heroDef.DisplayName).CompareTo(PriroRex.String(hero2.heroDef.DisplayName));
				int evoComparison = hero2.evolutionLevel.CompareTo(hero1.evolutionLevel);
				int levelComparison = hero2.level.CompareTo(hero1.level);
				return (nameComparison != 0) ? nameComparison :
					(evoComparison != 0) ? evoComparison :
					levelComparison; });
			break;
		default:
			// Any other value leaves the list in user order.
			Debug.LogError("unknown sorting type " + sortType);
			break;
		}
		
		// Matches each item to its rank by instance id and names it with that rank; for example
		// the third-ranked hero's item becomes "002".
		foreach(GameObject heroDropItem in heroDropItemList)
		{
			for(int i = 0; i < sortedHeroes.Count; i++)
			{
				HeroDropItem dropItem = heroDropItem.GetComponent<HeroDropItem>();
				SortingContainer container = sortedHeroes[i];
				if(dropItem.HeroInstanceId == container.userHeroListInstanceId)
				{
					heroDropItem.name = i.ToString("D3");
					break;
				}
			}
		}
		
		this.InventoryGrid.repositionNow = true;
	}

	/// <summary>
	/// Writes the title even when deactivating, so callers must handle the tab being activated last
	/// for the title to match it.
	/// </summary>
	void SetTabActive(PanelState state, bool active)
	{
		switch(state)
		{
		case PanelState.Loadout:
			loadoutTab.gameObject.SetActive(active);
			titleLabel.text = PriroRex.String("UI_EDIT_DECK");
			break;
		case PanelState.Train:
			trainTab.gameObject.SetActive(active);
			titleLabel.text = PriroRex.String("UI_LEVEL_UP_HEROES");
			break;
		case PanelState.Sell:
			sellTab.gameObject.SetActive(active);
			titleLabel.text = PriroRex.String("UI_SELL_HEROES");
			break;
		case PanelState.BuySlots:
			buySlotsTab.gameObject.SetActive(active);
			titleLabel.text = PriroRex.String("UI_BUY_SLOTS");
			break;
		case PanelState.Evolve:
			evolveTab.gameObject.SetActive(active);
			titleLabel.text = PriroRex.String("UI_EVOLVE_HERO");
			break;
		default:
			Debug.LogError("Unknown/unhandled deck panel state " + state);
			break;
		}
	}
	
	/// <summary>
	/// Returns false when the state is unchanged, or when leaving Loadout with an invalid deck
	/// (after showing a message). Otherwise it saves the deck if leaving Loadout, swaps the active
	/// tab and raises OnStateChanged. The OnChangeStateTo handlers log analytics only on true.
	/// </summary>
	bool SwitchStates(PanelState newState)
	{
		if(newState == currentPanelState)
		{
			return false;
		}
		
		if(currentPanelState == PanelState.Loadout)
		{
			if(!loadoutTab.CheckSelectedDeckValid())
			{
				GameController.Instance.UIManager.ShowMessageBox(  
					PriroRex.String("UI_LEADER_REQUIRED"),
					PriroRex.String("UI_LEADER_REQUIRED_INFO"),
					PriroRex.String("UI_OK"),
					null);
				return false;
			}
			else
			{
				loadoutTab.SaveDecks();
				Operations.ChangeDeck(loadoutTab.SelectedDeckIndex);
			}
		}
		
		SetTabActive(currentPanelState, false);
		
		currentPanelState = newState;
		
		SetTabActive(currentPanelState, true);

		if(OnStateChanged != null)
		{
			OnStateChanged(currentPanelState);
		}
		
		return true;
	}
	
	public void OnChangeStateToLoadout()
	{
		if(SwitchStates(PanelState.Loadout))
			Analytics.LogEvent(AnalyticsEvents.Viewed_Decks, "location", "OTHER_TAB"); //only goes to the loadout view through tab usage. The initial open is done elsewhere
	}
	
	public void OnChangeStateToTrain()
	{
		if(SwitchStates(PanelState.Train))
			Analytics.LogEvent(AnalyticsEvents.Viewed_Train);
	}
	
	public void OnChangeStateToEvolve()
	{
		if(SwitchStates(PanelState.Evolve))
			Analytics.LogEvent(AnalyticsEvents.Viewed_Evolve);
	}
	
	public void OnChangeStateToSell()
	{
		if(SwitchStates(PanelState.Sell))
			Analytics.LogEvent(AnalyticsEvents.Viewed_Sell);
	}
	
	public void OnChangeStateToBuySlots()
	{
		// No view event is logged for this tab; OnBuySlotsClicked logs a store-open event whatever
		// the switch returns.
		SwitchStates(PanelState.BuySlots);
	}

	public void OnBuySlotsClicked()
	{
		OnChangeStateToBuySlots();
		Analytics.LogEvent(AnalyticsEvents.Store_Opened, "Location", HeroSlotStoreOpenedLocation.HeroSelectP1Panel.ToString());
	}

	//--sort buttons on the side of the screen--

	public void OnSortByClicked()
	{
		// Swaps the inventory grid for the sort-option grid and disables the sort button until a
		// sort handler restores both.
		this.InventoryGrid.gameObject.SetActive(false);
		this.sortByGrid.gameObject.SetActive(true);
		sortByButton.isEnabled = false;
	}
	
	private void ChangeListSorting(SortingType type)
	{
		// An unchanged type does nothing, so a re-sort with the same type needs sortType set to
		// Invalid first.
		if(sortType == type)
			return;

		//they have changed sorting type from what they previously had
		sortType = type;

		SortHeroList();
		string str = string.Empty;
		switch(sortType)
		{
		case SortingType.Affinity:
			str = "UI_Affinity";
			break;
		case SortingType.Age:
			str = "UI_Age";
			break;
		case SortingType.Attack:
			str = "UI_Attack";
			break;
		case SortingType.Health:
			str = "UI_Health";
			break;
		case SortingType.Level:
			str = "UI_Level";
			break;
		case SortingType.Name:
			str = "UI_Name";
			break;
		case SortingType.Rarity:
			str = "UI_Rarity";
			break;
		}
		sortedByLabel.text = PriroRex.String(str);

		// Saves the choice so the next Start reloads it.
		PlayerPrefs.SetInt(sortPrefKey, (int)sortType);
	}
	
	/// <summary>
	/// Each sort handler applies its type and closes the sort menu; choosing the current type only
	/// closes the menu.
	/// </summary>
	public void OnRaritySort()
	{
		ChangeListSorting(SortingType.Rarity);
		this.InventoryGrid.gameObject.SetActive(true);
		this.sortByGrid.gameObject.SetActive(false);
		sortByButton.isEnabled = true;
	}
	
	public void OnNameSort()
	{
		ChangeListSorting(SortingType.Name);
		this.InventoryGrid.gameObject.SetActive(true);
		this.sortByGrid.gameObject.SetActive(false);
		sortByButton.isEnabled = true;
	}
	
	public void OnLevelSort()
	{
		ChangeListSorting(SortingType.Level);
		this.InventoryGrid.gameObject.SetActive(true);
		this.sortByGrid.gameObject.SetActive(false);
		sortByButton.isEnabled = true;
	}
	
	public void OnHealthSort()
	{
		ChangeListSorting(SortingType.Health);
		this.InventoryGrid.gameObject.SetActive(true);
		this.sortByGrid.gameObject.SetActive(false);
		sortByButton.isEnabled = true;
	}
	
	public void OnAttackSort()
	{
		ChangeListSorting(SortingType.Attack);
		this.InventoryGrid.gameObject.SetActive(true);
		this.sortByGrid.gameObject.SetActive(false);
		sortByButton.isEnabled = true;
	}
	
	public void OnAgeSort()
	{
		ChangeListSorting(SortingType.Age);
		this.InventoryGrid.gameObject.SetActive(true);
		this.sortByGrid.gameObject.SetActive(false);
		sortByButton.isEnabled = true;
	}
	
	public void OnAffinitySort()
	{
		ChangeListSorting(SortingType.Affinity);
		this.InventoryGrid.gameObject.SetActive(true);
		this.sortByGrid.gameObject.SetActive(false);
		sortByButton.isEnabled = true;
	}

	/// <summary>
	/// Snapshot of the values the comparators read for one hero; userHeroListInstanceId links it
	/// back to its HeroDropItem.
	/// </summary>
	class SortingContainer
	{
		public HeroDefinition heroDef;
		public int level;
		public int evolutionLevel;
		public int health;
		public int attack;
		public int rarity;
		public string userHeroListInstanceId;
		public Affinity heroAffinity;
	}
}
