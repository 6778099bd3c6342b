using System;
using UnityEngine;

public class EnterDungeonTutorial : Tutorial
{
		private enum TutorialStep
		{
				ToMapMessage,
				ToWaitForMap,
				ToStageSelectMessage,
				ToPlayStageMessage,
				Complete,
		}

		private TutorialStep currentStep;
		private NGPanel current;

		public override void Run()
		{
				// Starting while a menu or message box is open would put the tutorial behind it,
				// so it is cleaned up instead.
				if (!GameController.Instance.UIManager.MenuActive && !GameController.Instance.UIManager.MessageBoxActive)
				{
						if (GameController.Instance.UIManager.HUD != null)
						{
								StartTutorial();
						}
						else
						{
								// With no HUD yet, the tutorial waits for world entry; the handler
								// unhooks itself so it runs once.
								GameController.Instance.Game.ServerEvents.WorldEntered += WaitForHUD;
						}
				}
				else
				{
						Cleanup();

						Debug.LogError("HUD not visible.  Can't start Enter Dungeon Tutorial.");
				}
		}

		void WaitForHUD(bool returningFromEvent)
		{
				GameController.Instance.Game.ServerEvents.WorldEntered -= WaitForHUD;

				StartTutorial();
		}

		void StartTutorial()
		{
				currentStep = TutorialStep.ToMapMessage;
				HandleCurrentStep();
		}

		void HandleCurrentStep()
		{
				switch (currentStep)
				{
						case TutorialStep.ToMapMessage:
								DoStepToMapMessage();
								break;
						case TutorialStep.ToWaitForMap:
								DoStepToWaitForMap();
								break;
						case TutorialStep.ToStageSelectMessage:
								DoStepToStageSelectMessage();
								break;
						case TutorialStep.ToPlayStageMessage:
								DoStepToPlayStageMessage();
								break;
						case TutorialStep.Complete:
								DoStepComplete();
								break;
				}
		}

		void CompleteCurrentStep()
		{
				if (tutorialArrow != null)
				{
						NGUITools.Destroy(tutorialArrow);
						tutorialArrow = null;
				}

				// Each case unhooks the event that finished the step before moving on, so a
				// handler can't fire twice.
				switch (currentStep)
				{
						case TutorialStep.ToMapMessage:
								uiManager.OnPanelPushed -= OnPanelOpened;
								currentStep = TutorialStep.ToWaitForMap;
								break;
						case TutorialStep.ToWaitForMap:
								(current as MapPanel).Tutorial.mapReady -= OnMapReady;
								currentStep = TutorialStep.ToStageSelectMessage;
								break;
						case TutorialStep.ToStageSelectMessage:
								(current as MapPanel).Tutorial.stageClicked -= OnStageClicked;
								currentStep = TutorialStep.ToPlayStageMessage;
								break;
						case TutorialStep.ToPlayStageMessage:
								(current as MapPanel).Tutorial.playStageClicked -= OnPlayStageClicked;
								currentStep = TutorialStep.Complete;
								break;
				}

				// Moving to the next step starts it straight away, and Complete cleans up.
				HandleCurrentStep();
		}

		/// <summary>
		/// This is a bit of a generic function, responsible for positioning and rotating a tutorial arrow to point at
		/// a specific game object.  Initially it was the same positioning for creating the arrows.  The re-positioning
		/// is handled mostly in "DoStepToPlayStageMessage".
		/// </summary>
		void PointArrowAtButton(GameObject subject, TutorialArrow.PointDirection whichDir)
		{
				var sprite = subject.GetComponent<UISprite>();
				Vector2 offset = new Vector2(0, 0);

				//Position the arrow based on which direction it's pointing at
				switch (whichDir)
				{
						case TutorialArrow.PointDirection.Up:
								// The offset is half the sprite size on the side facing the
								// direction, but Init gets Vector2.zero, so for now this offset is
								// never used.
								offset.y = -sprite.height * 0.5f;
								break;
						case TutorialArrow.PointDirection.Down:
								offset.y = sprite.height * 0.5f;
								break;
						case TutorialArrow.PointDirection.Left:
								offset.x = sprite.width * 0.5f;
								break;
						case TutorialArrow.PointDirection.Right:
								offset.x = -sprite.width * 0.5f;
								break;
				}

				//Add the tutorial arrow prefab as a child to the subject we target.
				tutorialArrow = NGUITools.AddChild(subject, TutorialManager.Instance.TutorialArrowPrefab);
				TutorialArrow arrow = tutorialArrow.GetComponent<TutorialArrow>();
				arrow.Init(whichDir, Vector2.zero);
		}

		void DoStepToMapMessage()
		{
				TutorialFullscreenPopup popup = uiManager.PushMenu<TutorialFullscreenPopup>(false);
				popup.Init(PriroRex.String("DUNGEONTUTORIAL_HITPLAY"));
				popup.OnClose += HandlePopupOnClose;

				// This is a bit unfortunate, but for whatever reason, the HUD has two different states.  Sometimes it's
				// the lobby hud, and sometimes it's the ingame hud.  We can interact with either at different points of
				// the game.  Since we can't get the ingame HUD references at this point in the tutorial, we have to use the
				// lobby hud component as the target.  So it's slightly shifted but still the same.
				PointArrowAtButton(uiManager.HUD.playButton, TutorialArrow.PointDirection.Left);

				if (tutorialArrow != null)
				{
						// Kept hidden until the popup closes, so it doesn't show over the
						// fullscreen message.
						tutorialArrow.SetActive(false);
				}
				
				// Any panel pushed next counts as the map; the first push ends this step.
				uiManager.OnPanelPushed += OnPanelOpened;

				uiManager.EnableTutorialInputBlocker(true);

				// current is still null here, so play stays on while all other HUD buttons go off.
				EnableHudButtons(false);

				Analytics.LogTutorial(TutorialAnalyticSteps.EnterDungeonPlayButton);
		}

		void HandlePopupOnClose()
		{
				if (tutorialArrow != null)
						tutorialArrow.SetActive(true);
		}

		void DoStepToWaitForMap()
		{
				MapPanel mapPanel = current as MapPanel;
				// Stage selection waits for mapReady, since the stage buttons may not exist yet.
				mapPanel.Tutorial.mapReady += OnMapReady;
		}

		void DoStepToStageSelectMessage()
		{
				MapPanel mapPanel = current as MapPanel;

				PointArrowAtButton(mapPanel.Tutorial.stageButton.gameObject, TutorialArrow.PointDirection.Up);

				mapPanel.Tutorial.stageClicked += OnStageClicked;

				// Only the highlighted stage button stays on, through EnableStageButtons.
				EnableStageButtons(false);
				EnableDetailPanelButtons(false);

				Analytics.LogTutorial(TutorialAnalyticSteps.EnterDungeonMapStageButton);
		}

		void DoStepToPlayStageMessage()
		{
				MapPanel mapPanel = current as MapPanel;
				
				PointArrowAtButton(mapPanel.Tutorial.playStageButton.gameObject, TutorialArrow.PointDirection.Left);

				// Disable stage buttons
				EnableStageButtons(false);
				EnableDetailPanelButtons(false);

				// Keep stage button disabled
				mapPanel.Tutorial.stageButton.isEnabled = false;

				mapPanel.Tutorial.playStageClicked += OnPlayStageClicked;

				Analytics.LogTutorial(TutorialAnalyticSteps.EnterDungeonMapPlayButton);
		}

		void DoStepComplete()
		{
				EnableHudButtons(true);

				// The map panel is fetched again, as current may no longer be the map when this
				// runs.
				current = uiManager.GetOrCreateMenuInstance<MapPanel>();

				EnableStageButtons(true);
				EnableDetailPanelButtons(true);

				Analytics.LogTutorial(TutorialAnalyticSteps.EnterDungeonComplete);
				Cleanup();
		}

		public void OnPanelOpened(NGPanel panel)
		{
				current = panel;
				CompleteCurrentStep();
		}

		private void OnMapReady()
		{
				CompleteCurrentStep();
		}

		private void OnStageClicked()
		{
				CompleteCurrentStep();
		}

		private void OnPlayStageClicked()
		{
				CompleteCurrentStep();
		}

		void EnableHudButtons(bool enableButtons)
		{
				UIButton[] buttons = uiManager.HUD.GetComponentsInChildren<UIButton>(true);
				foreach (var button in buttons)
				{
						button.isEnabled = enableButtons;
				}

				// Runs only before the map has opened, so the play button stays usable for the
				// first step.
				if (!enableButtons && current == null)
				{
						uiManager.HUD.playButton.GetComponent<UIButton>().isEnabled = !enableButtons;
				}
		}

		void EnableStageButtons(bool enableButtons)
		{
				MapPanel mapPanel = current as MapPanel;
				// Throws if current is not a MapPanel; EnableDetailPanelButtons checks for this,
				// but this method does not.
				mapPanel.SetButtonInput(enableButtons);

				// Keep stage button enabled
				if (!enableButtons)
				{
						mapPanel.Tutorial.stageButton.isEnabled = !enableButtons;
				}
		}

		void EnableDetailPanelButtons(bool enableButtons)
		{
				MapPanel mapPanel = current as MapPanel;
				if (mapPanel != null)
				{
						mapPanel.SetDetailsPanel(enableButtons);

						// Keep play stage button enabled
						if (!enableButtons)
						{
								mapPanel.Tutorial.playStageButton.isEnabled = !enableButtons;
						}
				}
		}

		void EnableHeroPanelButtons(bool enableButtons)
		{
				// All buttons disabled
				UIButton[] buttons = current.GetComponentsInChildren<UIButton>(true);
				foreach (var button in buttons)
				{
						button.isEnabled = enableButtons;
				}
		}
}
