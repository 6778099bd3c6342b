/*
 * Drives the 2D overlay drawn over the 3D hero-reveal scene for a summon batch, a single evolution
 * or the tutorial. Each Init method hides the panel with alpha 0 and shows a wait spinner. It then
 * stores a one-shot setup action and asks the UI manager to spawn the scene.
 * HandleGachaLevelSpawned picks up the Visualizer singleton and runs that action, which attaches
 * Visualizer handlers: the ready event hides the spinner and the fanfare-complete event sets alpha
 * back to 1. Continue steps through heroes, and both the last hero and Skip end in ReturnToGame,
 * which closes the panel, cleans up the visualizer and raises ReturningToGame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Photon.MmoDemo.Common;

public class GachaPullVisualizerHUD : NGPanel {
	[SerializeField] private UILabel HeroName;
	[SerializeField] private UILabel HeroCount;
	[SerializeField] private UILabel labelStory;
	[SerializeField] private UISprite rarityIcon;
	[SerializeField] private UISprite evolutionSprite;
	[SerializeField] private UISprite classIcon;
	[SerializeField] private GameObject GachaPullVisualizerPrefab;
	[SerializeField] private GameObject nodeHeroContainer;
	[SerializeField] private HeroSelectPanelItem prefabHeroContainer;
	[SerializeField] private UIButton skipButton;
	[SerializeField] private UILabel bonusLabel;

	/// <summary>
	/// Raised by ReturnToGame, with this panel as the argument, after the panel has closed and the
	/// visualizer has been cleaned up.
	/// </summary>
	public event Action<GachaPullVisualizerHUD> ReturningToGame;
	/// <summary>
	/// Holds the setup that must wait for the scene; HandleGachaLevelSpawned runs it once the scene
	/// exists and then sets it to null.
	/// </summary>
	private event Action onGachaLevelSpawned;

	/// <summary>
	/// Set only in HandleGachaLevelSpawned, so it is null until the first scene spawn finishes, and
	/// every handler that uses it depends on that order.
	/// </summary>
	public GachaPullVisualizer Visualizer { get; private set; }
	/// <summary>
	/// Set true by each Init method and false only in OnDisable; while it is true, a second Init
	/// logs an error and closes the panel instead of starting over.
	/// </summary>
	public bool PanelIsActive { get; private set; }

	private HeroSelectPanelItem heroContainer;
	private GameObject GachaPullVisualizerGameObject;

	/// <summary>
	/// Counts only the results whose heroAdded flag is set, or 1 for an evolution, and is the
	/// denominator of the "n of total" counter.
	/// </summary>
	private int totalGachaResults;

	// Called when the panel is shown or hidden.
	protected override void OnVisibilityChanged() {
		base.OnVisibilityChanged();
		if (Visible) {
		}
		else {
			// Hiding destroys the per-hero card, so the next showing starts with an empty
			// container.
			CleanUpHeroContainer();
			Util.SmartDestroy(GachaPullVisualizerGameObject);
			GachaPullVisualizerGameObject = null;
		}
	}

	/// <summary>
	/// This subscription pairs with the removal in OnDisable, so the pause handler is attached only
	/// while the panel is enabled.
	/// </summary>
	void OnEnable() {
		// Lock control while the panel is active to prevent swiping from opening the menu.
		SetControllerLock(true);
		InputController inputController = GameController.Instance.InputController;
		inputController.SetPausedAction += OnSetPaused;
	}

	void OnDisable() {
		// Clearing the flag here is what lets a later Init call run.
		PanelIsActive = false;

		InputController inputController = GameController.Instance.InputController;
		inputController.SetPausedAction -= OnSetPaused;

		// Release control to the controller when the panel closes.
		SetControllerLock(false);
	}

	public void InitForSummons(Dictionary<int, CondensedGachaPullResult> results, List<int> sourceCrystalIds, Action onUIReady) {
		if (results == null || results.Count == 0) {
			Debug.LogError("Trying to initialize GachaPullVisualizerHUD with an empty list");
			ClosePanel();
			return;
		}

		// if we have multiple results we can show the skip button
		NGUITools.SetActive(skipButton.gameObject, results.Count > 1);

		// Also resets totalGachaResults; ids with no definition are logged and dropped, so the
		// list can be shorter than results.
		List<HeroDefinition> heroDefinitions = GetHeroDefinitionsFromGachaPullResults(results);

		// The hero list is built before this check so the error message can name the heroes being
		// shown.
		if (PanelIsActive) {
			string message = "Trying to initialize GachaPullVisualizerHUD while it's already active.\n";
			message += "\nNew Hero List: ";
			foreach (var summon in heroDefinitions) {
				message += summon + ", ";
			}
			Debug.LogError(message);
			ClosePanel();
			return;
		}

		PanelIsActive = true;
		// The spinner stays up until the visualizer raises OnReadyForFirstSummon, which is handled
		// by OnReadyForFirstSummon.
		GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.GachaModelsReady, 60f);

		// set alpha to 0 so the panel is invisible until the video has started.
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		// Alpha goes back to 1 only in OnHeroSummoned, after the first hero's fanfare completes.
		panel.alpha = 0f;

		// The closure captures the arguments for use after the scene spawn; the ready handler is
		// attached before Visualizer.InitForSummons, so it is in place if that call raises the
		// event.
		onGachaLevelSpawned = () => {
			if (onUIReady != null) {
				onUIReady();
			}

			Visualizer.OnReadyForFirstSummon += OnReadyForFirstSummon;
			// Initialize the 3D visualizer of the gacha pull with all the hero definitions.
			Visualizer.InitForSummons(heroDefinitions, sourceCrystalIds);
		
			// fill in the first hero info.
			HeroDefinition heroDef = heroDefinitions[0];
			// Fills in the first hero's card with evolution level 0 and experience 0 before the
			// reveal begins.
			PopulateHeroData(heroDef, 0, 0);
		};
		
		// HandleGachaLevelSpawned is the callback that runs the stored action.
		GameController.Instance.UIManager.SpawnGachaPullVisualizerScene(HandleGachaLevelSpawned);
	}

	public void InitForEvolution(HeroDefinition heroToEvolve, int evolutionLevel, int experience) {
		if (heroToEvolve == null) {
			Debug.LogError("null hero to evolve definition", this);
			ClosePanel();
			return;
		}

		// Only one hero is shown, so PopulateHeroData leaves the counter empty, because the
		// counter needs a total above 1.
		totalGachaResults = 1;
		NGUITools.SetActive(skipButton.gameObject, false);

		if (PanelIsActive) {
			string message = "Trying to initialize with hero evolution for definition " + heroToEvolve.Name + " (ID: " + heroToEvolve.Id + ") in GachaPullVisualizerHUD while it's already active.\n";
			Debug.LogError(message);
			ClosePanel();
			return;
		}

		PanelIsActive = true;
		GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.GachaModelsReady, 60f);

		// set alpha to 0 so the panel is invisible until the video has started.
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		panel.alpha = 0f;


		// Both handlers are attached here: one hides the spinner when the models are ready, the
		// other makes the panel visible when the fanfare ends.
		onGachaLevelSpawned = () => {
			Visualizer.OnReadyForFirstSummon += OnEvolutionModelsLoaded;
			// Initialize the 3D visualizer of the gacha pull with all the hero definitions.
			Visualizer.InitForEvolution(heroToEvolve);
			Visualizer.OnHeroFanfareComplete += OnEvolutionFanfareComplete;
			
			// fill in the first hero info.
			PopulateHeroData(heroToEvolve, evolutionLevel, experience);
		};
		
		GameController.Instance.UIManager.SpawnGachaPullVisualizerScene(HandleGachaLevelSpawned);
	}

	/// <summary>
	/// Removes itself after the first call, so it runs once for each InitForEvolution.
	/// </summary>
	private void OnEvolutionModelsLoaded() {
		GameController.Instance.UIManager.HideWaitSpinner();
		Visualizer.OnReadyForFirstSummon -= OnEvolutionModelsLoaded;
	}

	private void OnEvolutionFanfareComplete() {
		Visualizer.OnHeroFanfareComplete -= OnEvolutionFanfareComplete;

		UIPanel panel = gameObject.GetComponent<UIPanel>();
		panel.alpha = 1.0f;
	}

	/// <summary>
	/// Example: three results, two with heroAdded set, give three definitions and totalGachaResults
	/// 2; an id that HeroDefinitionController cannot find is skipped and not counted.
	/// </summary>
	private List<HeroDefinition> GetHeroDefinitionsFromGachaPullResults(Dictionary<int, CondensedGachaPullResult> results) {
		totalGachaResults = 0;
		List<HeroDefinition> heroDefinitions = new List<HeroDefinition>();
		foreach (var pair in results) {
			int heroId = pair.Key;
			HeroDefinition heroDef = HeroDefinitionController.Instance.FindById(heroId);

			if (heroDef == null) {
				Debug.LogError("failed to load hero definition for hero id " + heroId, this);
				continue;
			}
			heroDefinitions.Add(heroDef);
			totalGachaResults += pair.Value.heroAdded ? 1 : 0;
		}
		return heroDefinitions;
	}

	/// <summary>
	/// GoToNextHero replaces the card the spawn action filled in; the ready handler is then swapped
	/// for the fanfare handler, so the panel becomes visible after the first reveal.
	/// </summary>
	private void OnReadyForFirstSummon() {
		GameController.Instance.UIManager.HideWaitSpinner();
		GoToNextHero();
		Visualizer.OnReadyForFirstSummon -= OnReadyForFirstSummon;
		Visualizer.OnHeroFanfareComplete += OnHeroSummoned;
	}

	/// <summary>
	/// Removes itself, so the fanfares of later heroes no longer change alpha.
	/// </summary>
	private void OnHeroSummoned() {
		Visualizer.OnHeroFanfareComplete -= OnHeroSummoned;
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		panel.alpha = 1.0f;
	}

	/// <summary>
	/// Re-applies the control lock each time the input controller raises its pause action while
	/// this panel is enabled.
	/// </summary>
	void OnSetPaused() {
		InputController inputController = GameController.Instance.InputController;
		inputController.SetPausedAction -= OnSetPaused;
		// set control to locked when the panel is shown to prevent the player opening the pause menu by accident.
		SetControllerLock(true);

		inputController = GameController.Instance.InputController;
		inputController.SetPausedAction += OnSetPaused;
	}

	/// <summary>
	/// The event is cleared first, so ReturnToGame still closes and cleans up during destruction
	/// but notifies no subscriber.
	/// </summary>
	protected override void OnDestroyNGPanel() {
		ReturningToGame = null;
		ReturnToGame();
		base.OnDestroyNGPanel();
	}

	/// <summary>
	/// When the visualizer returns null, the card keeps showing the last hero.
	/// </summary>
	public void GoToNextHero() {
		HeroDefinition nextHero = Visualizer.GoToNextHero();
		// nextHero will be null if the summons are all viewed
		if (nextHero != null) {
			PopulateHeroData(nextHero, 0, 0);
		}
	}

	public void OnContinueButtonClicked() {
		// Example: with HeroCount 3 the indexes run 0, 1, 2, so Continue at index 2 returns to the
		// game instead of advancing.
		if (Visualizer.CurrentHeroIndex == Visualizer.HeroCount - 1) {
			ReturnToGame();
			return;
		}

		GoToNextHero();
	}

	private void ReturnToGame() {
		// The panel closes and the visualizer is hidden and cleaned before subscribers are told.
		ClosePanel();
		CleanUp();
		if (ReturningToGame != null) {
			ReturningToGame(this);
		}
	}

	void PopulateHeroData(HeroDefinition heroDef, int evolutionLevel, int experience) {
		if (heroDef == null) {
			Debug.LogError("hero definition is null, can't populate gacha pull visualizer HUD", this);
			return;
		}
		UpdatePanelCharacterData(heroDef, evolutionLevel, experience);

		HeroName.text = Util.GetLocalizedName(heroDef);
		// Example: with totalGachaResults 3 and CurrentHeroIndex 0, the values 1 and 3 are passed
		// to "UI_Ratio"; with a single result the label is cleared.
		if (totalGachaResults > 1) {
			HeroCount.text = PriroRex.String("UI_Ratio", PriroRex.Number(Visualizer.CurrentHeroIndex + 1), PriroRex.Number(totalGachaResults));
		}
		else {
			HeroCount.text = string.Empty;
		}

		HeroHelper.UpdateRarityIconLong(rarityIcon, heroDef.Rarity);
		HeroHelper.UpdateClassIcon(classIcon, heroDef.WeaponAnimType);
		// The evolution marker shows only for a level above 0; the summon paths pass 0, so they
		// never show it.
		evolutionSprite.enabled = evolutionLevel > 0;
		labelStory.text = PriroRex.String(heroDef.DisplayBio);

		// The bonus text needs all three conditions: a nonzero event id, that id equal to the
		// current event, and at least one attribute modifier set.
		if (heroDef.EventAttributes.EventId != 0 &&
		    heroDef.EventAttributes.EventId == GameController.Instance.CurrentEventId &&
		    heroDef.EventAttributes.AttributeModifierSetIds.Count > 0) {
            bonusLabel.text = PriroRex.String("UI_EVENT_BONUS_HERO");
        }
        else {
            bonusLabel.text = string.Empty; 
        }

	}

	public void OnSkipButtonClicked() {
		// Ends the reveal from any hero index; the button is shown only when there was more than
		// one result.
		Visualizer.CleanUp();
		ReturnToGame();
	}

	private void UpdatePanelCharacterData(HeroDefinition heroDefinition, int evolutionLevel, int experience) {
		
		// The old card is destroyed first, so only the current hero's card is kept and shown.
		CleanUpHeroContainer();

		heroContainer = 
			NGUITools.AddChild(nodeHeroContainer, prefabHeroContainer.gameObject)
			.GetComponent<HeroSelectPanelItem>();
		// Places the new card at the container's origin.
		heroContainer.transform.localPosition = Vector3.zero;

        heroContainer.InitializeWithHeroData(heroDefinition, evolutionLevel, experience);
	}

	private void CleanUpHeroContainer() {
		if (heroContainer != null) {
			NGUITools.Destroy(heroContainer.gameObject);
			heroContainer = null;
		}
	}

	/// <summary>
	/// Spawns the scene with no stored action and no spinner; TutorialPartTwo supplies the heroes
	/// later.
	/// </summary>
	public void InitForTutorial() {
		GameController.Instance.UIManager.SpawnGachaPullVisualizerScene(HandleGachaLevelSpawned);
		NGUITools.SetActive(skipButton.gameObject, false);

		PanelIsActive = true;

		// set alpha to 0 so the panel is invisible until the video has started.
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		panel.alpha = 0f;
	}
	
	/// <summary>
	/// Runs after the scene spawn; setting the action to null afterwards means each stored action
	/// runs only once.
	/// </summary>
	private void HandleGachaLevelSpawned() {
		Visualizer = GachaPullVisualizer.Instance;
		Visualizer.ShowVisualizer(true);
		if (onGachaLevelSpawned != null) {
			onGachaLevelSpawned();
		}
		onGachaLevelSpawned = null;
	}

	/// <summary>
	/// If the scene has not spawned yet, the action is added to onGachaLevelSpawned and runs in
	/// HandleGachaLevelSpawned; otherwise it runs at once, with no crystal ids.
	/// </summary>
	public void TutorialPartTwo(Dictionary<int, CondensedGachaPullResult> results) {
		List<HeroDefinition> heroDefinitions = GetHeroDefinitionsFromGachaPullResults(results);
		Action showHero = () => {
			Visualizer.InitForSummons(heroDefinitions, null);
			// fill in the first hero info.
			HeroDefinition heroDef = heroDefinitions[0];
			PopulateHeroData(heroDef, 0, 0);
		};

		if (GachaPullVisualizer.Instance == null) {
			onGachaLevelSpawned += showHero;
		}
		else {
			showHero();
		}
	}
	
	/// <summary>
	/// Needs Visualizer to be set, so the scene must already have spawned.
	/// </summary>
	public void CleanUp() {
		Visualizer.ShowVisualizer(false);
		Visualizer.CleanUp();
	}
}
