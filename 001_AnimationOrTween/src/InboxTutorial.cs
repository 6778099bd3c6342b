/*
 * Walks a new player through the inbox as a small state machine driven by UI events. The server's
 * inbox status starts it, pushing the inbox panel ends the first step, closing an item popup ends
 * the second, and an empty menu stack ends the third. Each step pushes a tutorial popup, disables
 * most buttons and attaches an arrow to the one control the player should press.
 * CompleteCurrentStep tears down the finished step and advances currentStep, then
 * HandleCurrentStep runs the new step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Common;

public class InboxTutorial : Tutorial {
	private enum TutorialStep {
		ToInboxStep,
		InInboxStep,
		CloseMenuStep,
		Complete
	}

	/// <summary>
	/// Read by HandleCurrentStep and CompleteCurrentStep; only InboxUpdate and CompleteCurrentStep
	/// change it.
	/// </summary>
	private TutorialStep currentStep;
	/// <summary>
	/// Set in OnPanelOpened; the InInbox, CloseMenu and Complete steps read it, so the inbox panel
	/// must have been pushed before they run.
	/// </summary>
	private InboxPanel inboxPanel;

	public override void Run ()
	{
		// The handler removes itself on the first status it receives, so the tutorial decides only
		// once whether to run.
		GameController.Instance.Game.ServerEvents.InboxStatusReceived += InboxUpdate;
	}

	void OnDisable() {
		if(inboxPanel != null) {
			inboxPanel.OnMessageListReady -= OnMessageListReady;
		}
	}

	public void InboxUpdate(long count, long unreadCount, List<int> messageTypes)
	{
		GameController.Instance.Game.ServerEvents.InboxStatusReceived -= InboxUpdate;
		// Runs only if the inbox holds at least one message and a reward type is among them;
		// otherwise it cleans up without showing any step.
		if(count <= 0 || !messageTypes.Contains((int)InboxMessageTypeEnum.Reward)) {
			Debug.Log ("Early out for inbox tutorial. Either there are no messages (count = "+count+") or the list of message types does not contain InboxMessageTypeEnum.Reward.");
			Cleanup ();
			return;
		}

		// Hooked before the first step so the inbox panel opening is caught; OnPanelOpened unhooks
		// it again.
		uiManager.OnPanelPushed += OnPanelOpened;
		currentStep = TutorialStep.ToInboxStep;
		HandleCurrentStep();
	}
	
	private void HandleCurrentStep() {
		switch(currentStep) {
		case TutorialStep.ToInboxStep:
			DoStepToInbox();
			break;
		case TutorialStep.InInboxStep:
			DoStepInInbox();
			break;
		case TutorialStep.CloseMenuStep:
			DoStepCloseMenu();
			break;
		case TutorialStep.Complete:
			DoStepComplete();
			break;
		}
	}
	
	
	/// <summary>
	/// Each case destroys the finished step's arrow and moves its popup text out before advancing;
	/// Complete has no case of its own.
	/// </summary>
	private void CompleteCurrentStep() { 
		switch(currentStep) {
		case TutorialStep.ToInboxStep:
			NGUITools.Destroy(this.tutorialArrow);
			MoveOutPopupText();
			uiManager.EnableTutorialInputBlocker(false);
			currentStep = TutorialStep.InInboxStep;
			break;
		case TutorialStep.InInboxStep:
			NGUITools.Destroy(this.tutorialArrow);
			MoveOutPopupText();
			currentStep = TutorialStep.CloseMenuStep;
			break;
		case TutorialStep.CloseMenuStep:
			NGUITools.Destroy(this.tutorialArrow);
			// Unhooked here because item popup closes drive only the InInbox step.
			inboxPanel.itemPopupClosed -= CompleteCurrentStep;
			MoveOutPopupText();
			currentStep = TutorialStep.Complete;
			break;
		}
		HandleCurrentStep();
	}
	
	void HandlePopupOnClose()
	{
		// Arrows are created inactive and shown here once the step's popup closes.
		if (tutorialArrow != null) {
			tutorialArrow.SetActive(true);
		}
	}

	private void DoStepToInbox() {
		TutorialFullscreenPopup popup = uiManager.PushMenu<TutorialFullscreenPopup> (false);
		popup.Init(PriroRex.String("INBOXTUTORIAL_OPENINBOXPANEL"));
		popup.OnClose += HandlePopupOnClose;

		// Prevent users from opening the inbox and stoking the orange fresh mail button
		uiManager.EnableTutorialInputBlocker (true);
		EnableHudButtons (false);

		// Add and init arrow
		UISprite inboxButtonSprite = uiManager.HUD.inboxButton.GetComponent<UISprite> ();

		this.tutorialArrow = NGUITools.AddChild (uiManager.HUD.inboxButton, TutorialManager.Instance.TutorialArrowPrefab);
		TutorialArrow sc = this.tutorialArrow.GetComponent<TutorialArrow> ();
		// Offset by half the inbox button sprite's width along x.
		sc.Init (TutorialArrow.PointDirection.Right, new Vector2 (-inboxButtonSprite.width * 0.5f, 0));
		tutorialArrow.SetActive(false);

		Analytics.LogTutorial (TutorialAnalyticSteps.InboxPrecursorViewed);
	}
	
	private void DoStepInInbox() {
		TutorialFullscreenPopup popup = uiManager.PushMenu<TutorialFullscreenPopup> (false);
		popup.Init (PriroRex.String ("INBOXTUTORIAL_OPENMESSAGE"));
		inboxPanel.OnMessageListReady += OnMessageListReady;
		inboxPanel.OnInboxMessageCollected += OnMessageCollected;
		// Closing an item popup advances from InInbox to CloseMenu.
		inboxPanel.itemPopupClosed += CompleteCurrentStep;
		Analytics.LogTutorial (TutorialAnalyticSteps.InboxContentsViewed);
	}

	private void DoStepCloseMenu() {
		TutorialFullscreenPopup popup = uiManager.PushMenu<TutorialFullscreenPopup> (false);
		popup.Init (PriroRex.String("INBOXTUTORIAL_CLOSESTORE"));
		popup.OnClose += HandlePopupOnClose;

		// Disable messages for now. We just want the user to look at them.
		// They can pick them up later.
		UIButton[] buttons = inboxPanel.GetComponentsInChildren<UIButton> (true);
		// Every inbox button, inactive ones included, is disabled, then the back button alone is
		// re-enabled.
		for (int i = 0; i < buttons.Length; ++i) {
			buttons[i].isEnabled = false;
		}

		inboxPanel.backButton.GetComponent<UIButton> ().isEnabled = true;

		// Add and init arrow
		UISprite backButtonSprite = inboxPanel.backButton.GetComponent<UISprite> ();

		this.tutorialArrow = NGUITools.AddChild (inboxPanel.backButton, TutorialManager.Instance.TutorialArrowPrefab);
		TutorialArrow sc = this.tutorialArrow.GetComponent<TutorialArrow> ();
		sc.Init (TutorialArrow.PointDirection.Left, new Vector2 (backButtonSprite.width * 0.5f, 0));
		tutorialArrow.SetActive(false);

		// Completion waits for the menu stack to empty rather than for the back button press
		// itself.
		uiManager.MenuStackIsEmpty += WaitForVisibleHUD;
		Analytics.LogTutorial (TutorialAnalyticSteps.InboxContentsCollected);
	}

	private void DoStepComplete() {
		EnableHudButtons (true);
		EnableInboxButtons (true);
		Analytics.LogTutorial (TutorialAnalyticSteps.InboxCompleted);
		Cleanup ();
	}

	// Make sure all menus are gone, since the transition between panels/menus isn't instant
	private void WaitForVisibleHUD() {
		// Unhooked first so later empty-stack events don't advance the tutorial again.
		uiManager.MenuStackIsEmpty -= WaitForVisibleHUD;
		CompleteCurrentStep();
	}

	public void OnOpenMenu(bool opened) {
		if (opened) {
			CompleteCurrentStep();
		}
	}

	public void OnPanelOpened(NGPanel panel) {
		if (panel is InboxPanel) {
			// Only the first InboxPanel pushed is kept; the handler unhooks itself so later pushes
			// are ignored.
			inboxPanel = panel as InboxPanel;
			OnOpenInbox();
			uiManager.OnPanelPushed -= OnPanelOpened;
		}
	}

	public void OnMessageListReady() {
		// One-shot, so the accept-all arrow is added only for the first message list.
		inboxPanel.OnMessageListReady -= OnMessageListReady;

		// Disable all buttons besides the accept all button if it is present
		EnableInboxButtons (false);
		// Re-enabled after the blanket disable, leaving accept-all as the one usable inbox button.
		inboxPanel.acceptAllButton.isEnabled = true;

		GameObject acceptAllButtonObject = inboxPanel.acceptAllButton.gameObject;
		UISprite acceptAllButtonSprite = acceptAllButtonObject.GetComponent<UISprite> ();

		// Create and add the arrow
		this.tutorialArrow = NGUITools.AddChild (acceptAllButtonObject, 
		                                         TutorialManager.Instance.TutorialArrowPrefab);

		TutorialArrow sc = this.tutorialArrow.GetComponent<TutorialArrow> ();
		sc.Init (TutorialArrow.PointDirection.Left, new Vector2 (-acceptAllButtonSprite.width * 0.5f, 0));
		tutorialArrow.SetActive(false);
	}

	public void OnMessageCollected() {
		inboxPanel.OnInboxMessageCollected -= OnMessageCollected;
		MoveOutPopupText();
	}

	public void OnOpenInbox() {
		// Moves ToInbox into InInbox, then disables the inbox's buttons until OnMessageListReady
		// turns accept-all back on.
		CompleteCurrentStep();
		EnableInboxButtons(false);
	}

	private void EnableHudButtons(bool enabled) {
		UIButton[] hudButtons = uiManager.HUD.GetComponentsInChildren<UIButton> (true);

		for(int i = 0; i < hudButtons.Length; ++i) {
			hudButtons[i].isEnabled = enabled;
		}
		
		// When disabling, the inbox button is switched back on so the player can still open the
		// inbox.
		if(!enabled) {
			uiManager.HUD.inboxButton.GetComponent<UIButton> ().isEnabled = !enabled;
		}
	}

	private void EnableInboxButtons(bool enabled) {
		UIButton[] buttons = inboxPanel.GetComponentsInChildren<UIButton> (true);
		for (int i = 0; i < buttons.Length; ++i) {
			buttons[i].isEnabled = enabled;
		}
	}
}
