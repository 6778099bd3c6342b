/*
 * Runs the deck loadout screen. It copies the current DeckManager deck into four hero
 * drag-and-drop containers (leader plus three supporters) and writes container changes back into
 * that deck. It then refreshes the leader and supporter previews, the stat labels, the stage
 * difficulty meter and the passive skill list. On enable it initialises DeckManager and loads the
 * deck before subscribing to container events, and on disable it unsubscribes and empties the
 * containers. Edits only mark a deck index dirty; SaveDecks later compares each dirty deck with
 * the user's stored copy and sends at most one update per deck.
 */
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoadoutTab : MonoBehaviour
{
    #region Inspector

    [SerializeField]
    public UILabel labelDeckName;

    [SerializeField]
    public GameObject levelStatsGroup;

    [SerializeField]
    public DifficultyMeter difficultyMeter;

    [SerializeField]
    public UISprite levelAffinityIcon;

    [SerializeField]
    public DeckItemPreview leaderPreview;

    /// <summary>
    /// Each container reports its own DeckSlot through SlotId, which is how the shared
    /// UpdateSlotInfo knows which deck slot to edit.
    /// </summary>
    [SerializeField]
    public HeroDragDropContainer LeaderContainer;
    [SerializeField]
    public HeroDragDropContainer slot1Container;
    [SerializeField]
    public HeroDragDropContainer slot2Container;
    [SerializeField]
    public HeroDragDropContainer slot3Container;

    [SerializeField]
    public UILabel healthLabel;
    [SerializeField]
    public UILabel attackLabel;
    [SerializeField]
    public UISprite affinityIcon;
    [SerializeField]
    public UILabel affinityLabel;

    [SerializeField]
    public UITable passiveSkillTable;

    [SerializeField]
    private UICombatText combatText;

    [SerializeField]
    private SupportItemPreview spiritPreview1;
    [SerializeField]
    private SupportItemPreview spiritPreview2;
    [SerializeField]
    private SupportItemPreview spiritPreview3;
    #endregion

    /// <summary>
    /// Real time of the last accepted previous/next click; with changeLoadoutButtonDelay it ignores
    /// clicks within 0.5 s of the last accepted one.
    /// </summary>
    private float loadoutChangeButtonTimeStamp;
    readonly float changeLoadoutButtonDelay = 0.5f;

    /// <summary>
    /// Zero means no stage is selected, and InitDifficultyMeter then hides the level stats group.
    /// </summary>
    private int stageStrength;
    private Affinity _stageAffinity;
    /// <summary>
    /// Indices of decks edited on this screen; SaveDecks checks only these decks against the user's
    /// stored decks.
    /// </summary>
    private HashSet<int> dirtyDeckIndices = new HashSet<int>();
    private DeckData currentDeckData { get; set; }
    /// <summary>
    /// Fetches the deck data from DeckManager lazily on first use and yields null if DeckManager
    /// has none, so callers that dereference it need a current deck to exist.
    /// </summary>
    private SerializableDeck currentDeck
    {
        get
        {
            if (currentDeckData == null)
            {
                currentDeckData = DeckManager.Instance.GetCurrentDeckData();
            }

            if (currentDeckData != null)
            {
                return currentDeckData.deck;
            }
            return null;
        }
    }

    public int SelectedDeckIndex
    {
        get
        {
            return DeckManager.Instance.currentDeckIndex;
        }
    }

    /// <summary>
    /// Setting this also refreshes levelAffinityIcon, so the stage icon always matches the stored
    /// affinity.
    /// </summary>
    private Affinity stageAffinity
    {
        get
        {
            return _stageAffinity;
        }
        set
        {
            _stageAffinity = value;
            HeroHelper.UpdateAffinityIcon(levelAffinityIcon, _stageAffinity);
        }
    }

    /// <summary>
    /// While true, the next InitStats takes the new values as its baseline instead of comparing
    /// them with the previous deck's stats.
    /// </summary>
    private bool firstShow;
    private int calculatedHealth;
    private int calculatedAttack;
    private float calculatedAffinityBonus;

    /// <summary>
    /// Init runs before the handlers are attached, so the containers it fills cannot call back into
    /// UpdateSlotInfo and edit the deck.
    /// </summary>
    void OnEnable()
    {
        Init();

        LeaderContainer.OnItemChanged += HandleLeaderItemChanged;
        slot1Container.OnItemChanged += HandleSlot1ItemChanged;
        slot2Container.OnItemChanged += HandleSlot2ItemChanged;
        slot3Container.OnItemChanged += HandleSlot3ItemChanged;
    }
    /// <summary>
    /// Unsubscribing first means the item returns below cannot reach UpdateSlotInfo and remove
    /// heroes from the saved deck.
    /// </summary>
    void OnDisable()
    {
        LeaderContainer.OnItemChanged -= HandleLeaderItemChanged;
        slot1Container.OnItemChanged -= HandleSlot1ItemChanged;
        slot2Container.OnItemChanged -= HandleSlot2ItemChanged;
        slot3Container.OnItemChanged -= HandleSlot3ItemChanged;

        // now make sure that any hero's that aren't in the deck are returned to the inventory
        LeaderContainer.ReturnContainedItemToReturnContainer();
        slot1Container.ReturnContainedItemToReturnContainer();
        slot2Container.ReturnContainedItemToReturnContainer();
        slot3Container.ReturnContainedItemToReturnContainer();
    }

    public void HandleLeaderItemChanged()
    {
        UpdateSlotInfo(LeaderContainer.SlotId, LeaderContainer.GetContainedItemInstanceId());
    }
    public void HandleSlot1ItemChanged()
    {
        UpdateSlotInfo(slot1Container.SlotId, slot1Container.GetContainedItemInstanceId());
    }
    public void HandleSlot2ItemChanged()
    {
        UpdateSlotInfo(slot2Container.SlotId, slot2Container.GetContainedItemInstanceId());
    }
    public void HandleSlot3ItemChanged()
    {
        UpdateSlotInfo(slot3Container.SlotId, slot3Container.GetContainedItemInstanceId());
    }

    /// <summary>
    /// Applies one container's new contents to the matching deck slot. An empty id clears the slot
    /// and any other id assigns that hero. Only slots that really changed trigger a preview refresh
    /// and mark the deck dirty.
    /// </summary>
    private void UpdateSlotInfo(DeckSlot slotId, string heroInstanceId)
    {
        //on this slot, let's see if the hero is still in the deck with the given status
        string containerCurrentHeroInstanceId = currentDeck.GetInstanceIdForSlot(slotId);

        if (containerCurrentHeroInstanceId == heroInstanceId)
        {
            // either nothing has changed or a hero just moved from inventory > another container, so we get an add set event to the same value - ignore it and continue
            return;
        }
        if (string.IsNullOrEmpty(heroInstanceId))
        {
            // we are removing a hero from this slot
            currentDeck.RemoveHero(slotId);
        }
        else
        {
            currentDeck.SetHero(slotId, heroInstanceId);
        }

        if (slotId == DeckSlot.Leader)
        {
            // Cancelling any pending call before invoking with zero delay defers the refresh.
            // Several slot changes in the same frame then cause one rebuild instead of one per
            // change.
            CancelInvoke("RefreshHeroPreview");
            Invoke("RefreshHeroPreview", 0);
        }
        else
        {
            CancelInvoke("RefreshSupportPreview");
            Invoke("RefreshSupportPreview", 0);
        }
        // Only the selected deck index is recorded; the deck itself is compared and sent later in
        // SaveDecks.
        MarkCurrentDeckDirty();
    }

    private void MarkCurrentDeckDirty()
    {
        dirtyDeckIndices.Add(SelectedDeckIndex);
    }

    private void Init()
    {
        DeckManager.Instance.Init(GameController.Instance.UserInformation);

        healthLabel.text = "▲▼";
        InitWithDeck(DeckManager.Instance.currentDeckIndex);
    }

    /// <summary>
    /// Switches to the given deck and rebuilds the whole tab. An index outside 0 to MaxDecks-1 is
    /// logged and replaced by 0.
    /// </summary>
    public void InitWithDeck(int deckIndex)
    {

        if (deckIndex < 0 || deckIndex >= GameConstants.MaxDecks)
        {
            Debug.LogError("Trying to index deck " + deckIndex + " but there can only be a total of " + GameConstants.MaxDecks);
            deckIndex = 0;
        }

        this.currentDeckData = DeckManager.Instance.SetCurrentDeckIndex(deckIndex);
        // The label is one-based: deck index 0 is shown as loadout 1.
        labelDeckName.text = PriroRex.String("UI_LOADOUT", new string[]{ PriroRex.Number(SelectedDeckIndex + 1) });

        // Set before the previews refresh so that the stat calls they make show no change arrows
        // or combat text against the deck shown before.
        firstShow = true;

        RefreshHeroPreview();
        RefreshSupportPreview();

        FillLoadout();
    }

    /// <summary>
    /// Moves every hero in the parent team panel's list into the container for its deck slot.
    /// Heroes whose slot matches none of the four cases stay in the inventory.
    /// </summary>
    public void FillLoadout()
    {
        HeroDeckTeamPanel teamPanelCache = NGUITools.FindInParents<HeroDeckTeamPanel>(this.gameObject);

        //first, start by removing any heroes from the drag and drop containers
        LeaderContainer.ReturnContainedItemToReturnContainer();
        slot1Container.ReturnContainedItemToReturnContainer();
        slot2Container.ReturnContainedItemToReturnContainer();
        slot3Container.ReturnContainedItemToReturnContainer();

        foreach (GameObject entryGO in teamPanelCache.heroDropItemList)
        {
            HeroDropItem heroDropItem = entryGO.GetComponent<HeroDropItem>();

            // The slot is looked up from the deck by instance id, so the deck decides where each
            // hero goes, not where it was dragged before.
            DeckSlot slot = currentDeck.GetSlotForHeroInstanceId(heroDropItem.HeroInstanceId);
            switch (slot)
            {
                case DeckSlot.Leader:
                    LeaderContainer.PopulateWithItem(heroDropItem);
                    break;
                case DeckSlot.Supporter1:
                    slot1Container.PopulateWithItem(heroDropItem);
                    break;
                case DeckSlot.Supporter2:
                    slot2Container.PopulateWithItem(heroDropItem);
                    break;
                case DeckSlot.Supporter3:
                    slot3Container.PopulateWithItem(heroDropItem);
                    break;
                default:
                    break;
            }
        }
        // The inventory grid and all four container grids are told to lay out again after items
        // were moved between them.
        teamPanelCache.InventoryGrid.repositionNow = true;
        LeaderContainer.grid.repositionNow = true;
        slot1Container.grid.repositionNow = true;
        slot2Container.grid.repositionNow = true;
        slot3Container.grid.repositionNow = true;
    }

    private void ResetCachedStats()
    {
        calculatedHealth = 0;
        calculatedAttack = 0;
        calculatedAffinityBonus = 0;
    }

    /// <summary>
    /// A deck counts as selectable for play only when its leader slot holds a non-empty instance
    /// id.
    /// </summary>
    public bool CheckSelectedDeckValid()
    {
        return !string.IsNullOrEmpty(currentDeck.GetInstanceIdForSlot(DeckSlot.Leader));
    }

    /// <summary>
    /// Leaving a deck is allowed when it has no entries at all or when it has a leader; entries
    /// without a leader block deck switching.
    /// </summary>
    private bool CheckDeckValid()
    {
        if (currentDeck.Deck.Count == 0)
        {
            return true;
        }

        // if we have more than 0 deck entries, then we should have a leader
        if (currentDeck.Deck.Count>0 && !string.IsNullOrEmpty(currentDeck.GetInstanceIdForSlot(DeckSlot.Leader)))
        {
            return true;
        }

        return false;
    }

    private void RefreshHeroPreview()
    {
        InitHeroPreview();
        RefreshHeroStats();
    }
    private void RefreshSupportPreview()
    {
        InitSupportPreview();
        RefreshHeroStats();
    }

    /// <summary>
    /// Stats, difficulty and passive skills all depend on the full deck, so both preview refreshes
    /// end here.
    /// </summary>
    private void RefreshHeroStats()
    {
        InitStats();
        InitDifficultyMeter();

        SetPassiveSkills();
    }

    /// <summary>
    /// Each supporter slot is handled the same way: an empty id clears its preview, otherwise the
    /// preview loads that instance.
    /// </summary>
    void InitSupportPreview()
    {
        string spiritInstance;

        //Spirit 1
        spiritInstance = currentDeck.GetInstanceIdForSlot(DeckSlot.Supporter1);
        if (string.IsNullOrEmpty(spiritInstance))
        {
            spiritPreview1.Clear();
        }
        else
        {
            spiritPreview1.Init(spiritInstance);
        }

        //Spirit 2
        spiritInstance = currentDeck.GetInstanceIdForSlot(DeckSlot.Supporter2);
        if (string.IsNullOrEmpty(spiritInstance))
        {
            spiritPreview2.Clear();
        }
        else
        {
            spiritPreview2.Init(spiritInstance);
        }

        //Spirit 3
        spiritInstance = currentDeck.GetInstanceIdForSlot(DeckSlot.Supporter3);
        if (string.IsNullOrEmpty(spiritInstance))
        {
            spiritPreview3.Clear();
        }
        else
        {
            spiritPreview3.Init(spiritInstance);
        }
    }

    void InitHeroPreview()
    {
        string leaderInstance = currentDeck.GetInstanceIdForSlot(DeckSlot.Leader);

        if (string.IsNullOrEmpty(leaderInstance))
        {
            leaderPreview.ClearPanel();
        }
        else
        {
            leaderPreview.Init(leaderInstance);
        }
    }

    /// <summary>
    /// Asks DeckManager to recompute the deck stats, then shows them with arrows against the
    /// previous values and pops combat text for each stat that changed.
    /// </summary>
    public void InitStats()
    {
        DeckManager.Instance.RecalculateCurrentDeckStats();

        int oldHealth = calculatedHealth;
        int oldAttack = calculatedAttack;
        float oldAffinityBonus = calculatedAffinityBonus;

        ResetCachedStats();
        calculatedHealth = currentDeckData.hp;
        calculatedAttack = currentDeckData.attack;
        calculatedAffinityBonus = currentDeckData.affinityStat;

        // On first show the old values are overwritten with the new ones, so every comparison
        // below sees no change.
        if (firstShow)
        {
            firstShow = false;
            oldHealth = calculatedHealth;
            oldAttack = calculatedAttack;
            oldAffinityBonus = calculatedAffinityBonus;
        }

        // The affinity bonus is stored as a fraction; for example 0.2 is shown as 20 percent.
        int affinityStat = Mathf.RoundToInt(calculatedAffinityBonus * 100);
        healthLabel.text =  PriroRex.Number(calculatedHealth) + " " + Util.GenerateUpDownArrow(oldHealth, calculatedHealth);
        attackLabel.text = PriroRex.Number(calculatedAttack) + " " + Util.GenerateUpDownArrow(oldAttack, calculatedAttack);
        affinityLabel.text = PriroRex.String("UI_PERCENT", new string[]{ PriroRex.Number(affinityStat)}) + " " + Util.GenerateUpDownArrow(oldAffinityBonus, calculatedAffinityBonus);
        HeroHelper.UpdateAffinityIcon(affinityIcon, currentDeckData.leadersAffinity);

        // initialize our combat text
        if (oldAttack != calculatedAttack)
        {
            // The popup shows only the size of the change next to the arrow, for example attack
            // going from 120 to 95 shows the arrow and 25.
            combatText.ShowText(Util.GenerateUpDownArrow(oldAttack, calculatedAttack) + PriroRex.Number(Mathf.Abs(calculatedAttack - oldAttack)), Color.white, "stat_damage_01");
        }
        if (oldHealth != calculatedHealth)
        {
            combatText.ShowText(Util.GenerateUpDownArrow(oldHealth, calculatedHealth) + PriroRex.Number(Mathf.Abs(calculatedHealth - oldHealth)), Color.white, "stat_hp_01");
        }
        if (oldAffinityBonus != calculatedAffinityBonus)
        {
            // The change is turned into whole percent before display: a bonus going from 0.10 to
            // 0.25 shows 15, using the leader affinity sprite as its icon.
            combatText.ShowText(Util.GenerateUpDownArrow(oldAffinityBonus, calculatedAffinityBonus) + PriroRex.Number(Mathf.Abs(Mathf.RoundToInt((calculatedAffinityBonus - oldAffinityBonus) * 100))), Color.white, affinityIcon.spriteName);
        }
    }

    void SetAffinityLabel(UILabel affinityLabel, float calculatedAffinityMod, float oldValue)
    {
        var prefix = string.Empty;
        if (calculatedAffinityMod > 0)
        {
            prefix = "[00FF00]";
        }
        else if (calculatedAffinityMod < 0)
        {
            prefix = "[FF0000]";
        }
        affinityLabel.text = prefix + PriroRex.String("UI_PERCENT", new string[]{ PriroRex.Number(calculatedAffinityMod * 100) }) + " " +  Util.GenerateUpDownArrow(oldValue, calculatedAffinityMod);
    }

    /// <summary>
    /// Stores the stage's strength and affinity and redraws the meter right away; later stat
    /// refreshes redraw it again against the edited deck.
    /// </summary>
    public void SetStageDifficultyInfo(int stageStrength, Affinity stageAffinity)
    {
        this.stageStrength = stageStrength;
        this.stageAffinity = stageAffinity;
        InitDifficultyMeter();
    }

    private void InitDifficultyMeter()
    {
        // The group is visible only for a positive strength, and a zero strength skips the meter
        // update.
        levelStatsGroup.SetActive(stageStrength > 0);
        if (stageStrength == 0)
        {
            return;
        }

        var deckData = DeckManager.Instance.GetCurrentDeckData();
        // The meter marker comes from the stage strength compared with the deck's HP power
        // computed against the stage affinity.
        difficultyMeter.UpdateMarker(HeroHelper.CalculateEventDifficultyPercentage(stageStrength, deckData.GetComputedDeckHPPower(stageAffinity)));
    }

    /// <summary>
    /// Fills the passive skill table's child icons in order across all heroes in the deck and
    /// clears whatever icons are left. For example, with four icons, a leader with three passives
    /// and a supporter with two, the leader fills icons 0 to 2 and the supporter fills only icon 3.
    /// </summary>
    private void SetPassiveSkills()
    {
        int passiveSkillSlotsUsed = 0;
        int maxAvailableSlots = passiveSkillTable.transform.childCount;

        foreach (KeyValuePair<byte, string> instanceEntry in currentDeck.Deck)
        {
            // Slots with an empty instance id hold no hero and add no skills.
            if (string.IsNullOrEmpty(instanceEntry.Value))
            {
                continue;
            }
            SerializableHero serializableHero = GameController.Instance.UserInformation.GetHeroByInstanceId(instanceEntry.Value);
            HeroDefinition heroDefinition = HeroDefinitionController.Instance.FindById(serializableHero.HeroDefinitionId);

            int passiveSkillCount = heroDefinition.PassiveSpells.Count;

            // go through each passive skill and set it in the display,
            // either set the info or turn off if it shouldn't be shown

            for (int i = 0; i < maxAvailableSlots; i++)
            {
                // first, check if we have any slots to use
                if (passiveSkillSlotsUsed >= maxAvailableSlots)
                {
                    // we've got all our skills set, nothing else to do
                    break;
                }

                // The icon is picked by the running count of filled icons, not by the loop index,
                // so skills from later heroes continue after earlier ones.
                GameObject currentSkillDisplay = passiveSkillTable.transform.GetChild(passiveSkillSlotsUsed).gameObject;

                if (i >= passiveSkillCount)
                {
                    // this hero has no more passive skills
                    break;
                }

                int passiveSpellDefId = heroDefinition.PassiveSpells[i];
                PassiveSpellDefinition passiveSpellDef = PassiveSpellDefinitionController.Instance.FindById(passiveSpellDefId);

                // An unknown spell id clears the current icon without advancing the count, so the
                // hero's next valid skill takes that icon.
                if (passiveSpellDef == null)
                {
                    Debug.LogError("Given a bad ability id + " + passiveSpellDefId + ". Ignoring it.");
                    ClearSkillDisplay(currentSkillDisplay);
                    continue;
                }
                InitializeSkillDisplay(currentSkillDisplay, passiveSpellDef);
                passiveSkillSlotsUsed++;
            }
        }

        // make sure all the rest of our skills are cleared out
        for (; passiveSkillSlotsUsed < maxAvailableSlots; passiveSkillSlotsUsed++)
        {
            // Icons not used by any hero are cleared so that skills from a previously shown deck
            // do not remain.
            GameObject currentSkillDisplay = passiveSkillTable.transform.GetChild(passiveSkillSlotsUsed).gameObject;
            ClearSkillDisplay(currentSkillDisplay);
        }
    }

    private void InitializeSkillDisplay(GameObject skillDisplay, PassiveSpellDefinition passiveSpellDef)
    {
        var skillIcon = skillDisplay.GetComponent<SkillIcon>();
        skillIcon.InitializeIcon(passiveSpellDef);
    }

    private void ClearSkillDisplay(GameObject skillDisplay)
    {
        var skillIcon = skillDisplay.GetComponent<SkillIcon>();
        skillIcon.ClearIcon();
    }

    /// <summary>
    /// Uses unscaled real time for the delay, so the button still works while game time is paused.
    /// </summary>
    public void OnDeckPreviousClicked()
    {
        if (loadoutChangeButtonTimeStamp + changeLoadoutButtonDelay > Time.realtimeSinceStartup)
        {
            return;
        }

        // A deck with entries but no leader cannot be left; the player gets a message box and
        // stays on it.
        if (!CheckDeckValid())
        {
            GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_LEADER_REQUIRED"), PriroRex.String("UI_LEADER_REQUIRED_INFO_CHANGELOADOUT"), PriroRex.String("UI_OK"), null);
            return;
        }
        DeckManager.Instance.PrevDeck();
        InitWithDeck(DeckManager.Instance.currentDeckIndex);
        // InitWithDeck has already shown the stats, so these resets make the next stat refresh
        // start from a fresh baseline as well.
        ResetCachedStats();
        firstShow = true;

        loadoutChangeButtonTimeStamp = Time.realtimeSinceStartup;
    }

    public void OnDeckNextClicked()
    {
        if (loadoutChangeButtonTimeStamp + changeLoadoutButtonDelay > Time.realtimeSinceStartup)
        {
            return;
        }
        if (!CheckDeckValid())
        {
            GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_LEADER_REQUIRED"), PriroRex.String("UI_LEADER_REQUIRED_INFO_CHANGELOADOUT"), PriroRex.String("UI_OK"), null);
            return;
        }
        DeckManager.Instance.NextDeck();
        InitWithDeck(DeckManager.Instance.currentDeckIndex);
        ResetCachedStats();
        firstShow = true;

        loadoutChangeButtonTimeStamp = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Each dirty deck is compared against the user's cached copy, and a deck whose contents match
    /// sends nothing.
    /// </summary>
    public void SaveDecks()
    {
        foreach (int dirtyDeckIndex in dirtyDeckIndices)
        {
            SerializableDeck cachedUserDeck = GameController.Instance.UserInformation.Decks[dirtyDeckIndex];
            SerializableDeck updatedDeck = DeckManager.Instance.GetDeckDataForDeckIndex(dirtyDeckIndex).deck;
            CheckDeckForUpdates(cachedUserDeck, updatedDeck, dirtyDeckIndex);
        }
    }

    /// <summary>
    /// Compares two decks slot by slot in both directions and sends the updated deck once at the
    /// first difference. The first loop finds added or changed slots and the second finds removed
    /// ones. For example, cached {0:a, 1:b} against updated {0:a} passes the first loop, and the
    /// second sends because key 1 is missing.
    /// </summary>
    private static void CheckDeckForUpdates(SerializableDeck cachedUserDeck, SerializableDeck updatedDeck, int deckIndex)
    {
        // if there are any differences in the decks, we want to send up an update

        foreach (var deckEntry in updatedDeck.Deck)
        {
            string cachedHeroInstance;
            if (!cachedUserDeck.Deck.TryGetValue(deckEntry.Key, out cachedHeroInstance))
            {
                // if this slot doesn't exist, that means we've got a new one...
                Operations.SendDeckUpdate(deckIndex, updatedDeck);
                return;
            }

            if (cachedHeroInstance != deckEntry.Value)
            {
                // this isn't the same id
                Operations.SendDeckUpdate(deckIndex, updatedDeck);
                return;
            }
        }

        // we're through the first half of the loop, now make sure we don't have more entries in our cached deck (e.g. deck shrunk)

        foreach (var cachedDeckEntry in cachedUserDeck.Deck)
        {
            // This pass is reached only when every updated slot matched, so it only has to find
            // slots that exist in the cached deck alone.
            string updatedHeroInstance;
            if (!updatedDeck.Deck.TryGetValue(cachedDeckEntry.Key, out updatedHeroInstance))
            {
                // removed this entry
                Operations.SendDeckUpdate(deckIndex, updatedDeck);
                return;
            }

            if (updatedHeroInstance != cachedDeckEntry.Value)
            {
                Operations.SendDeckUpdate(deckIndex, updatedDeck);
                return;
            }
        }
    }
}
