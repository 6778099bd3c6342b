/*
 * Runs the closing tutorial in three steps: a full-screen message, a FacebookConnect step, and
 * Complete, which calls Cleanup. Run starts it only when no menu or message box is up, and waits
 * for the world-entered server event if the HUD does not exist yet. Each step ends through
 * CompleteCurrentStep, triggered by the message closing, the panel's close callback or an already
 * valid session.
 */
using System;
using UnityEngine;

public class TutorialEnd : Tutorial
{
	private enum TutorialStep
	{
		ShowMessage,
		FacebookConnect,
		Complete
	}

	private TutorialStep currentStep;

	public override void Run()
	{
		if (!GameController.Instance.UIManager.MenuActive &&
			!GameController.Instance.UIManager.MessageBoxActive)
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
		currentStep = TutorialStep.ShowMessage;
		HandleCurrentStep();
	}

	private void WaitForHUD(bool returningFromEvent)
	{
		// Unsubscribes before starting, so a later world entry does not restart the tutorial.
		GameController.Instance.Game.ServerEvents.WorldEntered -= WaitForHUD;
		StartTutorial();
	}

	private void OnMessageClosed()
	{
		// Gets the same popup instance to remove this handler, so it fires once.
		TutorialFullscreenPopup messageMenu = uiManager.GetOrCreateMenuInstance<TutorialFullscreenPopup>();
		messageMenu.OnClose -= OnMessageClosed;

		CompleteCurrentStep();
	}

	/// <summary>
	/// Complete has no case here, so calling this at Complete runs DoStepComplete again.
	/// </summary>
	private void CompleteCurrentStep()
	{
		switch (currentStep)
		{
			case TutorialStep.ShowMessage:
				currentStep = TutorialStep.FacebookConnect;
				break;

			case TutorialStep.FacebookConnect:
				currentStep = TutorialStep.Complete;
				break;
		}

		HandleCurrentStep();
	}

	private void HandleCurrentStep()
	{
		switch (currentStep)
		{
			case TutorialStep.ShowMessage:
				DoStepShowMessage();
				break;

			case TutorialStep.FacebookConnect:
				DoStepFacebookConnect();
				break;

			case TutorialStep.Complete:
				DoStepComplete();
				break;
		}
	}

	private void DoStepShowMessage()
	{
		TutorialFullscreenPopup logoutMessage = uiManager.PushMenu<TutorialFullscreenPopup>(false);
		logoutMessage.Init(PriroRex.String("INBOXTUTORIAL_GOFORTH"));
		logoutMessage.OnClose += OnMessageClosed;

        Analytics.LogTutorial(TutorialAnalyticSteps.FinishMessage);
    }

	private void DoStepFacebookConnect()
	{
		if (!FacebookUtil.IsSessionValid())
		{
            Analytics.LogTutorial(TutorialAnalyticSteps.FacebookLogin);

			FacebookUpgradePanel facebookPanel = GameController.Instance.UIManager.PushMenu<FacebookUpgradePanel>(true);
			facebookPanel.InitAsTutorialMode();
			facebookPanel.SetCloseCallback(CompleteCurrentStep);
		}
		else
		{
            Analytics.LogTutorial(TutorialAnalyticSteps.FacebookAutoLogin);
            Analytics.LogTutorial(TutorialAnalyticSteps.FacebookFinish);
			CompleteCurrentStep();
		}
	}

	private void DoStepComplete()
	{
		Cleanup();
    }
}
