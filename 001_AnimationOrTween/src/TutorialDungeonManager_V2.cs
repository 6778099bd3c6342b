/*
 * Drives a scripted first-dungeon tutorial as a state machine over TutorialPhase, with one popup
 * dialogue box whose text slides in on entering a phase and out on leaving it. KickoffTutorial
 * builds the popup and enters Intro. The early phases advance through EnterNextPhase, driven by
 * the popup button and the gacha visualizer's fanfare and return events. Later phases come from
 * the public Trigger methods, server POI events, active-goal changes and the avatar's throwable
 * observer. Timed phases schedule ExitPhase or StartPhasePOI with Invoke, and exits cancel those
 * timers and undo highlight tweens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;

public class TutorialDungeonManager_V2 : MonoBehaviour
{
	/// <summary>
	/// Relative offsets of the popup from its anchor. The horizontal one applies to every anchor;
	/// the vertical one is 0.13 for TopLeft and 0.09 for BottomLeft, while Left uses 0.
	/// </summary>
	private const float horizontalRelativeOffset = 0.05f;
	private const float topVerticalRelativeOffset = .13f;
	private const float bottomRelativeVerticalOffset = .09f;

	/// <summary>
	/// Seconds a timed phase stays up before Invoke calls ExitPhase, and also the delay from Goal
	/// to Poi.
	/// </summary>
	private const float combatPopupTime = 5.0f;
	private const float bounceDistance = 125;
	private const float bounceLoopTime = .65f;
	/// <summary>
	/// Duration in seconds of each popup slide in or out, and of the gacha panel fade.
	/// </summary>
	private const float moveTweenTime = .5f;

	[SerializeField] private PopupDialogueBox popupBoxPrefab;
	[SerializeField] private UIAtlas nguiAtlas;
	[SerializeField] private string arrowSpriteName;

    /// <summary>
    /// Set in OnEnable. KickoffTutorial dereferences it, so this component must have been enabled
    /// before that static call.
    /// </summary>
    private static TutorialDungeonManager_V2 instance = null;
    
	private NGUIManager uiManager;
	private PopupDialogueBox popupDialogueBox;
    
    	
	/// <summary>
	/// Child paths under the HUD transform, resolved with FindChild. If the HUD hierarchy changes,
	/// the lookup returns null and the highlight is skipped with an error log.
	/// </summary>
	private readonly string actionButtonPath = "DepthOffset/Anchor Bottom Right/Action Button/Action Background";
    private readonly string abilityButtonPath = "DepthOffset/Anchor Bottom Right/Ability Bar/[1] Ability Button/Button (Background)";
    private readonly string activeGoalPanelPath = "DepthOffset/Anchor Top Center/Active Goal Panel/[2] Current Goal/Title";
    
	/// <summary>
	/// Ids of the first, second and third POIs the server adds, in that order; 0 means not yet
	/// assigned.
	/// </summary>
	private int poiIntroCombatId;
	private int poiChestId;
	private int poiSpireId;

	/// <summary>
	/// Order matters: EnterNextPhase adds one to the current value, so Intro, GachaPull,
	/// PostGachaPopup, GachaHud and Movement must stay consecutive in the order they run.
	/// </summary>
	private enum TutorialPhase
	{
		/// <summary>
		/// Initial tut text for gifting
		/// </summary>
		Intro,
		/// <summary>
		/// Shows the big gacha pull via the hud
		/// </summary>
		GachaPull,
		/// <summary>
		/// Pops up explaining your daily pull next to the chest
		/// </summary>
		PostGachaPopup,
		/// <summary>
		/// The side effect of finalizing your hero collection after the gacha pull is finished. 
		/// </summary>
		GachaHud,
		Movement,
		Goal,
		Poi,		
		PreCombat,
		PostCombat,
		Throwable,
		ThrowablePickedUp,
		Chest,
		DestroySpire,
		Finish,
		None
	}

    /// <summary>
    /// None means no phase is showing. ExitPhase sets it, and EnterPhase skips the exit step when
    /// it sees it.
    /// </summary>
    TutorialPhase currentPhase = TutorialPhase.None;
	/// <summary>
	/// Each flag lets its optional phase be reported or skipped at most once; OnEnable resets both.
	/// </summary>
	bool canDoThrowablePhase = true;
	bool canDoChestPhase = true;

	private bool isTutorialSetup;

	/// <summary>
	/// Interaction state from the previous frame, so Update reacts only to changes.
	/// </summary>
	private bool wasInteracting;

	/// <summary>
	/// Kept so DestroyCurrentArrows and DestroyCurrentTween can undo them when a phase exits.
	/// </summary>
	private List<GameObject> currentArrows = new List<GameObject>();
	private List<UITweener> currentTweens = new List<UITweener>();

    /// <summary>
    /// Culling mask saved in Awake and restored on entering Movement.
    /// </summary>
    private int cachedMainCameraMask;

    private void Awake()
    {
        cachedMainCameraMask = Camera.main.cullingMask;
        // A mask of 0 renders no layers, so the world stays hidden through every phase before
        // Movement.
        Camera.main.cullingMask = 0;
    }

	public static void KickoffTutorial(NGUIManager uiManager)
	{
        // Setup must run first, because StartTutorial and EnterPhase use the popup box it creates.
        instance.SetupTutorial(uiManager);
        instance.StartTutorial();
	}

	private void OnEnable()
	{
		// Resetting here lets a re-enabled component start a fresh run. POI ids are reassigned
		// from the next spawns, and both optional phases become available again.
		isTutorialSetup = false;

		poiIntroCombatId = 0;
		poiChestId = 0;
		poiSpireId = 0;

		currentPhase = TutorialPhase.None;
		canDoThrowablePhase = true;
		canDoChestPhase = true;

        instance = this;

		// Removed in OnDisable. The throwable observer is added later, in GachePullFinished,
		// rather than here.
		GameController.Instance.WorldGoalController.ActiveGoal.AddObserver(OnActiveGoalChanged);

		GameController.Instance.Game.ServerEvents.POIAdded += OnPOIAdded;
		GameController.Instance.Game.ServerEvents.POIRemoved += OnPOIRemoved;
	}

	private void OnDisable()
	{
		isTutorialSetup = false;

		GameController.Instance.WorldGoalController.ActiveGoal.RemoveObserver(OnActiveGoalChanged);

        if (GameController.Instance.PlayerComponent != null)
        {
            GameController.Instance.PlayerComponent.Avatar.ThrowableModelGuid.RemoveObserver(OnThrowableModleGuidChanged);
        }

		GameController.Instance.Game.ServerEvents.POIAdded -= OnPOIAdded;
		GameController.Instance.Game.ServerEvents.POIRemoved -= OnPOIRemoved;

		CancelInvoke();
	}

	/// <summary>
	/// Hides the popup panel on the frame an interaction starts and shows it on the frame it ends.
	/// Between those edges, other SetPanelEnabled calls are left alone. Does nothing until
	/// SetupTutorial has set uiManager.
	/// </summary>
	private void Update()
	{
		if (uiManager == null)
		{
			return;
		}

		if (popupDialogueBox && !wasInteracting && InteractionStateController.IsInteracting)
		{
			popupDialogueBox.SetPanelEnabled(false);
		}
		else if (popupDialogueBox && wasInteracting && !InteractionStateController.IsInteracting)
		{
			popupDialogueBox.SetPanelEnabled(true);
		}

		wasInteracting = InteractionStateController.IsInteracting;
	}

	private void SetupTutorial(NGUIManager uiManager)
	{
		this.uiManager = uiManager;
		// The popup is parented under the UI manager object. It starts disabled and empty,
		// anchored bottom-left with four lines of height; StartTutorial then enables it.
		popupDialogueBox = NGUITools.AddChild(this.uiManager.gameObject, popupBoxPrefab.gameObject).GetComponent<PopupDialogueBox>();
		popupDialogueBox.SetPanelEnabled(false);
		popupDialogueBox.SetPanelDepth(-1);
		popupDialogueBox.SetPanelAlpha(1);
		popupDialogueBox.SetButtonActive(false);
		popupDialogueBox.SetText(String.Empty);
		popupDialogueBox.SetAnchor(UIWidget.Pivot.BottomLeft, 0, 0, horizontalRelativeOffset, topVerticalRelativeOffset);
		popupDialogueBox.SetHeightByNumLines (4);

		// Gates OnActiveGoalChanged, so goal changes before setup enter no phase.
		isTutorialSetup = true;
	}

	// Component updates that we need to categorize.
	private void OnPOIAdded(int poiId, float[] position, POIType type)
	{
		if (poiIntroCombatId == 0)
		{
			poiIntroCombatId = poiId;
		}
		else if(poiChestId == 0)
		{
			poiChestId = poiId;
		}
		else if(poiSpireId == 0)
		{
			poiSpireId = poiId;
		}
		else
		{
			Debug.LogError("Unexpected POI has spawned with id " + poiId + " of type " + type, this);
		}
	}

	/// <summary>
	/// Removing the chest POI counts as opening it, and removing the spire ends the tutorial; other
	/// removals are ignored.
	/// </summary>
	private void OnPOIRemoved(int poiId)
	{
		if (poiId == poiChestId)
		{
			ReportChestOpened();
		}
		else if (poiId == poiSpireId)
		{
			EnterPhase(TutorialPhase.Finish);
		}
	}

	/// <summary>
	/// Entering the kill-enemies goal starts PreCombat and returns. Otherwise, if the previous goal
	/// was kill-enemies, PostCombat starts. Example: moving from kill-enemies to any other goal
	/// enters PostCombat. A first goal other than kill-enemies has no LastValue and enters nothing.
	/// </summary>
	private void OnActiveGoalChanged(WorldGoalController controller)
	{
		if (!isTutorialSetup)
		{
			return;
		}

		if (controller == null || controller.ActiveGoal == null || controller.ActiveGoal.Value == null)
		{
			return;
		}

		switch (controller.ActiveGoal.Value.Name)
		{
			case "WORLDGOAL_GOAL_KILL_ENEMIES":
				EnterPhase(TutorialPhase.PreCombat);
				return;
		}

		if (controller.ActiveGoal.LastValue == null)
		{
			return;
		}

		switch (controller.ActiveGoal.LastValue.Name)
		{
			case "WORLDGOAL_GOAL_KILL_ENEMIES":
				EnterPhase(TutorialPhase.PostCombat);
				break;
		}
	}

	private void OnThrowableModleGuidChanged(Item item)
	{
		// A non-zero model guid means the avatar now holds a throwable; changes back to 0 are
		// ignored.
		if (item.ThrowableModelGuid.Value != 0)
		{
			ReportThrowablePickedUp();
		}
	}

	private void StartTutorial()
	{
		popupDialogueBox.SetPanelAlpha(1);
		popupDialogueBox.SetPanelEnabled(true);
		popupDialogueBox.SetButtonActive(false);
		EnterPhase(TutorialPhase.Intro);
	}

	/// <summary>
	/// Exits the current phase first, which clears its timers, tweens and button callback and moves
	/// the box out. The new phase's MoveInBox then queues behind that move-out tween while it is
	/// active.
	/// </summary>
	private void EnterPhase(TutorialPhase phase)
	{
		if (currentPhase != TutorialPhase.None)
		{
			ExitPhase(currentPhase);
		}

		currentPhase = phase;
		switch (phase)
		{
			case TutorialPhase.Intro:
				popupDialogueBox.SetButtonActive(true);
				// The popup button advances Intro to GachaPull.
				popupDialogueBox.SetButtonCallback(EnterNextPhase);
				MoveInBox(PriroRex.String("UI_TUTORIAL_INTRO_V2_1"), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime);
				// Pushes the gacha visualizer and feeds it a one-hero result; its later
				// ReturningToGame event ends GachaHud via GachePullFinished.
				SpawnGachaPull ();
				SpawnGachaPullCrystal ();
				Analytics.LogTutorial (TutorialAnalyticSteps.Intro);
				break;
			case TutorialPhase.GachaPull:
                // Fanfare completion advances to PostGachaPopup, which removes this handler again.
                gachaPullHud.Visualizer.OnHeroFanfareComplete += EnterNextPhase;
				gachaPullHud.GoToNextHero ();
				Analytics.LogTutorial (TutorialAnalyticSteps.GachaPull);
				break;
			case TutorialPhase.PostGachaPopup:
                gachaPullHud.Visualizer.OnHeroFanfareComplete -= EnterNextPhase;
				popupDialogueBox.SetHeightByNumLines (3);
				popupDialogueBox.SetButtonActive(true);
				popupDialogueBox.SetButtonCallback(EnterNextPhase);
				MoveInBox(PriroRex.String("UI_TUTORIAL_INTRO_V2_2"), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime);
				Analytics.LogTutorial (TutorialAnalyticSteps.GachaDisplayPopup);
				break;
			case TutorialPhase.GachaHud:
				UIPanel gachaPull = gachaPullHud.gameObject.GetComponent<UIPanel>();
				// Fades the gacha panel to full alpha. This phase only advances when the
				// visualizer raises ReturningToGame.
				TweenAlpha.Begin(gachaPull.gameObject, moveTweenTime, 1);
				Analytics.LogTutorial (TutorialAnalyticSteps.GachaPullScreenshotFinish);
				break;
			case TutorialPhase.Movement:				
				// Restores the world view hidden in Awake and unpauses input.
				Camera.main.cullingMask = cachedMainCameraMask;
				GameController.Instance.InputController.SetPaused(false);
				MoveInBox(PriroRex.String("UI_TutorialMovement"), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime);
				Analytics.LogTutorial(TutorialAnalyticSteps.Movement);	
				break;	
			case TutorialPhase.Goal:
				MoveInBox(PriroRex.String("UI_TUTORIAL_GOAL"), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime);
				SpawnArrowToGoalPanel();		
				Analytics.LogTutorial(TutorialAnalyticSteps.Goal);
				// After combatPopupTime, StartPhasePOI enters Poi; that entry exits Goal and
				// undoes its highlight.
				Invoke("StartPhasePOI", combatPopupTime);
				break;
			case TutorialPhase.Poi:		
				MoveInBox(PriroRex.String("UI_TutorialPoi"), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime);
			    SpawnArrowToGoalPOI();
				Analytics.LogTutorial(TutorialAnalyticSteps.Poi);
				// ExitPhase with no argument exits whatever phase is current when the timer fires.
				Invoke("ExitPhase", combatPopupTime);
				break;
			case TutorialPhase.PreCombat:
				MoveInBox(PriroRex.String("UI_TUTORIAL_BATTLEPRE_V2"), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime);	
				Analytics.LogTutorial(TutorialAnalyticSteps.BattlePre);
				SpawnArrowToActionButton();
				Invoke("ExitPhase", combatPopupTime);
				break;
			case TutorialPhase.PostCombat:
				MoveInBox(PriroRex.String("UI_Tutorial_BattlePost"), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime);
				Analytics.LogTutorial(TutorialAnalyticSteps.BattlePost);
				Invoke("ExitPhase", combatPopupTime);
				break;
			// No timer here: this phase stays until ThrowablePickedUp, SkipThrowablePhase or
			// another phase replaces it.
			case TutorialPhase.Throwable:
				MoveInBox(PriroRex.String("UI_Tutorial_ThrowableIntro"), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime);				
				Analytics.LogTutorial(TutorialAnalyticSteps.GearIntro);
				break;
			case TutorialPhase.ThrowablePickedUp:
				MoveInBox(PriroRex.String("UI_Tutorial_ThrowablePickedUp"), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime);
				Analytics.LogTutorial(TutorialAnalyticSteps.GearInventoryEmpty);			
                SpawnArrowToActionButton();
				Invoke("ExitPhase", combatPopupTime);
				break;
			case TutorialPhase.Chest:
				MoveInBox(PriroRex.String("UI_Tutorial_ChestIntro"), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime);				
				Analytics.LogTutorial(TutorialAnalyticSteps.ChestIntro);
				Invoke("ExitPhase", combatPopupTime);
				break;
            case TutorialPhase.DestroySpire:
                MoveInBox(PriroRex.String("UI_Tutorial_NEW_VORTEX"), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime);
                Analytics.LogTutorial(TutorialAnalyticSteps.VortexIntro);
                Invoke("ExitPhase", combatPopupTime);
                break;
			// Destroys the popup, so any later MoveInBox or MoveOutBox only logs the null box.
			case TutorialPhase.Finish:
				Analytics.LogTutorial(TutorialAnalyticSteps.TutorialComplete);
				DestroyCurrentPopup();
				break;
			// Reached when EnterNextPhase runs with no current phase: None plus one is not a named
			// phase, so the error is logged and the state stays None.
			default:
				Debug.LogError("Unknown tutorial phase " + phase + " in TutorialDungeonManager.EnterPhase");
				currentPhase = TutorialPhase.None;
				break;
		}	
	}

	/// <summary>
	/// Example: from PostGachaPopup, value 2, it enters GachaHud, value 3.
	/// </summary>
	private void EnterNextPhase()
	{		
		EnterPhase((TutorialPhase)currentPhase + 1);    
	}

	private void ExitPhase()
	{
		ExitPhase(currentPhase);
	}

	private void ExitPhase(TutorialPhase phase)
	{
		// Ignores a request for a phase that is not current, so a late timer or a skip for a phase
		// already left changes nothing.
		if(currentPhase != phase)
		{
			return;
		}
		currentPhase = TutorialPhase.None;
		// Every exit moves the box out, including phases with no case below, such as Throwable and
		// Movement.
		MoveOutBox(UIWidget.Pivot.Left, moveTweenTime);

		switch (phase)
		{
			case TutorialPhase.Intro:
            case TutorialPhase.GachaPull:
            case TutorialPhase.PostGachaPopup:
                popupDialogueBox.SetButtonCallback(null);
				break;
			case TutorialPhase.GachaHud:				
                popupDialogueBox.SetButtonCallback(null);
				popupDialogueBox.SetButtonActive(false);
				break;
			case TutorialPhase.Goal:
				DestroyCurrentTween();
				DestroyCurrentArrows();
				// CancelInvoke drops every pending Invoke on this component. That includes a
				// scheduled StartPhasePOI if Goal ends before combatPopupTime.
				CancelInvoke();
				break;
			case TutorialPhase.Poi:
				DestroyCurrentTween();
				DestroyCurrentArrows ();
				CancelInvoke();
				break;
			case TutorialPhase.PreCombat:
				DestroyCurrentTween();
				DestroyCurrentArrows();
				CancelInvoke();
				break;
			case TutorialPhase.PostCombat:
				CancelInvoke();
				break;
			case TutorialPhase.ThrowablePickedUp:
				DestroyCurrentTween();
				DestroyCurrentArrows ();
				CancelInvoke();
				break;
			case TutorialPhase.Chest:
				CancelInvoke();
				break;
			case TutorialPhase.DestroySpire:
				CancelInvoke();
				break;
		}	
	}

	/// <summary>
	/// Highlights the goal panel by ping-pong scaling its widgets toward 1.5 times; no arrow sprite
	/// is created.
	/// </summary>
	private void SpawnArrowToGoalPanel()
	{
		// Use the HUD to get the path of the hud object we need to find to get its position to spawn the arrow
		Transform goalPanel = uiManager.HUD.transform.FindChild(activeGoalPanelPath);
		if (goalPanel == null)
		{
			Debug.LogError("Error: Could not find Goal Panel in hud with path from hud: " + activeGoalPanelPath);
			return;
		}

		ScaleGameObject(goalPanel.gameObject, Vector3.one * 1.5f);
	}

	private void SpawnArrowToGoalPOI()
	{
        // Uses the first POI the server added and pulses its visual toward 2 times its scale.
        IdiotArrow POIVisual = GameController.Instance.PlayerComponent.POIController.GetPOI(poiIntroCombatId);

	    ScaleGameObject(POIVisual.transform.gameObject, Vector3.one * 2.0f);
	}
    
	private void SpawnArrowToActionButton()
	{
		// Use the HUD to get the path of the hud object we need to find to get its position to spawn the arrow
		Transform actionButton = uiManager.HUD.transform.FindChild(actionButtonPath);
		if (actionButton == null)
		{
			Debug.LogError("Error: Could not find Action Button in hud with path from hud: " + actionButtonPath);
			return;
		}

		// Scales the action button's parent so the whole button pulses, not only its background.
		ScaleGameObject(actionButton.parent.gameObject, Vector3.one * 1.5f);
	}

	private void SpawnArrowToAbilityButton()
	{
    	// Use the HUD to get the path of the hud object we need to find to get its position to spawn the arrow
		Transform abilityButton = uiManager.HUD.transform.FindChild(abilityButtonPath);
		if (abilityButton == null)
		{
			popupDialogueBox.MoveOut(UIWidget.Pivot.Left, moveTweenTime);
			Debug.LogError("Error: Could not find Ability Button in hud with path from hud: " + abilityButtonPath);
			return;
		}
	    ScaleGameObject(abilityButton.gameObject, Vector3.one * 1.5f);
	}

	/// <summary>
	/// Set by SpawnGachaPull in Intro and used by the GachaPull, PostGachaPopup and GachaHud
	/// phases.
	/// </summary>
	private GachaPullVisualizerHUD gachaPullHud;

	private void SpawnGachaPull()
	{	
		//Add the gacha pull visualizer just like the inbox normally would.
		gachaPullHud = GameController.Instance.UIManager.PushMenu<GachaPullVisualizerHUD> (true);
		gachaPullHud.InitForTutorial ();

		gachaPullHud.ReturningToGame += GachePullFinished;
	}

	private void SpawnGachaPullCrystal()
	{
		// Requires at least one hero in UserInformation. The first hero's definition id becomes
		// the single entry, marked as added, in the result passed to the visualizer.
		int heroDefinitionId = GameController.Instance.UserInformation.Heroes [0].HeroDefinitionId;
		
		Dictionary<int, CondensedGachaPullResult> clientResults = new Dictionary<int, CondensedGachaPullResult>();
		clientResults.Add(heroDefinitionId, new CondensedGachaPullResult(){heroAdded = true});
		
		gachaPullHud.TutorialPartTwo (clientResults);
	}

	/// <summary>
	/// Shows the HUD in dungeon mode and starts watching the avatar's throwable guid. It then
	/// advances from GachaHud to Movement.
	/// </summary>
	private void GachePullFinished(GachaPullVisualizerHUD gachaHUD)
	{
        // Unsubscribing first keeps a repeated event from advancing the phase again.
        gachaHUD.ReturningToGame -= GachePullFinished;
		Analytics.LogTutorial (TutorialAnalyticSteps.GachaPopupPullFinished);		
	
        //make hud appear
        uiManager.HUD.Visible = true;
        uiManager.HUD.Init(HUD.Mode.Dungeon);

        GameController.Instance.PlayerComponent.Avatar.ThrowableModelGuid.AddObserver(OnThrowableModleGuidChanged);
		
		EnterNextPhase ();
	}

	// Normal entry points
	public void TriggerPhaseNextGoal()
	{
		EnterPhase(TutorialPhase.Goal);
	}

	public void TriggerPhaseThrowableIntro()
	{
		EnterPhase(TutorialPhase.Throwable);
	}

	public void TriggerPhaseChestIntro()
	{
		EnterPhase(TutorialPhase.Chest);
	}

	public void TriggerPhaseFinalStretch()
	{
		EnterPhase(TutorialPhase.DestroySpire);
	}

	// Shortcut phases ... when the user takes the default path
	public void SkipThrowablePhase()
	{
		if (canDoThrowablePhase)
		{
			canDoThrowablePhase = false;
			ExitPhase(TutorialPhase.Throwable);				
			Analytics.LogTutorial (TutorialAnalyticSteps.GearSkip);
		}
	}

	/// <summary>
	/// Uses up the chest flag. The exit applies only if Chest is current, and only the first skip
	/// is logged.
	/// </summary>
	public void SkipChestPhase()
	{
		if (canDoChestPhase)
		{
			canDoChestPhase = false;
			ExitPhase(TutorialPhase.Chest);
			Analytics.LogTutorial (TutorialAnalyticSteps.ChestSkip);
		}
	}

	private void ReportThrowablePickedUp()
	{
		if (canDoThrowablePhase)
		{
			canDoThrowablePhase = false;
			EnterPhase(TutorialPhase.ThrowablePickedUp);
		}
	}

	private void ReportChestOpened()
	{
		// Does not check the flag, so the opened event is logged whenever the chest POI is
		// removed, even after a skip.
		canDoChestPhase = false;
		ExitPhase(TutorialPhase.Chest);
		Analytics.LogTutorial (TutorialAnalyticSteps.ChestOpened);
	}

	// Invocable wrapper method
	private void StartPhasePOI()
	{
		EnterPhase(TutorialPhase.Poi);
	}

	/// <summary>
	/// With no tween running, it re-anchors the box if needed and slides the text in at once. While
	/// a tween runs, the re-anchor and slide-in are joined into one delegate and queued on the box
	/// to run after it. Example: EnterPhase right after ExitPhase finds the move-out tween active,
	/// so the new text waits for it.
	/// </summary>
	private void MoveInBox(string text, UIWidget.Pivot anchor, UIWidget.Pivot direction, float tweenTime)
	{
		if (popupDialogueBox == null)
		{
			Debug.LogError("NULL popup dialogue box", this);
			return;
		}

		if (!popupDialogueBox.HasActiveTween)
		{
			if (popupDialogueBox.CurrentAnchor != anchor)
			{
				if (anchor == UIWidget.Pivot.TopLeft)
				{
					popupDialogueBox.SetAnchor(UIWidget.Pivot.TopLeft, 0, 0, horizontalRelativeOffset, topVerticalRelativeOffset);
				}
				else if (anchor == UIWidget.Pivot.Left)
				{
					popupDialogueBox.SetAnchor(UIWidget.Pivot.Left, 0, 0, horizontalRelativeOffset, 0);
				}
                else if (anchor == UIWidget.Pivot.BottomLeft)
                {
                    popupDialogueBox.SetAnchor(UIWidget.Pivot.BottomLeft, 0, 0, horizontalRelativeOffset, bottomRelativeVerticalOffset);
                }
                else
                {
                    Debug.LogError("Unknown Anchor to set popup dialouge box", this);
                }
			}

			popupDialogueBox.MoveIn(text, direction, tweenTime);
		}
		else
		{
			// Adding a lambda to a null delegate with += is valid and yields that lambda alone.
			Action action = null;

			if (popupDialogueBox.CurrentAnchor != anchor)
			{
				if (anchor == UIWidget.Pivot.TopLeft)
				{
					action += () =>
					{
						popupDialogueBox.SetAnchor(UIWidget.Pivot.TopLeft, 0, 0, horizontalRelativeOffset, topVerticalRelativeOffset);
					};
				}
				else if (anchor == UIWidget.Pivot.Left)
				{
					action += () =>
					{
						popupDialogueBox.SetAnchor(UIWidget.Pivot.Left, 0, 0, horizontalRelativeOffset, 0);
					};
				}
                else if (anchor == UIWidget.Pivot.BottomLeft)
                {
                    action += () =>
                    {
                        popupDialogueBox.SetAnchor(UIWidget.Pivot.BottomLeft, 0, 0, horizontalRelativeOffset, bottomRelativeVerticalOffset);
                    };
                }
                else
                {
                    Debug.LogError("Unknown Anchor to set popup dialouge box", this);
                }
			}

			action += () =>
			{
				popupDialogueBox.MoveIn(text, direction, tweenTime);
			};

			popupDialogueBox.AddCallback(action);
		}
	}

	private void MoveOutBox(UIWidget.Pivot direction, float tweenTime)
	{
		if (popupDialogueBox == null)
		{
			Debug.LogError("NULL popup dialogue box", this);
			return;
		}

		if (!popupDialogueBox.HasActiveTween)
		{
			popupDialogueBox.MoveOut(direction, tweenTime);
		}
		else
		{
			// Queued so the move-out starts only after the running tween ends.
			Action action = () =>
			{
				popupDialogueBox.MoveOut(direction, tweenTime);;
			};

			popupDialogueBox.AddCallback(action);
		}
	}

	private UISprite SpawnArrow(Transform target, Vector3 extents, Vector3? customOrigin = null)
	{
		if (string.IsNullOrEmpty(arrowSpriteName))
		{
			Debug.LogError("arrow sprite name isn't set in tutorial dungeon manager", this);
			return null;
		}
		
		if (nguiAtlas == null)
		{
			Debug.LogError("ngui atlas is null in tutorial dungeon manager", this);
			return null;
		}

		UISprite arrow = NGUITools.AddSprite(uiManager.gameObject, nguiAtlas, arrowSpriteName);
		arrow.transform.parent = target;

		Vector3 origin = customOrigin.HasValue ? customOrigin.Value : arrow.cachedTransform.position;
		Vector3 arrowVector = Vector3.Normalize(target.position - origin);
		float angleBetween = Vector2.Angle(Vector2.up, arrowVector);
		if (arrowVector.x < 0)
		{
			angleBetween *= -1;
		}

		Vector3 extentsVector = Vector3.Scale(arrowVector, extents);
		Vector3 bounceVector = arrowVector * bounceDistance;
		Vector3 rendezvous = target.position;

		Vector3 arrowTo = rendezvous - extentsVector;
		Vector3 arrowFrom = arrowTo - bounceVector;

		arrow.cachedTransform.Rotate(0, 0, -angleBetween);
		arrow.cachedTransform.localPosition = arrowFrom;
		TweenPosition tween = TweenPosition.Begin(arrow.gameObject, bounceLoopTime, arrowTo);
		tween.method = UITweener.Method.EaseInOut;
		tween.style = UITweener.Style.PingPong;

		currentArrows.Add(arrow.gameObject);
        

		return arrow;
	}

	/// <summary>
	/// Destroys each arrow and empties the list; an empty list does nothing.
	/// </summary>
	private void DestroyCurrentArrows()
	{
		for(int i = 0; i < currentArrows.Count; i++ )
		{
			NGUITools.Destroy(currentArrows[i]);
			currentArrows[i] = null;
		}

		currentArrows.Clear();
	}
	
	private void DestroyCurrentPopup()
	{
		if(popupDialogueBox == null)
		{
			return;
		}

		// Clearing the field after destroying makes a second call return early.
		NGUITools.Destroy(popupDialogueBox.gameObject);
		popupDialogueBox = null;
	}

	// These are for Juiciness. Add whatever you'd like, but it will reset to start when this tut is closed (so back to normal size)
	private void ScaleGameObject(GameObject go, Vector3 scale)
	{
		// Starts a 0.25 s ease-in ping-pong scale tween on every widget under go, go itself
		// included. Each tween is recorded so DestroyCurrentTween can put the widget back.
		UIWidget[] widgetsInGo = go.GetComponentsInChildren<UIWidget>();

		foreach(UIWidget widget in widgetsInGo)
		{
			TweenScale tween = TweenScale.Begin(widget.gameObject, .25f, scale);
			tween.method = UITweener.Method.EaseIn;
			tween.style = UITweener.Style.PingPong;

			currentTweens.Add(tween);
		}
	}

	private void DestroyCurrentTween()
	{
		// Destroyed tween components compare equal to null and are skipped. Scale tweens are set
		// back to their from value, other tweens are reset to the beginning, and then the tween
		// component is removed.
		foreach(UITweener tween in currentTweens)
		{
			if(tween == null)
			{
				continue;
			}

			if(tween is TweenScale)
			{
				TweenScale scale = (TweenScale)tween;
				scale.value = scale.from;
			}
			else
			{
				tween.ResetToBeginning();
			}

			Destroy(tween);
		}

		currentTweens.Clear();
	}
}
