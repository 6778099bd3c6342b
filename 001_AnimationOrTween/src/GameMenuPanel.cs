/*
 * Game menu panel that rebuilds its button list for the current HUD mode, home or dungeon, each
 * time it becomes visible, and shows a live ping readout. Buttons are cloned from a prefab into a
 * grid and bound by name to handler methods of this panel. ClearButtons removes the previous set
 * before each rebuild. While the panel is visible, Update recolours and rewrites the ping label
 * every frame from the network peer's round-trip time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Photon.MmoDemo.Client;

public class GameMenuPanel : NGPanel {
	/// <summary>
	/// Ping bands: below 250 is green, 250 to 499 is yellow, and 500 or more is red.
	/// </summary>
	private const int maxGreenPing = 250;
	private const int maxYellowPing = 500;

	[SerializeField]
	private GameObject gameMenuButtonPrefab;

	[SerializeField]
	private UIGrid buttonGrid;

	[SerializeField]
	private UILabel labelVersion, labelPlayerName, labelPing;

	/// <summary>
	/// Created by the first AddListButton call and emptied by ClearButtons.
	/// </summary>
	private List<UIButton> buttons;

	private bool ShowPing { get; set; }

	private void ChartboostBindDelegates() {
	}

	private void ChartboostShowInterstitialAd() {
	}

	private void ChartboostShowMoreApps() {
		Debug.LogError("ChartboostShowMoreApps called on platform that isn't supported!", this);
	}

	void OnEnable() {
	}

	void OnDisable() {
	}

	void Start() {
		// Built once at Start from the client and server versions.
		labelVersion.text = "Eternal Fate v" + GameController.Instance.ClientVersion + " / " + GameController.Instance.ServerVersion;
	}

	protected override void OnVisibilityChanged() {
		base.OnVisibilityChanged();

		if (Visible) {
			labelPlayerName.text = GameController.Instance.UserInformation.UserName;
            ShowPing = true;
            // Cleared so no stale value shows before Update writes a new one.
            labelPing.text = string.Empty;

			HUD.Mode currentMode = GameController.Instance.UIManager.HUD.mode;
			// Any mode other than Home or Dungeon leaves the previous buttons in place.
			switch (currentMode) {
				case HUD.Mode.Home:
					SetHomeMenu();
					break;
				case HUD.Mode.Dungeon:
					SetDungeonMenu();
					break;
			}
			Analytics.LogEvent(AnalyticsEvents.SHOW_MENU, "mode", currentMode.ToString());
		}
		else {
            ShowPing = false;
		}
	}
		
	protected override void OnDestroyNGPanel() {
		base.OnDestroyNGPanel();
	}

	private void SetHomeMenu() {
		ClearButtons();
		AddListButton(PriroRex.String("UI_Settings"), "OnOptionsButtonPressed");
		// The account-upgrade entry appears only when there is no valid session.
		if (!FacebookUtil.IsSessionValid()) {
			AddListButton(PriroRex.String("UI_UPGRADE_ACCOUNT"), "OnUpgradeAccountButtonPressed");
		}
		AddListButton(PriroRex.String("UI_EMAIL_SUPPORT"), "OnEmailSupportButtonPressed");
		buttonGrid.Reposition();
	}

	private void SetDungeonMenu() {
		ClearButtons();
		AddListButton(PriroRex.String("UI_Settings"), "OnOptionsButtonPressed");
		// In the tutorial dungeon the quests and exit entries are left out.
		if (!GameController.Instance.Game.IsTutorialDungeon) {
			AddListButton(PriroRex.String("UI_QUESTS"), "OnAchievementsButtonPressed");
			AddListButton(PriroRex.String("UI_ExitDungeon"), "OnExitButtonPressed");
		}
		AddListButton(PriroRex.String("UI_ReturnToGame"), "OnResumeButtonPressed");
		buttonGrid.Reposition();
	}

	private void AddListButton(string labelText, string callback, bool isLowerButton = false) {
		GameObject buttonObject = NGUITools.AddChild(buttonGrid.gameObject, gameMenuButtonPrefab);
		UIButton button = buttonObject.GetComponent<UIButton>();
			
		UILabel label = buttonObject.GetComponentInChildren<UILabel>();

		button.onClick.Clear();
		// EventDelegate binds by method name, so the callback string must match a method on this
		// panel, and renaming a handler breaks its button.
		button.onClick.Add(new EventDelegate(this, callback));
		label.text = labelText;

		if (buttons == null) {
			buttons = new List<UIButton>();	
		}
		buttons.Add(button);
	}

	private void ClearButtons() {
		// `this == null` uses Unity's overloaded comparison, which is true for a destroyed
		// component.
		if (this == null || buttons == null) {
			return;
		}
		
		foreach (UIButton button in buttons) {
			if (button == null)
				continue;

			// Unparenting removes the button from the grid at once, because Destroy takes effect
			// only later in the frame; the Reposition after a rebuild then lays out only the new
			// buttons.
			button.transform.parent = null;
			Destroy(button.gameObject);
		}
		buttons.Clear();
	}

	void OnUpgradeAccountButtonPressed() {
		FacebookUpgradePanel upgradePanel = GameController.Instance.UIManager.PushMenu<FacebookUpgradePanel>(true);
		// Rebuilds the home list when the upgrade panel closes, so the upgrade entry goes away
		// once the session is valid.
		upgradePanel.SetCloseCallback(SetHomeMenu);
	}

	private void OnResumeButtonPressed() {
		GameController.Instance.UIManager.PopMenu();
	}

	private void OnForgetAccountButtonPressed() {
		GameController.Instance.UIManager.ShowMessageBox(
			PriroRex.String("UI_FORGET_ACCOUNT_TITLE"),
			PriroRex.String("UI_FORGET_ACCOUNT_MESSAGE"),
			PriroRex.String("UI_YES"),
			ForgetAccount,
			PriroRex.String("UI_NO"),
			null
		);
	}

	private void ForgetAccount() {
		GameController.Instance.ResetClientSecret();
		GameController.Instance.Disconnect();
	}

	private void OnOptionsButtonPressed() {
		GameController.Instance.UIManager.PushMenu<OptionsPanel>(true);
	}

	private void OnMoreAppsButtonPressed() {
		ChartboostShowMoreApps();
		Analytics.LogEvent(AnalyticsEvents.CLICKED_MORE_APPS);
	}

	private void OnExitButtonPressed() {
		// Repeats the tutorial check from SetDungeonMenu.
		if (GameController.Instance.Game.IsTutorialDungeon)
			return;

		ItemLossInfoPopup exitPopup = GameController.Instance.UIManager.PushMenu<ItemLossInfoPopup>(true);
		// ExitDungeon runs only when the player confirms in the popup.
		exitPopup.Init(ExitDungeon);
	}

	private void ExitDungeon() {
		AnalyticsListener.OnDungeonQuit(GameController.Instance, DungeonQuitLocation.GameMenu);
		GameController.Instance.StopRecording();
		// The quit is logged and recording stops before the exit operation is sent.
		Operations.ExitDungeon();
	}

	private void OnDisconnectButtonPressed() {
		Operations.DisconnectClient();
	}

	private void OnAchievementsButtonPressed() {
		AchievementsPanel panel = GameController.Instance.UIManager.PushMenu<AchievementsPanel>(false);
		panel.Init(AchievementPanelState.InDungeon);
	}

	private static string EmailEscapeUrl(string url) {
		return WWW.EscapeURL(url).Replace("+", "%20");
	}

	private void OnEmailSupportButtonPressed() {
		Analytics.LogEvent(AnalyticsEvents.CLICKED_EMAIL_SUPPORT);
		string deviceInformation = string.Empty;

		deviceInformation = "Device Model: " + SystemInfo.deviceModel;

		const string email = "support@studio.example";
		// The body holds the user name, client version and device model, all URL-escaped as one
		// string.
		string messageBody = EmailEscapeUrl("Please describe the problem you're having as clearly as possible: \n\n\n\n" + "User Name:" + GameController.Instance.UserInformation.UserName + "\nClient Version: " + GameController.Instance.ClientVersion + "\n" + deviceInformation);
		Application.OpenURL("mailto:" + email + "?body=" + messageBody);
    }

    private void Update() {
        if (ShowPing) {
            // This is 0 when there is no game or peer, which shows in green.
            int currentRtt = PeerRtt();
            if (currentRtt < maxGreenPing) {
                labelPing.color = Color.green;
            }
            else if (currentRtt < maxYellowPing) {
                labelPing.color = Color.yellow;
            }
            else {
                labelPing.color = Color.red;
            }
            labelPing.text = PriroRex.String("UI_PING", PriroRex.Number(currentRtt));
        }
    }

    private int PeerRtt() {
        return GameController.Instance.Game != null && GameController.Instance.Game.Peer != null
            ? GameController.Instance.Game.Peer.RoundTripTime
            : 0;
    }
}
