/*
 * Runs a guided deck tutorial as a small step machine: the player opens hero management, drags a
 * hero into the leader slot, drags one into a support slot, then closes the panel. UI events
 * (panel pushed, item dropped, popup closed, menu stack emptied) call CompleteCurrentStep, which
 * tears down the current step's arrow and listeners and moves currentStep on. HandleCurrentStep
 * then runs the setup for the new step. The final step re-enables buttons, lifts the input blocker
 * and calls Cleanup.
 */
using Photon.MmoDemo.Common;
using UnityEngine;

public class DeckTutorialBasic : Tutorial
{
    /// <summary>
    /// Set to the first step by StartTutorial; after that only CompleteCurrentStep and the
    /// no-draggable-hero skip in HandlePopupOnClose change it.
    /// </summary>
    private TutorialStep currentStep;

    private enum TutorialStep : int
    {
        ToHeroManagement,
        SetLead,
        SetSupport,
        CloseHeroManagement,
        Complete
    }

    public DeckTutorialBasic()
    {

    }

    // this gets run after the improved tower tutorial
    public override void Run()
    {
        // Does nothing while a menu or message box is open. If there is no HUD yet, the start is
        // deferred to the next WorldEntered event.
        if (GameController.Instance.UIManager.MenuActive == false && GameController.Instance.UIManager.MessageBoxActive == false)
        {
            if (GameController.Instance.UIManager.HUD != null)
            {
                StartTutorial();
            }
            else
            {
                GameController.Instance.Game.ServerEvents.WorldEntered += WaitForHUD;
            }
        }
    }

    private void StartTutorial()
    {
        // Subscribed before the first step runs so that opening the team panel can be detected.
        uiManager.OnPanelPushed += OnPanelOpened;

        currentStep = TutorialStep.ToHeroManagement;
        HandleCurrentStep();
    }

    private void WaitForHUD(bool returningFromEvent)
    {
        // Unsubscribes first so later WorldEntered events do not start the tutorial again.
        GameController.Instance.Game.ServerEvents.WorldEntered -= WaitForHUD;
        StartTutorial();
    }

    public void OnPanelOpened(NGPanel panel)
    {
        // Only the team panel counts, and only during the first step, so later pushes of that
        // panel do nothing.
        if (panel is HeroDeckTeamPanel && currentStep == TutorialStep.ToHeroManagement)
        {
            Analytics.LogTutorial(TutorialAnalyticSteps.DECK_TUTORIAL_BASIC_MENU_OPENED);
            CompleteCurrentStep();
        }
    }

    public void OnOpenMenu(bool opened)
    {
        if (opened == true)
        {
            CompleteCurrentStep();
        }
    }

    private void OnMenuStackEmpty()
    {
        // Removed before advancing so the handler fires only once, for the close step.
        uiManager.MenuStackIsEmpty -= OnMenuStackEmpty;
        CompleteCurrentStep();
    }

    private void HandleOnDropped(bool newContainer)
    {
        // Drops that do not land in a new container leave the step unchanged.
        if (!newContainer)
        {
            return;
        }

        if (currentStep == TutorialStep.SetLead)
        {
            Analytics.LogTutorial(TutorialAnalyticSteps.DECK_TUTORIAL_BASIC_FIRST_HERO_SET);
            CompleteCurrentStep();
        }
        else if (currentStep == TutorialStep.SetSupport)
        {
            Analytics.LogTutorial(TutorialAnalyticSteps.DECK_TUTORIAL_BASIC_SECOND_HERO_SET);
            CompleteCurrentStep();
        }
    }

    private void HandlePopupOnClose()
    {
        // For the two drag steps, closing the popup aims the arrow with a tween from the draggable
        // hero to the leader or support slot chosen by the current step.
        if (currentStep == TutorialStep.SetLead || currentStep == TutorialStep.SetSupport)
        {
            var teamPanel = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();

            var tutorialItem = teamPanel.TutorialDropItem;
            
            // we can't do the tutorial without a hero that's draggable
            if (tutorialItem == null)
            {
                Debug.LogError("no tutorial drop item!  User doesn't have enough heroes?  Attempting to just skip this tutorial...");
                Analytics.LogTutorial(TutorialAnalyticSteps.DECK_TUTORIAL_BASIC_CANT_START_NO_HEROES);
                // skip to the back button
                currentStep = TutorialStep.CloseHeroManagement;
                HandleCurrentStep();
                // Returning here skips the activation below, because the close step creates its
                // own visible arrow.
                return;
            }
            var dragObject = tutorialItem.gameObject;
            var tutorialSlot = currentStep == TutorialStep.SetLead ? teamPanel.TutorialDropSlotLead : teamPanel.TutorialDropSlotSupport;

            var arrow = tutorialArrow.GetComponent<TutorialArrow>();
            arrow.InitWithPosTween(TutorialArrow.PointDirection.Up, dragObject, tutorialSlot, Vector2.zero, Vector2.zero);
        }

        // In the first step this reveals the arrow on the heroes button, which
        // DoStepToHeroManagement created hidden.
        if (tutorialArrow != null)
        {
            tutorialArrow.SetActive(true);
        }
    }

    /// <summary>
    /// Each case destroys the arrow of the step being left before HandleCurrentStep creates the one
    /// for the next step.
    /// </summary>
    private void CompleteCurrentStep()
    {
        switch (currentStep)
        {
            case TutorialStep.ToHeroManagement:
                NGUITools.Destroy(tutorialArrow);
                currentStep = TutorialStep.SetLead;
                break;
            case TutorialStep.SetLead:
                NGUITools.Destroy(tutorialArrow);
                var panelLead = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();
                // Reopens the support slots locked in DoStepSetLead and removes the drop listener.
                // DoStepSetSupport subscribes again, and a second subscription would run
                // HandleOnDropped twice per drop.
                panelLead.SetSupportSlotsEnabled(true);
                panelLead.TutorialDropItem.OnDropped -= HandleOnDropped;
                panelLead.ResetTutorialDropItem();

                currentStep = TutorialStep.SetSupport;
                break;
            case TutorialStep.SetSupport:
                NGUITools.Destroy(tutorialArrow);
                var panelSupport = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();
                // Reopens the leader slot locked in DoStepSetSupport.
                panelSupport.SetLeaderSlotEnabled(true);
                panelSupport.TutorialDropItem.OnDropped -= HandleOnDropped;
                currentStep = TutorialStep.CloseHeroManagement;
                break;
            case TutorialStep.CloseHeroManagement:
                NGUITools.Destroy(tutorialArrow);
                
                currentStep = TutorialStep.Complete;
                break;
        }

        HandleCurrentStep();
    }

    private void HandleCurrentStep()
    {
        switch (currentStep)
        {
            case TutorialStep.ToHeroManagement:
                DoStepToHeroManagement();
                break;
            case TutorialStep.SetLead:
                DoStepSetLead();
                break;
            case TutorialStep.SetSupport:
                DoStepSetSupport();
                break;
            case TutorialStep.CloseHeroManagement:
                DoStepCloseHeroManagement();
                break;
            case TutorialStep.Complete:
                DoStepComplete();
                break;
        }
    }

    private void DoStepToHeroManagement()
    {
        var popup = uiManager.PushMenu<TutorialFullscreenPopup>(false);
        popup.Init(PriroRex.String("DECK_TUTORIAL_BASIC_TOHEROMANAGEMENT"));
        popup.OnClose += HandlePopupOnClose;

        // Input is blocked and every HUD button except the heroes button is disabled, so the
        // arrowed button is the only way forward.
        uiManager.EnableTutorialInputBlocker(true);
        EnableHudButtons(false);

        tutorialArrow = NGUITools.AddChild(uiManager.HUD.heroesButton, TutorialManager.Instance.TutorialArrowPrefab) as GameObject;

        var arrow = tutorialArrow.GetComponent<TutorialArrow>();
        arrow.Init(TutorialArrow.PointDirection.Right, Vector2.zero);
        tutorialArrow.SetActive(false);  // wait for popup to close to turn on arrow

        Analytics.LogTutorial(TutorialAnalyticSteps.DECK_TUTORIAL_BASIC_STARTED);
    }

    private void DoStepSetLead()
    {
        var popup = uiManager.PushMenu<TutorialFullscreenPopup>(false);
        popup.Init(PriroRex.String("DECK_TUTORIAL_BASIC_MOVEHEROLEAD"));

        // Leaves only the draggable hero enabled on the team panel.
        EnableHeroDeckTeamPanelButtons(false);
        var panel = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();

        if (panel.TutorialDropItem == null)
        {
            Debug.LogError("tutorial drop item is null -- does the player not have at least two heroes?");
        }
        else
        {
            panel.TutorialDropItem.OnDropped += HandleOnDropped;
            // The slots are only locked while a drop can unlock them again; a skipped step leaves them open.
            panel.SetSupportSlotsEnabled(false);
        }

        // The arrow lives under the drag-and-drop root and gets its target only in
        // HandlePopupOnClose.
        tutorialArrow = NGUITools.AddChild(UIDragDropRoot.root.gameObject, TutorialManager.Instance.TutorialArrowPrefab) as GameObject;
        tutorialArrow.SetActive(false); // wait for popup to close to turn on arrow
    }

    /// <summary>
    /// Same setup as the lead step, except the leader slot is locked so the drop can only land in a
    /// support slot.
    /// </summary>
    private void DoStepSetSupport()
    {
        var popup = uiManager.PushMenu<TutorialFullscreenPopup>(false);
        popup.Init(PriroRex.String("DECK_TUTORIAL_BASIC_MOVEHEROSUPPORT"));

        var panel = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();

        EnableHeroDeckTeamPanelButtons(false);
        if (panel.TutorialDropItem == null)
        {
            Debug.LogError("tutorial drop item is null -- does the player not have at least two heroes?");
        }
        else
        {
            panel.TutorialDropItem.OnDropped += HandleOnDropped;
            panel.SetLeaderSlotEnabled(false);
        }

        tutorialArrow = NGUITools.AddChild(UIDragDropRoot.root.gameObject, TutorialManager.Instance.TutorialArrowPrefab) as GameObject;
        tutorialArrow.SetActive(false); // wait for popup to close to turn on arrow
    }

    private void DoStepCloseHeroManagement()
    {
        var panel = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();

        var dragObj = panel.TutorialDropItem;
        if (dragObj != null)
        {
            // The draggable hero is disabled and the back button enabled, and the step ends when
            // the UI manager reports an empty menu stack.
            dragObj.GetComponent<UIButton>().isEnabled = false;
        }

        panel.backButton.GetComponent<UIButton>().isEnabled = true;
        uiManager.MenuStackIsEmpty += OnMenuStackEmpty;

        // Unlike the earlier steps, this arrow is left active because no popup is shown first.
        tutorialArrow = NGUITools.AddChild(panel.backButton, TutorialManager.Instance.TutorialArrowPrefab) as GameObject;
        var arrow = tutorialArrow.GetComponent<TutorialArrow>();
        arrow.Init(TutorialArrow.PointDirection.Left, Vector2.zero);
    }

    private void DoStepComplete()
    {
        var popup = uiManager.GetOrCreateMenuInstance<TutorialFullscreenPopup>();
        // Detaches the close handler from the popup instance the UI manager returns, then restores
        // all buttons and input before Cleanup.
        popup.OnClose -= HandlePopupOnClose;

        EnableHeroDeckTeamPanelButtons(true);
        EnableHudButtons(true);

        uiManager.EnableTutorialInputBlocker(false);

        Analytics.LogTutorial(TutorialAnalyticSteps.DECK_TUTORIAL_BASIC_COMPLETE);
        Cleanup();
    }

    private void EnableHudButtons(bool enabled)
    {
        // The true argument includes inactive children, so buttons that are hidden right now are
        // switched as well.
        var hudButtons = uiManager.HUD.GetComponentsInChildren<UIButton>(true);
        foreach (var hb in hudButtons)
        {
            hb.isEnabled = enabled;
        }

        if (!enabled)
        {
            // we need this enabled to put up an arrow pointing to it
            var heroButton = uiManager.HUD.heroesButton.GetComponent<UIButton>();
            heroButton.isEnabled = !enabled;
        }
    }

    /// <summary>
    /// Switches every team panel button; when disabling, the draggable hero is turned back on so it
    /// can still be dragged.
    /// </summary>
    private void EnableHeroDeckTeamPanelButtons(bool enabled)
    {
        var panel = uiManager.GetOrCreateMenuInstance<HeroDeckTeamPanel>();
        var buttons = panel.GetComponentsInChildren<UIButton>(true);
        foreach (var b in buttons)
        {
            b.isEnabled = enabled;
        }

        if (!enabled)
        {
            var dragObj = panel.TutorialDropItem;
            if (dragObj != null)
            {
                dragObj.GetComponent<UIButton>().isEnabled = !enabled;
            }
        }
    }
}
