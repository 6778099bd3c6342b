/*
 * Runs a scripted, phase-by-phase tutorial for a dungeon: it shows a popup text box, pulses HUD
 * widgets to draw attention to them, and logs each step to analytics. Phases advance in one of
 * four ways: the popup's button, the gacha pull HUD's events, five-second timers started with
 * Invoke, or game events such as goal changes, POI spawns and removals, and the avatar picking up
 * a throwable. The class keeps one static instance, set in OnEnable. KickoffTutorial must run
 * after that, because it calls SetupTutorial, which creates the popup that every later phase uses.
 * EnterPhase always closes the current phase through ExitPhase(phase) before opening the next, so
 * the cleanup for each phase lives in that method.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

[System.Obsolete]
public class TutorialDungeonManager : MonoBehaviour {

    /// <summary>
    /// The order of the members matters: EnterNextPhase adds one to the current value, so Intro_1
    /// leads to Intro_2, then GachaPull, Intro_3, GachaHud and Movement. Reordering or inserting
    /// members changes that chain.
    /// </summary>
    public enum TutorialPhase {
        Intro_1,         // Intro 1
        Intro_2,         // Intro 2
        GachaPull,       // Hero Gacha Pull (New Hero)
        Intro_3,

        GachaHud,        // Show Gacha Hud Tutorial Phase

        Movement,        // Movement Phase
        Goal,            // Show the next goal
        Poi,             // Show the next goals Poi
        PreCombat,       // Prior to first combat, the action button is pointed out
        PostCombat,      // After first combat the action button and crafting panel are pointed out, tut phase is exited after 5 seconds

        Throwable,
        ThrowablePickedUp,
        Chest,
        SpecialAttack,
        FinalStretch,
        DestroySpire,
        Talk,
        ReachTheEnd,

        Finish,
        None,
    }

    // Unity objects
    [SerializeField] private PopupDialogueBox popupBoxPrefab;
    /// <summary>
    /// Together with arrowSpriteName, this is read only by SpawnArrow, which refuses to build a
    /// sprite if either is missing.
    /// </summary>
    [SerializeField] private UIAtlas nguiAtlas;
    [SerializeField] private string arrowSpriteName;

    // References to NGUI manager hud ui objects
    private NGUIManager uiManager;

    /// <summary>
    /// These three paths are looked up with FindChild relative to the HUD root; if a path stops
    /// matching the hierarchy, the highlight for that phase is skipped and an error is logged.
    /// </summary>
    private readonly string actionButtonPath = "DepthOffset/Anchor Bottom Right/Action Button/Action Background";
    private readonly string abilityButtonPath = "DepthOffset/Anchor Bottom Right/Ability Bar/[1] Ability Button/Button (Background)";
    private readonly string activeGoalPanelPath = "DepthOffset/Anchor Top Center/Active Goal Panel/[2] Current Goal/Title";

    // Tutorial setup
    private static TutorialDungeonManager instance = null;
    /// <summary>
    /// The popup is created by SetupTutorial as a child of the UI manager and destroyed in the
    /// Finish phase. While it is null, MoveInBox and MoveOutBox only log an error.
    /// </summary>
    private PopupDialogueBox popupDialogueBox;
    /// <summary>
    /// Tracks sprites made by SpawnArrow so DestroyCurrentArrows can remove them all when a phase
    /// exits.
    /// </summary>
    private List<GameObject> currentArrows = new List<GameObject>();
    /// <summary>
    /// Tracks every scale tween started by ScaleGameObject so DestroyCurrentTween can put widgets
    /// back to their starting scale when a phase exits.
    /// </summary>
    private List<UITweener> currentTweens = new List<UITweener>();
    /// <summary>
    /// None means no phase is showing. ExitPhase sets it to None before entering any new phase, and
    /// EnterPhase skips the exit step while it is None.
    /// </summary>
    private TutorialPhase currentPhase = TutorialDungeonManager.TutorialPhase.None;
    /// <summary>
    /// These two flags are one-shot switches. Once the player skips a phase, or does what the phase
    /// teaches, the flag is cleared, and that phase's skip or report path does nothing again.
    /// </summary>
    private bool canDoThrowablePhase = true;
    private bool canDoChestPhase = true;
    /// <summary>
    /// These ids are filled in the order POIs arrive, as AddPOI assigns them. A value of 0 means no
    /// POI has been assigned to that slot yet.
    /// </summary>
    private int poiIntroCombat = 0;
    private int poiPrincess = 0;
    private int poiChest = 0;
    private int poiExit = 0;
    private int poiSpire = 0;
    /// <summary>
    /// Goal callbacks are ignored until SetupTutorial has run, so goal events that arrive before
    /// the popup exists cannot enter a phase.
    /// </summary>
    private bool isTutorialSetup = false;
    /// <summary>
    /// Holds the interaction state from the previous frame, so Update reacts only on the frame the
    /// state changes.
    /// </summary>
    private bool wasInteracting = false;
    /// <summary>
    /// Holds the camera's culling mask from Awake. Awake then sets the mask to 0 to hide the world,
    /// and the Movement phase puts this mask back.
    /// </summary>
    private int cachedMainCameraMask;
    private GachaPullVisualizerHUD gachaPullHud;

    // Tutorial Positioning
    private const float horizontalRelativeOffset = 0.05f;
    /// <summary>
    /// These offsets are passed to SetAnchor as relative values, so they are fractions of the
    /// anchor space and not pixels.
    /// </summary>
    private const float topVerticalRelativeOffset = 0.13f;
    private const float bottomRelativeVerticalOffset = 0.09f;

    //-------
    // Const
    //-------

    // Direcition Arrow
    private const float combatPopupTime = 5f;
    /// <summary>
    /// bounceDistance is how far, in units, an arrow from SpawnArrow travels on each bounce;
    /// bounceLoopTime is the duration of one leg of that ping-pong tween.
    /// </summary>
    private const float bounceDistance = 125f;
    private const float bounceLoopTime = 0.65f;
    /// <summary>
    /// Every popup slide in or out uses this duration.
    /// </summary>
    private const float moveTweenTime = 0.5f;

    /// <summary>
    /// A culling mask of 0 hides every layer from the main camera. Nothing in the world renders
    /// until the Movement phase restores the cached mask.
    /// </summary>
    private void Awake() {
        cachedMainCameraMask = Camera.main.cullingMask;
        Camera.main.cullingMask = 0;
    }

    /// <summary>
    /// This relies on the static instance that OnEnable assigns. Setup must come before start,
    /// because StartTutorial and every phase use the popup that SetupTutorial creates.
    /// </summary>
    public static void KickoffTutorial(NGUIManager uiManager) {
        instance.SetupTutorial( uiManager );
        instance.StartTutorial();
    }

    /// <summary>
    /// Each enable resets all tutorial state, so a re-enabled component starts over from phase None
    /// with no POI ids recorded.
    /// </summary>
    private void OnEnable() {
        isTutorialSetup = false;

        poiIntroCombat = 0;
        poiPrincess = 0;
        poiChest = 0;
        poiExit = 0;
        poiSpire = 0;
        currentPhase = TutorialDungeonManager.TutorialPhase.None;
        canDoThrowablePhase = true;
        canDoChestPhase = true;

        // The handlers below are removed again in OnDisable. Adding them here and removing them
        // there keeps exactly one subscription per enable.
        instance = this;
        GameController.Instance.WorldGoalController.ActiveGoal.AddObserver( this.OnActiveGoalChanged );
        GameController.Instance.WorldGoalController.ActiveGoalProgressUpdated += this.OnActiveGoalUpdated;
        GameController.Instance.Game.ServerEvents.POIAdded += this.AddPOI;
        GameController.Instance.Game.ServerEvents.POIRemoved += this.RemovePOI;
    }

    private void OnDisable() {
        isTutorialSetup = false;

        GameController.Instance.WorldGoalController.ActiveGoal.RemoveObserver( this.OnActiveGoalChanged );
        GameController.Instance.WorldGoalController.ActiveGoalProgressUpdated -= this.OnActiveGoalUpdated;
        // The throwable observer is added only in GachePullFinished, so it is removed here only
        // when a player component exists to remove it from.
        if( GameController.Instance.PlayerComponent != null ) {
            ((Item)GameController.Instance.PlayerComponent.Avatar).ThrowableModelGuid.RemoveObserver( OnThrowableModleGuidChanged );
        }
        GameController.Instance.Game.ServerEvents.POIAdded -= this.AddPOI;
        GameController.Instance.Game.ServerEvents.POIRemoved -= this.RemovePOI;

        // Stops any pending timed ExitPhase or StartPhasePOI call, so a timer cannot fire after
        // the component is disabled.
        this.CancelInvoke();
    }
        
    /// <summary>
    /// Before KickoffTutorial runs, uiManager is null and nothing happens. After that, the popup is
    /// hidden while the player is interacting and shown again when the interaction ends.
    /// </summary>
    private void Update() {
        if( uiManager == null ) {
            return;
        }

        // The popup reacts only to a change: hide when the state goes from false to true, show
        // when it goes from true to false. This leaves any other enable or disable calls alone on
        // the frames between.
        if( popupDialogueBox && ( !wasInteracting && InteractionStateController.IsInteracting ) ) {
            popupDialogueBox.SetPanelEnabled( false );
        }   
       else if( popupDialogueBox && ( wasInteracting && !InteractionStateController.IsInteracting ) ) {
            popupDialogueBox.SetPanelEnabled( true );
        }  

        wasInteracting = InteractionStateController.IsInteracting;
    }
       

    /// <summary>
    /// The popup is created hidden, anchored bottom-left and sized for four lines. StartTutorial
    /// then enables it, and the first MoveInBox moves it to the top-left anchor.
    /// </summary>
    private void SetupTutorial( NGUIManager uiManager ) {
        this.uiManager = uiManager;

        // Spawn panel
        popupDialogueBox = NGUITools.AddChild( this.uiManager.gameObject, popupBoxPrefab.gameObject ).GetComponent<PopupDialogueBox>();
        popupDialogueBox.SetPanelEnabled( false );
        // SetPanelDepth is given -1 and SetPanelAlpha is given 1.
        popupDialogueBox.SetPanelDepth( -1 );
        popupDialogueBox.SetPanelAlpha( 1f );
        popupDialogueBox.SetButtonActive( false );
        popupDialogueBox.SetText( string.Empty );
        popupDialogueBox.SetAnchor( UIWidget.Pivot.BottomLeft, 0, 0, horizontalRelativeOffset, topVerticalRelativeOffset );
        popupDialogueBox.SetHeightByNumLines( 4 );

        isTutorialSetup = true;
    }
        
    /// <summary>
    /// Each new POI id fills the first empty slot, in this order: intro combat, chest, spire,
    /// princess, exit. For example, the third POI to arrive becomes poiSpire. A sixth POI only logs
    /// an error. This mapping depends entirely on the order in which the server sends POIs.
    /// </summary>
    private void AddPOI( int poiId, float[] position, POIType type ) {
        if( poiIntroCombat == 0 ) {
            poiIntroCombat = poiId;
        }
        else if( poiChest == 0 ) {
            poiChest = poiId;
        }
        else if( poiSpire == 0 ) {
            poiSpire = poiId;
        }
        else if( poiPrincess == 0 ) {
            poiPrincess = poiId;
        }
        else if( poiExit == 0 ) {
            poiExit = poiId;
        } else {
            Debug.LogError( "Unexpected POI has spawned", this );
        }
    }

    /// <summary>
    /// Removing the chest POI counts as opening the chest, and removing the exit POI finishes the
    /// tutorial. Removals of other POIs are ignored.
    /// </summary>
    private void RemovePOI( int poiId ) {
        if( poiId == poiChest ) {
            ReportChestOpened();
        } else if( poiId == poiExit ) {
            EnterPhase( TutorialPhase.Finish );
        }
    }

    private void OnActiveGoalChanged( WorldGoalController controller ) {
        if( !isTutorialSetup ) {
            return;
        }

        // The method returns if the controller, its ActiveGoal or the current goal value is null.
        if( controller == null || controller.ActiveGoal == null || controller.ActiveGoal.Value == null ) {
            return;
        }

        // The new goal's name chooses the phase: the kill-enemies goal leads to PreCombat, the
        // quota counter to DestroySpire, and the talk goal to Talk.
        switch( controller.ActiveGoal.Value.Name ) {
            case "WORLDGOAL_GOAL_KILL_ENEMIES":
                EnterPhase( TutorialPhase.PreCombat );
                return;
            case "WORLDGOAL_QUOTA_COUNTER":
                EnterPhase( TutorialPhase.DestroySpire );
                return;
            case "WORLDGOAL_GOAL_TALK":
                EnterPhase( TutorialPhase.Talk );
                return;
        }
        // If the new goal matched no phase, the previous goal is checked. Leaving the kill-enemies
        // goal for any goal not listed above enters PostCombat.
        if( controller.ActiveGoal.LastValue == null ) {
            return;
        }
        switch( controller.ActiveGoal.LastValue.Name ) {
            case "WORLDGOAL_GOAL_KILL_ENEMIES":
                EnterPhase( TutorialPhase.PostCombat );
                return;
        }
    }

    /// <summary>
    /// This handler listens for progress on the active goal rather than a goal change. Any progress
    /// on the talk goal moves the tutorial to ReachTheEnd.
    /// </summary>
    private void OnActiveGoalUpdated( WorldGoalInfo goal ) {
        if( !isTutorialSetup ) {
            return;
        }
      
        switch( goal.Name ) {
            case "WORLDGOAL_GOAL_TALK":
                EnterPhase( TutorialPhase.ReachTheEnd );
                return;
        }
    }

    /// <summary>
    /// The observer is called with the avatar item whenever its throwable model guid changes. Only
    /// a non-zero guid, meaning an item is held, counts as a pickup.
    /// </summary>
    private void OnThrowableModleGuidChanged( Item item ) {
        if( item.ThrowableModelGuid.Value != 0 ) { // When the bottle isn't caried, the modelGuid is empty and 0 != 0 == false
            ReportThrowablePickedUp();
        }
    }

    //-----------------------------------
    // TUTORIAL PHASE FLOW CONTROL LOGIC
    //-----------------------------------  

    private void StartTutorial() {
        // The panel is enabled and made fully opaque before Intro_1 slides the text in.
        popupDialogueBox.SetPanelAlpha( 1f );
        popupDialogueBox.SetPanelEnabled( true );
        popupDialogueBox.SetButtonActive( false );
        EnterPhase( TutorialPhase.Intro_1 );
    }

    /// <summary>
    /// Enters a phase in three steps: close the current phase, record the new one, and then run
    /// that phase's setup. Phases with a timer set Invoke for five seconds, after which they exit
    /// on their own. Phases without a timer stay until an outside event or a later EnterPhase
    /// replaces them.
    /// </summary>
    public void EnterPhase( TutorialPhase phase ) {
        // The exit runs before currentPhase changes, so ExitPhase's check that the phase matches
        // succeeds and that phase's tweens, arrows and timers are cleared.
        if( currentPhase != TutorialPhase.None ) {
            ExitPhase( currentPhase );
        }

        currentPhase = phase;
        switch( phase ) {
            case TutorialPhase.Intro_1:
                // The intro phases turn on the popup button and route it to EnterNextPhase, so the
                // player advances by pressing it.
                popupDialogueBox.SetButtonActive( true );
                popupDialogueBox.SetButtonCallback( EnterNextPhase );
                MoveInBox( PriroRex.String( "UI_Tutorial_Intro_1" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                // Intro_1 pushes the gacha pull HUD. Intro_2 and GachaPull then use the
                // gachaPullHud reference that this call stores.
                SpawnGachaPull();
                Analytics.LogTutorial(TutorialAnalyticSteps.Intro_1);
                break;

            case TutorialPhase.Intro_2:
                popupDialogueBox.SetButtonActive( true );
                popupDialogueBox.SetButtonCallback( EnterNextPhase );
                MoveInBox( PriroRex.String( "UI_Tutorial_Intro_2" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                SpawnGachaPullCrystal();
                Analytics.LogTutorial(TutorialAnalyticSteps.Intro_2);
                break;

            case TutorialPhase.GachaPull:
                // The tutorial advances when the hero fanfare completes. Intro_3 removes this
                // handler again, so later fanfares do not advance the tutorial.
                gachaPullHud.Visualizer.OnHeroFanfareComplete += EnterNextPhase;
                gachaPullHud.GoToNextHero();
                Analytics.LogTutorial(TutorialAnalyticSteps.GachaPull);
                break;

            case TutorialPhase.Intro_3:
                gachaPullHud.Visualizer.OnHeroFanfareComplete -= EnterNextPhase;

                // From Intro_3 onward the box is sized for three lines instead of the four set in
                // SetupTutorial.
                popupDialogueBox.SetHeightByNumLines( 3 );
                popupDialogueBox.SetButtonActive( true );
                popupDialogueBox.SetButtonCallback( EnterNextPhase );
                MoveInBox( PriroRex.String( "UI_Tutorial_Intro_3" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                Analytics.LogTutorial(TutorialAnalyticSteps.Intro_3);
                break;

            case TutorialPhase.GachaHud:
                UIPanel panel = gachaPullHud.gameObject.GetComponent<UIPanel>();
                // The gacha HUD's panel fades to alpha 1. This phase has no timer and no button of
                // its own; GachePullFinished advances from it when the HUD reports it is returning
                // to the game.
                TweenAlpha.Begin( panel.gameObject, moveTweenTime, 1f );
                Analytics.LogTutorial(TutorialAnalyticSteps.GachaPullHUD);
                break;

            case TutorialPhase.Movement:
                // The world becomes visible again and input is unpaused, so the player can move.
                Camera.main.cullingMask = cachedMainCameraMask;
                GameController.Instance.InputController.SetPaused( false );
                MoveInBox( PriroRex.String( "UI_TutorialMovement" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                Analytics.LogTutorial(TutorialAnalyticSteps.Movement);
                break;

            case TutorialPhase.Goal:
                MoveInBox( PriroRex.String( "UI_TUTORIAL_GOAL" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                SpawnArrowToGoalPanel();
                Analytics.LogTutorial(TutorialAnalyticSteps.Goal);
                // After five seconds, StartPhasePOI replaces Goal with Poi. Goal's exit step calls
                // CancelInvoke, which clears any other pending timer.
                Invoke( "StartPhasePOI", combatPopupTime );
                break;

            case TutorialPhase.Poi:
                MoveInBox( PriroRex.String( "UI_TutorialPoi" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                SpawnArrowToGoalPOI();
                Analytics.LogTutorial(TutorialAnalyticSteps.Poi);
                // Timed phases exit through the parameterless ExitPhase, which only closes the
                // phase if it is still current. If another phase has replaced it, the timer does
                // nothing.
                Invoke( "ExitPhase", combatPopupTime );
                break;

            case TutorialPhase.PreCombat:
                MoveInBox( PriroRex.String( "UI_Tutorial_BattlePre" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                Analytics.LogTutorial(TutorialAnalyticSteps.PreCombat);
                SpawnArrowToActionButton();
                Invoke( "ExitPhase", combatPopupTime );
                break;

            case TutorialPhase.PostCombat:
                MoveInBox( PriroRex.String( "UI_Tutorial_BattlePost" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                Analytics.LogTutorial(TutorialAnalyticSteps.PostCombat);
                Invoke( "ExitPhase", combatPopupTime );
                break;

            case TutorialPhase.Throwable:
                MoveInBox( PriroRex.String( "UI_Tutorial_ThrowableIntro" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                Analytics.LogTutorial(TutorialAnalyticSteps.Throwable);
                break;

            case TutorialPhase.ThrowablePickedUp:
                MoveInBox( PriroRex.String( "UI_Tutorial_ThrowablePickedUp" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                Analytics.LogTutorial(TutorialAnalyticSteps.ThrowablePickedUp);
                SpawnArrowToActionButton();
                Invoke( "ExitPhase", combatPopupTime );
                break;

            case TutorialPhase.Chest:
                MoveInBox( PriroRex.String( "UI_Tutorial_ChestIntro" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                Analytics.LogTutorial(TutorialAnalyticSteps.Chest);
                Invoke( "ExitPhase", combatPopupTime );
                break;

            case TutorialPhase.SpecialAttack:
                MoveInBox( PriroRex.String( "UI_Tutorial_SPECIALATTACK" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                SpawnArrowToAbilityButton();
                Analytics.LogTutorial(TutorialAnalyticSteps.SpecialAttack);
                Invoke( "ExitPhase", combatPopupTime );
                break;

            case TutorialPhase.FinalStretch:
                MoveInBox( PriroRex.String( "UI_Tutorial_FINALSTRETCH" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                Analytics.LogTutorial(TutorialAnalyticSteps.FinalStretch);
                Invoke( "ExitPhase", combatPopupTime );
                break;

            case TutorialPhase.DestroySpire:
                MoveInBox( PriroRex.String( "UI_Tutorial_Spire" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                Analytics.LogTutorial(TutorialAnalyticSteps.DestroySpire);
                break;

            case TutorialPhase.Talk:
                MoveInBox( PriroRex.String( "UI_TutorialTalk" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                SpawnArrowToActionButton();
                Analytics.LogTutorial(TutorialAnalyticSteps.Talk);
                break;

            case TutorialPhase.ReachTheEnd:
                MoveInBox( PriroRex.String( "UI_Tutorial_ExitPortal" ), UIWidget.Pivot.TopLeft, UIWidget.Pivot.Left, moveTweenTime );
                Analytics.LogTutorial(TutorialAnalyticSteps.ReachTheEnd);
                break;

            // Once the popup is destroyed, later MoveInBox and MoveOutBox calls only log an error.
            case TutorialPhase.Finish:
                Analytics.LogTutorial(TutorialAnalyticSteps.Finish);
                DestroyCurrentPopup();
                break;

            // A value with no case, such as None or an out-of-range result of EnterNextPhase,
            // leaves the tutorial with no current phase.
            default:
                currentPhase = TutorialPhase.None;
                break;
        }
    }

    /// <summary>
    /// The next phase is worked out from the current value before EnterPhase resets it. If the
    /// current phase is None, None + 1 is not a declared member, so the default case applies.
    /// </summary>
    private void EnterNextPhase() {
        EnterPhase( currentPhase + 1 );
    }

    // No-args exit method for use with Invoke and other delegates that need no parameters
    private void ExitPhase() {
        // This exists for Invoke, which calls a method by name with no arguments. It closes
        // whatever phase is current when the timer fires.
        ExitPhase( currentPhase );
    }

    // Main method to exit phases. All phases need to be added to this method
    // for proper transition out of tutorial
    public void ExitPhase( TutorialPhase phase ) {
        // A request to exit a phase that is not current is ignored. This keeps skip and report
        // calls for an inactive phase from closing the one on screen.
        if( currentPhase != phase ) {
            return;
        }
        // currentPhase is cleared before the cleanup, so the phase counts as exited even if a
        // later step fails.
        currentPhase = TutorialPhase.None;

        // The box slides out for every phase, including phases that have no case below.
        MoveOutBox( UIWidget.Pivot.Left, moveTweenTime );

        // Each case undoes what EnterPhase set up for that phase: the button callback, the pulsing
        // tweens, the arrows and the pending timers. A phase added to EnterPhase needs a matching
        // case here if it creates any of these.
        switch( phase ) {
            case TutorialPhase.Intro_1:
            case TutorialPhase.Intro_2:
            case TutorialPhase.GachaPull:
            case TutorialPhase.Intro_3:
                popupDialogueBox.SetButtonCallback( null );
                break;

            case TutorialPhase.GachaHud:
                popupDialogueBox.SetButtonCallback( null );
                popupDialogueBox.SetButtonActive( false );
                break;

            // Goal pulses the goal panel and has a StartPhasePOI timer pending, so both are
            // cleared here.
            case TutorialPhase.Goal:
                DestroyCurrentTween();
                DestroyCurrentArrows();
                CancelInvoke();
                break;

            case TutorialPhase.Poi:
                DestroyCurrentTween();
                DestroyCurrentArrows();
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
                DestroyCurrentArrows();
                CancelInvoke();
                break;

            case TutorialPhase.Chest:
                CancelInvoke();
                break;

            case TutorialPhase.SpecialAttack:
                DestroyCurrentTween();
                DestroyCurrentArrows();
                CancelInvoke();
                break;

            case TutorialPhase.FinalStretch:
                CancelInvoke();
                break;

            // Talk pulses the action button but sets no timer, so there is no CancelInvoke here.
            case TutorialPhase.Talk:
                DestroyCurrentTween();
                DestroyCurrentArrows();
                break;
        }
    }

    // Extra tutorial arrows
    private void SpawnArrowToGoalPanel() {
        // No arrow sprite is created. The goal title and its child widgets pulse at 1.5 times
        // their scale until the phase exits.
        Transform goalPanelTransform = this.uiManager.HUD.transform.FindChild( activeGoalPanelPath );
        if( goalPanelTransform == null ) {
            Debug.LogError( "Error: Could not find Goal Panel in hud with path from hud: " + activeGoalPanelPath );
            return;
        }
        ScaleGameObject( goalPanelTransform.gameObject, Vector3.one * 1.5f );
    }

    private void SpawnArrowToGoalPOI() {
        // This looks up the first POI recorded by AddPOI and pulses it at twice its scale. If no
        // POI has arrived yet, the id passed is 0.
        IdiotArrow goalPOIArrow = GameController.Instance.PlayerComponent.POIController.GetPOI( poiIntroCombat );
        ScaleGameObject( goalPOIArrow.transform.gameObject, Vector3.one * 2f );
    }

    private void SpawnArrowToActionButton() {
        Transform actionButtonTransform = this.uiManager.HUD.transform.FindChild( actionButtonPath );
        if( actionButtonTransform == null ) {
            Debug.LogError( "Error: Could not find Action Button in hud with path from hud: " + actionButtonPath );
            return;
        }
        // The path leads to the button's background, so its parent is scaled. This pulses the
        // whole action button, including all widgets under it.
        ScaleGameObject( actionButtonTransform.parent.gameObject, Vector3.one * 1.5f );
    }

    private void SpawnArrowToAbilityButton() {
        Transform abilityButtonTransform = this.uiManager.HUD.transform.FindChild( abilityButtonPath );
        if( abilityButtonTransform == null ) {
            // If the ability button is missing, the popup also slides out, ahead of the phase's
            // five-second timed exit.
            popupDialogueBox.MoveOut( UIWidget.Pivot.Left, moveTweenTime, null );
            Debug.LogError( "Error: Could not find Ability Button in hud with path from hud: " + abilityButtonPath );
            return;
        }
        ScaleGameObject( abilityButtonTransform.gameObject, Vector3.one * 1.5f );
    }


    //-----
    // UI
    //----- 

    void SpawnGachaPull() {
        // The menu returned here is stored in gachaPullHud, which Intro_2, GachaPull, Intro_3 and
        // GachaHud all depend on.
        gachaPullHud = GameController.Instance.UIManager.PushMenu<GachaPullVisualizerHUD>( true );
        gachaPullHud.InitForTutorial();
        gachaPullHud.ReturningToGame += GachePullFinished;
    }

    void SpawnGachaPullCrystal() {
        // This requires the user to already own at least one hero. It builds a one-entry pull
        // result that marks the first hero as added and hands it to the gacha HUD.
        int heroId = GameController.Instance.UserInformation.Heroes[0].HeroDefinitionId;
        Dictionary<int, CondensedGachaPullResult> tutorialPullResult;
        tutorialPullResult = new Dictionary<int, CondensedGachaPullResult> { { heroId, new CondensedGachaPullResult{ heroAdded = true } } };
        gachaPullHud.TutorialPartTwo( tutorialPullResult );
    }

    void GachePullFinished( GachaPullVisualizerHUD gachaHUD ) {

        // The handler removes itself, so it runs only once per subscription.
        gachaHUD.ReturningToGame -= GachePullFinished;
        Analytics.LogTutorial(TutorialAnalyticSteps.GachaSkipped);

        // The dungeon HUD is shown and set up before the next phase starts, so that phase's
        // highlights can find their HUD widgets.
        uiManager.HUD.Visible = true;
        uiManager.HUD.Init( HUD.Mode.Dungeon );
        ((Item)GameController.Instance.PlayerComponent.Avatar).ThrowableModelGuid.AddObserver( OnThrowableModleGuidChanged );
        // This advances from whatever phase is current. When the current phase is GachaHud, the
        // next one is Movement.
        EnterNextPhase();
    }

    //---------------
    // Public Methods
    //---------------        
    public void TriggerPhaseNextGoal() {
        // These triggers let outside code start individual phases directly. Each goes through
        // EnterPhase, so the current phase is closed first.
        EnterPhase( TutorialPhase.Goal );
    }
    public void TriggerPhaseThrowableIntro() {
        EnterPhase( TutorialPhase.Throwable );
    }
    public void TriggerPhaseChestIntro() {
        EnterPhase( TutorialPhase.Chest );
    }
    public void TriggerPhaseSpecialAttack() {
        EnterPhase( TutorialPhase.SpecialAttack );
    }
    public void TriggerPhaseFinalStretch() {
        EnterPhase( TutorialPhase.FinalStretch );
    }
    /// <summary>
    /// The first call clears the flag and closes the phase only if Throwable is on screen. A later
    /// pickup no longer opens ThrowablePickedUp.
    /// </summary>
    public void SkipThrowablePhase() {
        if( !canDoThrowablePhase ) {
            return;
        }

        canDoThrowablePhase = false;
        ExitPhase( TutorialPhase.Throwable );
        Analytics.LogTutorial(TutorialAnalyticSteps.ThrowableSkipped);
    }
    /// <summary>
    /// This works like SkipThrowablePhase, but for the chest. ExitPhase does nothing unless Chest
    /// is current.
    /// </summary>
    public void SkipChestPhase() {
        if( !canDoChestPhase ) {
            return;
        }

        canDoChestPhase = false;
        ExitPhase( TutorialPhase.Chest );
        Analytics.LogTutorial(TutorialAnalyticSteps.ChestSkipped);
    }

    //--------------
    // Phase Events
    //--------------
    private void ReportThrowablePickedUp() {
        // Only the first pickup while the throwable flag is still set shows ThrowablePickedUp. A
        // skip clears the flag beforehand and suppresses it.
        if( canDoThrowablePhase ) {
            canDoThrowablePhase = false;
            EnterPhase( TutorialPhase.ThrowablePickedUp );
        }
    }

    private void ReportChestOpened() {
        // Unlike the skip path, this clears the flag and logs the event on every call, whether or
        // not the Chest phase is showing.
        canDoChestPhase = false;
        ExitPhase( TutorialPhase.Chest );
        Analytics.LogTutorial(TutorialAnalyticSteps.ChestOpened);
    }

    /// <summary>
    /// This has no parameters, so Invoke can call it by name from the Goal phase's timer.
    /// </summary>
    private void StartPhasePOI() {
        EnterPhase( TutorialPhase.Poi );
    }

    //------------------
    // Helper Functions
    //------------------
    // To accomidate for events that occur while the popup box is tweening,
    // use MoveInBox in favor of PopupDialouageBox.MoveIn
    private void MoveInBox( string text, UIWidget.Pivot anchor, UIWidget.Pivot direction, float tweenTime ) {
        // If the popup is missing, the method logs an error and does nothing.
        if( popupDialogueBox == null ) {
            Debug.LogError( "NULL popup dialogue box" , this );
            return;
        }

        // When no tween is running, the anchor is applied and the box slides in at once. For
        // example, the first call after SetupTutorial finds the box anchored BottomLeft and moves
        // it to TopLeft before sliding in.
        if( !popupDialogueBox.HasActiveTween ) {
            if( popupDialogueBox.CurrentAnchor != anchor ) {
                if( anchor == UIWidget.Pivot.TopLeft ) {
                    popupDialogueBox.SetAnchor( UIWidget.Pivot.TopLeft, 0f, 0f, horizontalRelativeOffset, topVerticalRelativeOffset );
                }
                else if( anchor == UIWidget.Pivot.Left ) {
                    popupDialogueBox.SetAnchor( UIWidget.Pivot.Left, 0f, 0f, horizontalRelativeOffset, 0f );
                }
                else if( anchor == UIWidget.Pivot.BottomLeft ) {
                    popupDialogueBox.SetAnchor( UIWidget.Pivot.BottomLeft, 0f, 0f, horizontalRelativeOffset, bottomRelativeVerticalOffset );
                }
                else {
                    Debug.LogError( "Unknown Anchor to set popup dialouge box", this );
                }
            }

            // The callback passed to MoveIn is null, so nothing runs after the slide finishes.
            popupDialogueBox.MoveIn( text, direction, tweenTime, null );
            return;
        }

        // Create callbacks
        System.Action callback = null;

        // While a tween runs, the anchor change and the slide-in are added to one delegate and
        // handed to the box's AddCallback instead of running now. This is the usual case just
        // after ExitPhase starts a slide-out.
        if( popupDialogueBox.CurrentAnchor != anchor ) {
            if( anchor == UIWidget.Pivot.TopLeft ) {
                callback += () => popupDialogueBox.SetAnchor( UIWidget.Pivot.TopLeft, 0f, 0f, horizontalRelativeOffset, topVerticalRelativeOffset );
            }
            else if( anchor == UIWidget.Pivot.Left ) {
                callback += () => popupDialogueBox.SetAnchor( UIWidget.Pivot.Left, 0f, 0f, horizontalRelativeOffset, 0f );
            }
            else if( anchor == UIWidget.Pivot.BottomLeft ) {
                callback += () => popupDialogueBox.SetAnchor( UIWidget.Pivot.BottomLeft, 0f, 0f, horizontalRelativeOffset, bottomRelativeVerticalOffset );
            }
            else {
                Debug.LogError( "Unknown Anchor to set popup dialouge box", this );
            }
        }

        // Multicast delegates run in the order they were added, so the anchor change added above
        // always runs before this slide-in.
        callback += () => popupDialogueBox.MoveIn( text, direction, tweenTime, null );

        // Add callbacks
        popupDialogueBox.AddCallback( callback );
    }

    /// <summary>
    /// Works like MoveInBox: slide out at once if the box is idle; otherwise hand the slide-out to
    /// AddCallback so it does not interrupt a running tween.
    /// </summary>
    private void MoveOutBox( UIWidget.Pivot direction, float tweenTime ) {
        if( popupDialogueBox == null ) {
            Debug.LogError( "NULL popup dialogue box" , this );
            return;
        }

        if( !popupDialogueBox.HasActiveTween ) {
            popupDialogueBox.MoveOut( direction, tweenTime, null );
            return;
        }

        System.Action callback = () => popupDialogueBox.MoveOut( direction, tweenTime, null );
        popupDialogueBox.AddCallback( callback );
    }


    /// <summary>
    /// Creates an arrow sprite under the target. The sprite points along the line from the origin
    /// to the target and bounces between a point just outside the target's extents and a point
    /// bounceDistance further back. It returns null if the sprite name or atlas is missing.
    /// </summary>
    private UISprite SpawnArrow( Transform target, Vector3 extents, Vector3? customOrigin = null ) {
        if( string.IsNullOrEmpty( arrowSpriteName ) ) {
            Debug.LogError( "arrow sprite name isn't set in tutorial dungeon manager", this );
            return null;
        }

        if( nguiAtlas == null ) {
            Debug.LogError( "ngui atlas is null in tutorial dungeon manager", this );
            return null;
        }

        UISprite spawnArrow = NGUITools.AddSprite( this.uiManager.gameObject, nguiAtlas, arrowSpriteName );
        spawnArrow.transform.parent = target;

        // If no origin is given, the sprite's own position is used as the origin after it has been
        // re-parented.
        Vector3 origin = customOrigin.HasValue ? customOrigin.Value : spawnArrow.cachedTransform.position;
        Vector3 startVec = Vector3.Normalize( target.position - origin );
        // Vector2.Angle returns an unsigned angle from 0 to 180 degrees from up. The sign is
        // flipped when the direction points left, so the rotation below turns the sprite the
        // correct way.
        float angle = Vector2.Angle( Vector2.up, startVec );
        if( startVec.x < 0 ) {
            angle *= -1;
        }

        // Scaling the direction by the extents gives how far the target's edge lies along that
        // direction. For example, a direction of (0,1,0) with extents (100,50,0) gives (0,50,0).
        Vector3 intersectionVec = Vector3.Scale( startVec, extents );
        Vector3 offsetVec = startVec * bounceDistance;
        Vector3 targetPosition = target.position;
        // onePos sits at the target's edge and twoPos lies 125 units further back. In the example
        // above, with the target at the origin, onePos is (0,-50,0) and twoPos is (0,-175,0).
        Vector3 onePos = targetPosition - intersectionVec;
        Vector3 twoPos = onePos - offsetVec;

        spawnArrow.cachedTransform.Rotate( 0, 0, -angle );
        spawnArrow.cachedTransform.localPosition = twoPos;
        // TweenPosition.Begin starts from the current local position, so with PingPong the arrow
        // moves between twoPos and onePos every 0.65 seconds.
        TweenPosition tween = TweenPosition.Begin( spawnArrow.gameObject, bounceLoopTime, onePos );
        tween.method = UITweener.Method.EaseInOut;
        tween.style = UITweener.Style.PingPong;

        // The sprite is recorded so DestroyCurrentArrows removes it when the phase exits.
        currentArrows.Add( spawnArrow.gameObject );
        return spawnArrow;
    }

    private void DestroyCurrentArrows() {
        for( int i = 0; i < currentArrows.Count; i++ ) {
            NGUITools.Destroy( currentArrows[i] );
            // Each entry is set to null before the list is cleared.
            currentArrows[i] = null;
        }        
        currentArrows.Clear();
    }

    /// <summary>
    /// This can be called more than once: after the first call the field is null and the method
    /// returns early.
    /// </summary>
    private void DestroyCurrentPopup() {
        if( popupDialogueBox == null ) {
            return;
        }

        // Destroying the game object removes the whole popup. The field is then cleared, which the
        // null checks in MoveInBox and MoveOutBox rely on.
        NGUITools.Destroy( popupDialogueBox.gameObject );
        popupDialogueBox = null;
    }

    /// <summary>
    /// Every UIWidget under the object, including the object itself, gets its own 0.25 second
    /// ping-pong scale tween toward the given scale. Calling this twice on the same object adds new
    /// tweens to the list instead of replacing the old ones.
    /// </summary>
    private void ScaleGameObject( GameObject go, Vector3 scale ) {
        UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
        foreach( UIWidget widget in widgets ) {
            // TweenScale.Begin records the widget's current scale as its starting value.
            // DestroyCurrentTween uses that value to return the widget to its normal size.
            TweenScale tw = TweenScale.Begin( widget.gameObject, 0.25f, scale );
            tw.method = UITweener.Method.EaseIn;
            tw.style = UITweener.Style.PingPong;
            currentTweens.Add( tw );
        }
    }

    /// <summary>
    /// Entries whose tween has already been destroyed are skipped. Scale tweens are snapped back to
    /// their starting scale, and other tweens are reset to their beginning before the component is
    /// removed.
    /// </summary>
    private void DestroyCurrentTween() {
        foreach( UITweener tween in currentTweens ) {
            if( tween == null ) {
                continue;
            }

            // Setting value to from restores the widget's original scale right away. Destroying
            // the tween mid-pulse without this would leave the widget partly enlarged.
            if( tween is TweenScale ) {
                var scale = tween as TweenScale;
                scale.value = scale.from;
            }
            else {
                tween.ResetToBeginning();
            }

            // Only the tween component is destroyed; the widget and its game object stay.
            Destroy( tween );
        }

        currentTweens.Clear();
    }
}
