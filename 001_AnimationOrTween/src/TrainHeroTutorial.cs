/*
 * Guides the player through opening the hero management panel, switching to its train tab,
 * dragging a hero into the training slot, pressing the train button and closing the panel.
 * currentStep holds the position in that sequence. Each UI or server event handler calls
 * CompleteCurrentStep, which removes the current step's arrow and moves one step on.
 * HandleCurrentStep then sets up the next step's popup, arrow and event subscriptions. The
 * Complete step re-enables the panel and HUD buttons, drops the input blocker and calls Cleanup.
 */
using UnityEngine;

using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;


public class TrainHeroTutorial : Tutorial
{
    // Data structures
    private enum TutorialStep
    {
        ToHeroManagement,
        ToTrainTab,
        MoveHero,
        UseTrainButton,
        CloseHeroManagement,
        Complete,
    }
    /// <summary>
    /// Set to ToHeroManagement in StartTutorial. Only CompleteCurrentStep moves it on, and it
    /// advances one value per call.
    /// </summary>
    private TutorialStep currentStep;


    // Functions
    public override void Run()
    {
        // While a menu or message box is up, nothing is started or subscribed, so a later Run call
        // is needed to begin.
        if(GameController.Instance.UIManager.MenuActive || GameController.Instance.UIManager.MessageBoxActive)
        {
            return;
        }
        
        if (GameController.Instance.UIManager.HUD != null)
        {
            StartTutorial();
        }
        else
        {
            // The first step attaches its arrow to a HUD button and toggles HUD buttons, so
            // starting waits for the WorldEntered server event.
            GameController.Instance.Game.ServerEvents.WorldEntered += WaitForHUD;
        }
    }

    private void StartTutorial()
    {
        uiManager.OnPanelPushed += OnPanelOpened;

        // Do the first steps
        currentStep = TutorialStep.ToHeroManagement;
        HandleCurrentStep();
    }

    private void WaitForHUD(bool returningFromEvent)
    {
        // The handler unsubscribes before starting, so it fires once and a later world entry does
        // not start the tutorial again.
        GameController.Instance.Game.ServerEvents.WorldEntered -= WaitForHUD;
        StartTutorial();
    }

    public void OnPanelOpened(NGPanel panel)
    {
        // This subscription stays until DoStepComplete, so the step check makes later pushes of
        // the panel have no effect.
        if (panel is HeroDeckTeamPanel && currentStep == TutorialStep.ToHeroManagement)
        {
            CompleteCurrentStep();
        }
    }

    private void OnMenuStackEmpty()
    {
        // The handler detaches before completing. Otherwise a later empty stack would rerun the
        // Complete step.
        uiManager.MenuStackIsEmpty -= OnMenuStackEmpty;
        CompleteCurrentStep();
    }

    private void HandlePopupOnClose()
    {
        // The MoveHero arrow is created hidden with no target. Once the popup closes, it is set to
        // tween from the hero icon to the train drop slot.
        if (currentStep == TutorialStep.MoveHero && tutorialArrow != null)
        {
            HeroDeckTeamPanel heroDeckTeamPanel = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();
            GameObject start = heroDeckTeamPanel.TutorialTrainDropItem.gameObject;
            GameObject end = heroDeckTeamPanel.TutorialDropSlotTrain.gameObject;
            TutorialArrow arrow = tutorialArrow.GetComponent<TutorialArrow>();
            arrow.InitWithPosTween(
                TutorialArrow.PointDirection.Up,
                start,
                end,
                Vector2.zero,
                Vector2.zero);
        }

        // The first step and the MoveHero step create their arrows inactive behind a popup, and
        // this shows them when the popup closes.
        if (tutorialArrow != null)
        {
            tutorialArrow.SetActive(true);
        }
    }

    private void OnHeroDeckTeamPanelStateChange(HeroDeckTeamPanel.PanelState state)
    {
        // This handler is attached only during the ToTrainTab step and is detached when that step
        // completes.
        if (state == HeroDeckTeamPanel.PanelState.Train)
        {
            Analytics.LogTutorial(TutorialAnalyticSteps.TrainHeroMoveTo);
            CompleteCurrentStep();
        }
    }

    private void HandleOnDropped(bool newContainer)
    {
        // Only a drop with newContainer true counts.
        if (newContainer && currentStep == TutorialStep.MoveHero)
        {
            Analytics.LogTutorial(TutorialAnalyticSteps.TrainHeroDrag);
            CompleteCurrentStep();
        }
    }

    private void HandleLevelUpSuccess(SerializableUser userData, string heroInstanceId)
    {
        Analytics.LogTutorial(TutorialAnalyticSteps.TrainHeroPress);
        TrainHeroButtonResponseCallback();
    }

    private void HandleLevelUpFailure(ReturnCode returnCode)
    {
        // A failed level-up still logs the press and ends the step the same way a success does.
        Debug.LogWarning("Level up hero failed in TrainHeroTutorial: " + returnCode);

        Analytics.LogTutorial(TutorialAnalyticSteps.TrainHeroPress);
        TrainHeroButtonResponseCallback();
    }

    private void TrainHeroButtonResponseCallback()
    {
        // Both server handlers are detached together, so whichever reply arrives first is the only
        // one that advances.
        GameController.Instance.Game.ServerEvents.LevelUpSuccess -= HandleLevelUpSuccess;
        GameController.Instance.Game.ServerEvents.LevelUpHeroFailed -= HandleLevelUpFailure;

		// Completion is reported to the server under this class's type name as soon as the train
		// press gets a reply, before the panel is closed.
		Operations.CompleteTutorial(GetType().ToString());
        CompleteCurrentStep();
    }

    private void CompleteCurrentStep()
    {
        // Each case destroys the current arrow and moves one step on, and some also disable the
        // control just used. Complete falls to the default case, so only HandleCurrentStep runs
        // again.
        switch (currentStep)
        {
            case TutorialStep.ToHeroManagement: // send us off to the train tab
                NGUITools.Destroy(tutorialArrow);
                currentStep = TutorialStep.ToTrainTab;
                break;

            case TutorialStep.ToTrainTab:
                NGUITools.Destroy(tutorialArrow);

                HeroDeckTeamPanel heroDeckTeamPanel = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();
                // The tab is switched off and the state handler detached, so further panel state
                // changes no longer advance the tutorial.
                heroDeckTeamPanel.trainHeroesTab.isEnabled = false;
                heroDeckTeamPanel.OnStateChanged -= OnHeroDeckTeamPanelStateChange;

                currentStep = TutorialStep.MoveHero;
                break;

            case TutorialStep.MoveHero: // Move the hero
                NGUITools.Destroy(tutorialArrow);
                heroDeckTeamPanel = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();
                heroDeckTeamPanel.TutorialTrainDropItem.GetComponent<UIButton>().isEnabled = false;

                currentStep = TutorialStep.UseTrainButton;
                break;

            case TutorialStep.UseTrainButton: // train the hero
                NGUITools.Destroy(tutorialArrow);
                heroDeckTeamPanel = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();
                heroDeckTeamPanel.TutorialTrainButton.GetComponent<UIButton>().isEnabled = false;

                currentStep = TutorialStep.CloseHeroManagement;
                break;

            case TutorialStep.CloseHeroManagement: // the hero should be trained by now
                NGUITools.Destroy(tutorialArrow);
                currentStep = TutorialStep.Complete;
                break;

            default:
                break;
        }

        // The new step is set up at once. A Do method may call back into CompleteCurrentStep, as
        // DoStepToTrainTab does when the panel is already on Train, which chains two steps in one
        // call.
        HandleCurrentStep();
    }

    private void HandleCurrentStep()
    {
        switch (currentStep)
        {
            case TutorialStep.ToHeroManagement:
                DoStepToHeroManagement();
                break;
            case TutorialStep.ToTrainTab:
                DoStepToTrainTab();
                break;
            case TutorialStep.MoveHero:
                DoStepMoveHero();
                break;
            case TutorialStep.UseTrainButton:
                DoStepUseTrainButton();
                break;
            case TutorialStep.CloseHeroManagement:
                DoStepCloseHeroManagement();
                break;
            case TutorialStep.Complete:
                DoStepComplete();
                break;

            default:
                break;
        }
    }

    private void DoStepToHeroManagement()
    {
        // Show the popup box
        TutorialFullscreenPopup tutorialPopup = uiManager.PushMenu<TutorialFullscreenPopup>(false);
        tutorialPopup.Init(PriroRex.String("TRAINHEROTUTORIAL_TOHEROMANAGEMENT"));
        // HandlePopupOnClose stays attached until DoStepComplete removes it.
        tutorialPopup.OnClose += HandlePopupOnClose;

        // disable all the buttons on the HUD
        uiManager.EnableTutorialInputBlocker(true);
        // With the input blocker on and every HUD button disabled, EnableHudButtons leaves only
        // the heroes button usable.
        EnableHudButtons(false);

        // arrow
        tutorialArrow = NGUITools.AddChild(uiManager.HUD.heroesButton, TutorialManager.Instance.TutorialArrowPrefab);
        TutorialArrow arrow = tutorialArrow.GetComponent<TutorialArrow>();
        arrow.Init(TutorialArrow.PointDirection.Right, Vector2.zero);
        // The arrow stays hidden until HandlePopupOnClose shows it when the popup closes.
        tutorialArrow.SetActive(false);

        Analytics.LogTutorial(TutorialAnalyticSteps.TrainHeroIntro);
    }

    private void DoStepToTrainTab()
    {
        Analytics.LogTutorial(TutorialAnalyticSteps.TrainHeroViewIntro);

        // See if we are already selected.  If so move onto next step
        HeroDeckTeamPanel heroDeckTeamPanel = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();
        // If the panel is already on Train, no state-change event would arrive, so the step is
        // completed right away.
        if (heroDeckTeamPanel.CurrentPanelState == HeroDeckTeamPanel.PanelState.Train)
        {
            Analytics.LogTutorial(TutorialAnalyticSteps.TrainHeroMoveTo);
            CompleteCurrentStep();
            return;
        }

        // Every panel button is disabled and the train tab alone is turned back on, so it is the
        // only panel control left usable.
        EnableHeroDeckTeamPanelButtons(false);
        heroDeckTeamPanel.trainHeroesTab.isEnabled = true;
        heroDeckTeamPanel.OnStateChanged += OnHeroDeckTeamPanelStateChange;

        // arrow
        UISprite heroDeckTeamPanelButtonSprite = heroDeckTeamPanel.trainHeroesTab.GetComponent<UISprite>();
        tutorialArrow = NGUITools.AddChild(heroDeckTeamPanelButtonSprite.gameObject, TutorialManager.Instance.TutorialArrowPrefab);
        TutorialArrow arrow = tutorialArrow.GetComponent<TutorialArrow>();
        // The arrow is moved left by a fifth of the tab width. For a sprite 200 wide, it sits at x
        // = -40.
        arrow.Init(TutorialArrow.PointDirection.Left, new Vector2(-heroDeckTeamPanelButtonSprite.width * .2f, 0));
    }

    private void DoStepMoveHero()
    {
        // Show the popup box
        TutorialFullscreenPopup tutorialPopup = uiManager.PushMenu<TutorialFullscreenPopup>(false);
        tutorialPopup.Init(PriroRex.String("TRAINHEROTUTORIAL_MOVEHERO"));
        
        // Find the hero on the hero deck team panel
        HeroDeckTeamPanel heroDeckTeamPanel = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();

        // Turn the hero icon back on
        heroDeckTeamPanel.TutorialTrainDropItem.GetComponent<UIButton>().isEnabled = true;
        // HandleOnDropped is never detached, so its currentStep check keeps drops made during
        // other steps from advancing.
        heroDeckTeamPanel.TutorialTrainDropItem.OnDropped += HandleOnDropped;

        // start the arrow off hidden
        tutorialArrow = NGUITools.AddChild(UIDragDropRoot.root.gameObject, TutorialManager.Instance.TutorialArrowPrefab);
        // The arrow is parented to the drag-drop root and stays hidden until the popup closes.
        tutorialArrow.SetActive(false);
    }

    private void DoStepUseTrainButton()
    {
        HeroDeckTeamPanel heroDeckTeamPanel = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();

        // Either server reply to the train press advances the step through
        // TrainHeroButtonResponseCallback.
        GameController.Instance.Game.ServerEvents.LevelUpSuccess += HandleLevelUpSuccess;
        GameController.Instance.Game.ServerEvents.LevelUpHeroFailed += HandleLevelUpFailure;

        // arrow
        tutorialArrow = NGUITools.AddChild(heroDeckTeamPanel.TutorialTrainButton, TutorialManager.Instance.TutorialArrowPrefab);
        TutorialArrow arrow = tutorialArrow.GetComponent<TutorialArrow>();
        arrow.Init(TutorialArrow.PointDirection.Left, Vector2.zero);

        // Make sure the train button is on
        bool trainButtonEnabled = heroDeckTeamPanel.TutorialTrainButton.GetComponent<UIButton>().isEnabled;
        // A disabled train button cannot be pressed, so the step is skipped and the press is
        // logged as if it had been made.
        if (!trainButtonEnabled)
        {
            Debug.LogError("training hero button isn't enabled?", heroDeckTeamPanel.TutorialTrainButton);
            Analytics.LogTutorial(TutorialAnalyticSteps.TrainHeroPress);
            CompleteCurrentStep();
            return;
        }
    }

    private void DoStepCloseHeroManagement()
    {
        HeroDeckTeamPanel heroDeckTeamPanel = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();

        // The back button was disabled with the other panel buttons in DoStepToTrainTab, so it is
        // enabled again just for this step.
        heroDeckTeamPanel.backButton.GetComponent<UIButton>().isEnabled = true;
        // Closing the panel is detected when the menu stack empties, not by a button event.
        uiManager.MenuStackIsEmpty += OnMenuStackEmpty;

        // arrow
        tutorialArrow = NGUITools.AddChild(heroDeckTeamPanel.backButton, TutorialManager.Instance.TutorialArrowPrefab);
        TutorialArrow arrow = tutorialArrow.GetComponent<TutorialArrow>();
        arrow.Init(TutorialArrow.PointDirection.Left, Vector2.zero);
    }

    private void DoStepComplete()
    {
        // Handlers are detached and the buttons and input blocker restored before Cleanup marks
        // the tutorial inactive.
        uiManager.OnPanelPushed -= OnPanelOpened;

        TutorialFullscreenPopup tutorialPopup = uiManager.GetOrCreateMenuInstance<TutorialFullscreenPopup>();
        tutorialPopup.OnClose -= HandlePopupOnClose;

        // Reenable the rest of the buttons
        EnableHeroDeckTeamPanelButtons(true);
        EnableHudButtons(true);

        uiManager.EnableTutorialInputBlocker(false);
        Analytics.LogTutorial(TutorialAnalyticSteps.TrainHeroExitSucess);

        Cleanup();
    }


    private void EnableHudButtons(bool enabled)
    {
        // Passing true includes inactive children, so hidden HUD buttons are switched as well.
        UIButton[] buttons = uiManager.HUD.GetComponentsInChildren<UIButton>(true);
        foreach (UIButton button in buttons)
        {
            button.isEnabled = enabled;
        }

        if (!enabled)
        {
            // When disabling, the heroes button is turned back on, because the first step asks the
            // player to press it.
            uiManager.HUD.heroesButton.GetComponent<UIButton>().isEnabled = !enabled;
        }
    }

    private void EnableHeroDeckTeamPanelButtons(bool enabled)
    {
        HeroDeckTeamPanel heroDeckTeamPanel = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();

        // Passing true includes inactive children, so buttons on hidden tabs are covered too.
        UIButton[] buttons = heroDeckTeamPanel.GetComponentsInChildren<UIButton>(true);
        foreach (UIButton button in buttons)
        {
            button.isEnabled = enabled;
        }
    }
}
