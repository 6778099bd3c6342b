using System;
using Photon.MmoDemo.Client;
using UnityEngine;

/// <summary>
/// Step-driven tutorial: each DoStep method arms a callback, and that callback calls
/// CompleteCurrentStep to choose and start the next step.
/// </summary>
public class FreeSummonTutorial : Tutorial
{
	enum TutorialStep
	{
		ToSummonHeroesPanelMessage,
		DragCrystalToSlotMessage,
		PressSpeedUpButtonMessage,
		PressSummonWithRubiesButtonMessage,
		GachaPull,
		CloseSummonHeroesPanelMessage,
		Complete,
		/// <summary>
		/// Enum order is not the run order; this step is reached only from the first step, from
		/// SummonHeroButtonPressed or when the summon button can't be enabled after the speed-up
		/// hint, and leads to GachaPull.
		/// </summary>
		PressSummonNowButtonMessage,
	};

	private TutorialStep currentStep;
	private bool subscribedToSummonHeroMessage = false;
	private SummonHeroesPanel summonHeroesPanel;

	public override void Run()
	{
		// UI Manager is loaded and no dialog/panels are up
		if(!GameController.Instance.UIManager.MenuActive && !GameController.Instance.UIManager.MessageBoxActive)
		{
			// We have an instance of the HUD
			if(GameController.Instance.UIManager.HUD != null)
			{
				// We're ready to go! -- Run the first Step
				StartTutorial();
			}
			else
			{
				// Wait for it to become safe to enter the HUD
				GameController.Instance.Game.ServerEvents.WorldEntered += WaitForHUD;
			}
		}
	}

	void WaitForHUD(bool returningFromEvent) 
	{
		GameController.Instance.Game.ServerEvents.WorldEntered -= WaitForHUD;
		StartTutorial();
	}

	void StartTutorial()
	{
		// Don't complete the tutorial because of the tutorial hero check
		currentStep = TutorialStep.ToSummonHeroesPanelMessage;
		// Reset so SubscribeToSummonHeroCallback adds the summon handler again on a restart
		// instead of returning early.
		subscribedToSummonHeroMessage = false;  // careful

		// Load Step
		HandleCurrentStep();
	}

	void HandleCurrentStep()
	{
		switch( currentStep ) 
		{
		case TutorialStep.ToSummonHeroesPanelMessage:           DoStepOpenSummonHeroesPanel();  break;
		case TutorialStep.DragCrystalToSlotMessage:             DoStepDragCrystalToSlotMessage();  break;
		case TutorialStep.PressSpeedUpButtonMessage:            DoStepPressSpeedUpButtonMessage();  break;
		case TutorialStep.PressSummonWithRubiesButtonMessage:   DoStepPressSummonWithRubiesButtonMessage();  break;
		case TutorialStep.GachaPull:                            DoStepToGachaPull();  break;
		case TutorialStep.CloseSummonHeroesPanelMessage:        DoStepCloseSummonHeroesPanel();  break;
		case TutorialStep.Complete:                             DoStepComplete();  break;
		case TutorialStep.PressSummonNowButtonMessage:          DoStepPressSummonNowButtonMessage();  break;

		default:
			Debug.LogError("FreeSummonTutorial: failed to handle current step " + currentStep, this);
			break;
		}
	}

	void CompleteCurrentStep()
	{
		switch( currentStep ) 
		{
		case TutorialStep.ToSummonHeroesPanelMessage:
		{
			// Tutorial arrow spawned in DoStepOpenSummonHeroesPanel
			NGUITools.Destroy(tutorialArrow);

			// User has at least 1 crystal
			if( GameController.Instance.UserInformation.CrystalSummons[0].ItemId != 0 )
			{
				// The crystal summon timer finished while user navigated, connected or not
				if(summonHeroesPanel.IsTutorialSlotSummonTimeComplete())
				{
					currentStep = TutorialStep.PressSummonNowButtonMessage;
				}
				else
				{
					currentStep = TutorialStep.PressSpeedUpButtonMessage;
				}
			}
			else
			{
				currentStep = TutorialStep.DragCrystalToSlotMessage;	
			}
		}
			break;
			
		case TutorialStep.DragCrystalToSlotMessage:
		{
			// Tutorial arrow spawned in OnGridRepopulated
			NGUITools.Destroy(tutorialArrow);
			
			// User has drag a crystal into the slot.
			currentStep = TutorialStep.PressSpeedUpButtonMessage;
		}
			break;
			
		case TutorialStep.PressSpeedUpButtonMessage:
		{
			// Tutorial arrow spawned in DoStepPressSpeedUpButtonMessage
			NGUITools.Destroy(tutorialArrow);
			currentStep = TutorialStep.PressSummonWithRubiesButtonMessage;
		}
			break;
			
		case TutorialStep.PressSummonWithRubiesButtonMessage:
		{
			// Tutorial arrow spawned in DoStepPressSummonWithRubiesButtonMessage
			NGUITools.Destroy(tutorialArrow);
			
			// The tutorial is flagged complete on the server at the summon press, before the gacha
			// animation, so leaving mid-animation still counts as done.
			FlagTutorialAsCompleted();
			
			currentStep = TutorialStep.GachaPull;
			
		}
			break;
			
		case TutorialStep.GachaPull:
		{	
			// Undoes the OnPanelPushed subscription added by DoStepToGachaPull, so repeats of this
			// path do not stack handlers.
			uiManager.OnPanelPushed -= OnPanelPushed;
			currentStep = TutorialStep.CloseSummonHeroesPanelMessage;
		}
			break;
			
		case TutorialStep.CloseSummonHeroesPanelMessage:
		{
			// Tutorial arrow spawned in EnableCloseButton
			NGUITools.Destroy(tutorialArrow);
			
			currentStep = TutorialStep.Complete;
		}
			break;

			
		case TutorialStep.PressSummonNowButtonMessage:
		{
			// Tutorial arrow spawned in DoStepPressSummonNowButtonMessage
			NGUITools.Destroy(tutorialArrow);

			FlagTutorialAsCompleted();

			currentStep = TutorialStep.GachaPull;
		}
			break;
			
		default:
			Debug.LogError("FreeSummonTutorial: CompleteCurrentStep: unhandled step : " + currentStep, this);
			break;
		}
		
		// Run the next step
		HandleCurrentStep();
	}
	
	private void FlagTutorialAsCompleted()
	{
		Operations.CompleteTutorial(this.GetType().ToString());
	}

	#region Step Methods
	void DoStepOpenSummonHeroesPanel()
	{
		// The popup's close handler shows the arrow, which is created hidden below so it appears
		// only after the hint is dismissed.
		TutorialFullscreenPopup popup = uiManager.PushMenu<TutorialFullscreenPopup>(false);
		popup.Init(PriroRex.String("FREESUMMONTUTORIAL_OPENSTORE"));
		popup.OnClose += HandlePopupOnClose;
		
		uiManager.EnableTutorialInputBlocker(true);
		// EnableHudButtons(false) leaves the summon heroes button enabled, so it is the only HUD
		// button the player can press.
		EnableHudButtons(false);	
		
		// Create arrow
		tutorialArrow = NGUITools.AddChild(uiManager.HUD.summonHeroesButton, TutorialManager.Instance.TutorialArrowPrefab);
		TutorialArrow tutorialArrowScript = tutorialArrow.GetComponent<TutorialArrow>();
		tutorialArrowScript.Init(TutorialArrow.PointDirection.Right, Vector2.zero);
		tutorialArrow.SetActive(false);
		
		// Check next step when they open the panel
		uiManager.OnPanelPushed += OnPanelOpened;
		
		Analytics.LogTutorial(TutorialAnalyticSteps.FreeSummonTutorialOpenSummonHeroesPanelPopup);
	}

	void DoStepDragCrystalToSlotMessage()
	{
		// Check next step when they grid repopulates
		summonHeroesPanel.OnGridRepopulated += OnGridRepopulated;
	}

	void DoStepPressSpeedUpButtonMessage()
	{
		TutorialFullscreenPopup popup = uiManager.PushMenu<TutorialFullscreenPopup>(false);
		
		popup.Init(PriroRex.String("FREESUMMONTUTORIAL_PRESSSUMMONBUTTON"));
		
		// Create arrows
		GameObject summonHeroButtonObj = summonHeroesPanel.GetSummonHeroButtonObj();
		tutorialArrow = NGUITools.AddChild(summonHeroButtonObj, TutorialManager.Instance.TutorialArrowPrefab);
		TutorialArrow tutorialArrowScript = tutorialArrow.GetComponent<TutorialArrow>();
		tutorialArrowScript.Init(TutorialArrow.PointDirection.Up, Vector2.zero);
		tutorialArrow.SetActive(false);
		
		// Other conditions
		summonHeroesPanel.OnSpeedupDialogOpened += SpeedUpDialogOpened;
		// The summon handler is also armed here because the timer can run out while this step
		// shows, letting the player summon without the speed-up dialog.
		SubscribeToSummonHeroCallback();
	}
	
	void DoStepPressSummonNowButtonMessage()
	{			
		// Create arrow
		GameObject summonHeroButtonObj = summonHeroesPanel.GetSummonHeroButtonObj();
		tutorialArrow = NGUITools.AddChild(summonHeroButtonObj, TutorialManager.Instance.TutorialArrowPrefab);
		TutorialArrow tutorialArrowScript = tutorialArrow.GetComponent<TutorialArrow>();
		tutorialArrowScript.Init(TutorialArrow.PointDirection.Up, Vector2.zero);
		
		UIButton uiButton = summonHeroButtonObj.GetComponent<UIButton>();
		if( uiButton == null )
		{
			Debug.LogError("FreeSummonTutorial: failed to get UIButton component on the Summon Hero Button object " + summonHeroButtonObj, summonHeroButtonObj);
		}
		else
		{
			// The button is enabled here because SetButtonInput(false) was called when the panel
			// opened.
			uiButton.isEnabled = true;
		}
		
		// This step pushes no popup, so the arrow is shown at once instead of waiting for
		// HandlePopupOnClose.
		tutorialArrow.SetActive(true);
		
		// Other conditions
		SubscribeToSummonHeroCallback();
	}

	void DoStepPressSummonWithRubiesButtonMessage()
	{
		summonHeroesPanel.SetButtonInput(false);
		summonHeroesPanel.EnableFinishNowButton(true);

		// Create arrow
		GameObject summonHeroButtonObj = summonHeroesPanel.GetFinishNowButtonObj();
		UISprite uiButtonSprite = summonHeroButtonObj.GetComponent<UISprite>();
		tutorialArrow = NGUITools.AddChild(summonHeroButtonObj, TutorialManager.Instance.TutorialArrowPrefab);
		TutorialArrow tutorialArrowScript = tutorialArrow.GetComponent<TutorialArrow>();
		// The arrow is offset by a quarter of the button sprite width; a 200-wide sprite shifts it
		// 50 units.
		tutorialArrowScript.Init(TutorialArrow.PointDirection.Left, new Vector2(uiButtonSprite.width * 0.25f, 0.0f));
		
		// Other conditions
		SubscribeToSummonHeroCallback();
	}

	void SubscribeToSummonHeroCallback()
	{
		// Guard against adding SummonHeroButtonPressed twice, since three steps call this and
		// would otherwise complete two steps per press.
		if(subscribedToSummonHeroMessage)
			return;

		subscribedToSummonHeroMessage = true;
		summonHeroesPanel.OnSummonHero += SummonHeroButtonPressed;
	}

	void DoStepToGachaPull()
	{
		uiManager.OnPanelPushed += OnPanelPushed;
	}

	void DoStepCloseSummonHeroesPanel()
	{
		EnableCloseButton();
	}
	
	void WaitForVisibleHUD()
	{
		uiManager.MenuStackIsEmpty -= WaitForVisibleHUD;
		CompleteCurrentStep();
	}

	void DoStepComplete()
	{
		EnableHudButtons(true);
		uiManager.EnableTutorialInputBlocker(false);
		
		// Set variables back
		if(summonHeroesPanel != null)
		{
			summonHeroesPanel.SetButtonInput(true);
			summonHeroesPanel.TutorialMode = false;
		}

		// Gets an instance rather than pushing one, only to detach the close handler added in the
		// first step.
		TutorialFullscreenPopup popup = uiManager.GetOrCreateMenuInstance<TutorialFullscreenPopup>();
		popup.OnClose -= HandlePopupOnClose;
		
		Analytics.LogTutorial(TutorialAnalyticSteps.FreeSummonTutorialFinished);

		Cleanup();
	}
	#endregion
	
	#region Callbacks

	public void OnOpenMenu(bool opened)
	{
		if(opened)
		{
			CompleteCurrentStep();
		}
	}

	void OnPanelOpened(NGPanel panel)
	{
		summonHeroesPanel = panel as SummonHeroesPanel;
		
		if(summonHeroesPanel != null)
		{
			// We only want to know when the summon heroes panel gets closed
			uiManager.OnPanelPushed -= OnPanelOpened;
			
			Analytics.LogTutorial(TutorialAnalyticSteps.FreeSummonTutorialOpenedSummonHeroesPanel);
			OnOpenSummonHeroesPanel();
		}
	}

	void HandlePopupOnClose()
	{
		if(tutorialArrow != null)
		{
			tutorialArrow.SetActive(true);
		}
		
		if(currentStep == TutorialStep.PressSpeedUpButtonMessage)
		{
			// We gotta make sure they enable the button
			bool enabled = summonHeroesPanel.TryEnableSummonHeroButton(true);
			// A failed enable means the summon already happened, so the speed-up step is replaced
			// by the summon-now step.
			if(enabled != true)
			{
				// They may have connected to the internet mid-way and had their summon instantly happen! Activate the Press Summon Button message.
				Debug.LogError("TUTORIAL INCONSISTENCY ERROR: HandlePopupOnClose with step = PresSummonHeroButtonMessage but the summon hero button isn't enabled!  Did they already summon a hero?");
				NGUITools.Destroy(tutorialArrow);
				summonHeroesPanel.OnSpeedupDialogOpened -= SpeedUpDialogOpened;
				currentStep = TutorialStep.PressSummonNowButtonMessage;
				HandleCurrentStep();
				
				return;
			}
		}
	}

	void OnGridRepopulated()
	{
		// This gets called twice, once on the very first drag, and a second time when the result is returned
		
		GameObject crystalObj = summonHeroesPanel.GetTutorialCrystalPointToObj();
		// With no crystal found, the tutorial is flagged done and jumps to GachaPull so
		// CompleteCurrentStep moves on to the close-button step.
		if(crystalObj == null)
		{
			// There must've been a problem connecting to the internet, and the grid repopulated,
			// That means the crystal got destroyed!  We don't want to halt the tutorial, but it
			// does block progress.
			Debug.LogError("TUTORIAL INCONSISTENCY ERROR: couldn't find crystal in slot! current step = " + currentStep);
			
			Analytics.LogTutorial(TutorialAnalyticSteps.FreeSummonTutorialErrorNoCrystalAfterDroppingCrystalInSlot);

			// Since we're not doing anything that's going to flag this tutorial as complete, do it now.
			FlagTutorialAsCompleted();
			
			currentStep = TutorialStep.GachaPull;
			CompleteCurrentStep();
			
			return;
		}
		
		// Remove event
		summonHeroesPanel.OnGridRepopulated -= OnGridRepopulated;
		
		summonHeroesPanel.SetButtonInput(false);
		summonHeroesPanel.EnablePointToTutorialCrystal(true);

		// Create popup message
		TutorialFullscreenPopup popup = uiManager.PushMenu<TutorialFullscreenPopup>(false);
		popup.Init(PriroRex.String("FREESUMMONTUTORIAL_USECRYSTAL"));
		
		// Create arrow
		GameObject destinationObj = summonHeroesPanel.GetTutorialDropSlotObj();	
		
		DragDropCrystal crystal = crystalObj.GetComponentInChildren<DragDropCrystal>();
		UISprite crystalSprite = crystalObj.GetComponent<UISprite>();
		
		// Parented to the drag-drop root, not the crystal, because the crystal moves while dragged
		// and the arrow tweens between crystal and slot.
		tutorialArrow = NGUITools.AddChild(UIDragDropRoot.root.gameObject, TutorialManager.Instance.TutorialArrowPrefab);
		TutorialArrow tutorialArrowScript = tutorialArrow.GetComponent<TutorialArrow>();
		
		// Offset to the crystal sprite's lower-right corner; a 100 by 80 sprite gives (50, -40).
		Vector2 tutorialArrowOffset = new Vector2(crystalSprite.width * 0.5f, -crystalSprite.height * 0.5f);
		tutorialArrowScript.InitWithPosTween(TutorialArrow.PointDirection.Up, crystalObj, destinationObj, tutorialArrowOffset, Vector2.zero);
		tutorialArrow.SetActive(false);

		// Add listener		
		crystal.OnDropped += HandleOnDropped;
	}
	
	/// <summary>
	/// Not subscribed anywhere in this class.
	/// </summary>
	void OnGridRepopulatedSecondTime()
	{
		// Remove event
		summonHeroesPanel.OnGridRepopulated -= OnGridRepopulatedSecondTime;
		
		// Point to exit button
		EnableCloseButton();
	}
	
	void EnableCloseButton()
	{
		GameObject backButtonObj = summonHeroesPanel.GetBackButtonObj();
		
		tutorialArrow = NGUITools.AddChild(backButtonObj, TutorialManager.Instance.TutorialArrowPrefab);
		TutorialArrow tutorialArrowScript = tutorialArrow.GetComponent<TutorialArrow>();
		tutorialArrowScript.Init(TutorialArrow.PointDirection.Left, new Vector2(0f, 0f));
		
		// Unlock HUD button when it's time to leave
		uiManager.MenuStackIsEmpty += WaitForVisibleHUD;
		
		summonHeroesPanel.SetButtonInput(false);
		summonHeroesPanel.EnableBackButton(true);
		
		Analytics.LogTutorial(TutorialAnalyticSteps.FreeSummonTutorialOpenedCloseHeroesPanel);
	}

	void OnOpenSummonHeroesPanel()
	{
		summonHeroesPanel.SetButtonInput(false);
		summonHeroesPanel.TutorialMode = true;	// This should disable the close button
		
		CompleteCurrentStep();
	}

	void SpeedUpDialogOpened()
	{
		// Remove event
		summonHeroesPanel.OnSpeedupDialogOpened -= SpeedUpDialogOpened;
		
		Analytics.LogTutorial(TutorialAnalyticSteps.FreeSummonTutorialEnteredAlsoPopup);
		CompleteCurrentStep();
	}
	
	void SummonHeroButtonPressed()
	{
		// Remove event
		summonHeroesPanel.OnSummonHero -= SummonHeroButtonPressed;
		subscribedToSummonHeroMessage = false;
		
		if(currentStep == TutorialStep.PressSpeedUpButtonMessage)
		{
			// Warn us that that they activated the summon hero button already before
			Debug.LogWarning("SummonHeroButtonPressed: current step = " + currentStep + ", user must've waited for the timer to expire while in the app, changing the current step to " + TutorialStep.PressSummonNowButtonMessage, this);
			// The step is switched before completing so CompleteCurrentStep takes the summon-now
			// path and moves on to GachaPull.
			currentStep = TutorialStep.PressSummonNowButtonMessage;
		}
		
		Analytics.LogTutorial(TutorialAnalyticSteps.FreeSummonTutorialSummonHeroPressed);
		CompleteCurrentStep();
	}

	void OnPanelPushed(NGPanel panel)
	{
		// Make sure we kill the blocker after the summonhero and entered panel are opened
		uiManager.EnableTutorialInputBlocker(false);
		
		// Get notified when the Gacha crystal gets background shattered/crystalized
		GachaPullVisualizerHUD gachaHUD = panel as GachaPullVisualizerHUD;
		if(gachaHUD != null)
		{
			gachaHUD.ReturningToGame += OnGachaPullFinished;
		}
	}

	void OnGachaPullFinished(GachaPullVisualizerHUD gachaHUD)
	{
		Analytics.LogTutorial(TutorialAnalyticSteps.FreeSummonTutorialCompletedCrystalMorph);
		
		// Remove event
		gachaHUD.ReturningToGame -= OnGachaPullFinished;
		
		// Reveal the result to user :>
		CompleteCurrentStep();
	}
	
	void HandleOnDropped(bool newContainer)
	{
		// Drops back into the same container do not count as progress.
		if(!newContainer)
			return;

		GameObject crystalObj = summonHeroesPanel.GetTutorialCrystalPointToObj();
		if(crystalObj == null)
		{
			Debug.LogWarning("crystalObj == null in HandleOnDropped?", this);
		}
		else
		{		
			DragDropCrystal crystalScript = crystalObj.GetComponentInChildren<DragDropCrystal>();
			crystalScript.OnDropped -= HandleOnDropped;
		}
		
		// Completion comes before the analytics log, so the next step's popup is already up when
		// it is recorded.
		CompleteCurrentStep();
		Analytics.LogTutorial(TutorialAnalyticSteps.FreeSummonTutorialDraggedCrystalIntoSlot);
	}
	#endregion
	
	#region Helper Methods
	void EnableHudButtons(bool enabled)
	{
		// Get all buttons
		UIButton[] uiButtons = uiManager.HUD.GetComponentsInChildren<UIButton>(true);
		
		foreach(UIButton uiButton in uiButtons)
		{
			uiButton.isEnabled = enabled;
		}
		
		// Enable/Disable
		if(!enabled)
		{
			// Re-enables only the summon heroes button after all HUD buttons were disabled,
			// keeping the way into the tutorial open.
			uiManager.HUD.summonHeroesButton.GetComponent<UIButton>().isEnabled = !enabled;
		}
	}
	#endregion
}
