/*
 * Shows the settings panel. Awake loads each toggle's state from PlayerPrefs or from
 * InputController, and each public handler writes the changed toggle back using UIToggle.current,
 * the toggle whose change raised the callback. The panel is split into audio, input, display and
 * other groups, and each group selector leaves exactly one of the four active. Each time the panel
 * is shown it resets to the audio group. Keys written by the handlers must match the keys read in
 * Awake, and ClosePanel flushes them with PlayerPrefs.Save.
 */
using System;
using UnityEngine;

public class OptionsPanel : NGPanel
{
	[SerializeField]
	private UIToggle soundToggle;
	[SerializeField]
	private UIToggle musicToggle;
	[SerializeField]
	private UIToggle damageNumbersToggle;
	[SerializeField]
	private UIToggle eventNotificationsToggle;
	[SerializeField]
	private UIToggle dailyBonusNotificationToggle;
	[SerializeField]
	private UIToggle freeSummonNotificationToggle;
	[SerializeField]
	private UIToggle displayShadowsToggle;
	[SerializeField]
	private UIToggle fixedJoystickToggle;
	[SerializeField]
	private UIToggle displayJoystickToggle;
	[SerializeField]
	private UIToggle recordVideoToggle;
	[SerializeField]
	private UIToggle faceCamToggle;

	[SerializeField]
	private UIToggle audioGroupRadioButton;
	[SerializeField]
	private UIToggle otherGroupRadioButton;

	[SerializeField]
	private GameObject audioGroup;
	[SerializeField]
	private GameObject inputGroup;
	[SerializeField]
	private GameObject displayGroup;
	[SerializeField]
	private GameObject otherGroup;

	[SerializeField]
	private GameObject facebookLogOutButton;
	[SerializeField]
	private GameObject changeNameButton;

	public Action OnCloseCallback { get; set; }

	/// <summary>
	/// Starts false, so the first OnDisplayShadows call after the panel is created only stores the
	/// value, and every later call also shows the message box.
	/// </summary>
	private bool displayOnDisplayShadowsMessage;
	
	void Awake()
	{
		// Stored values are 1 for on and 0 for off. Every key here defaults to on except
		// displayShadows, which defaults to 0, so shadows start off.
		soundToggle.value = PlayerPrefs.GetInt("soundToggle", 1) == 1;
		musicToggle.value = PlayerPrefs.GetInt("musicToggle", 1) == 1;
		damageNumbersToggle.value = PlayerPrefs.GetInt("damageNumbers", 1) == 1;
		eventNotificationsToggle.value = PlayerPrefs.GetInt("eventNotifications", 1) == 1;
		dailyBonusNotificationToggle.value = PlayerPrefs.GetInt("dailyBonusNotifications", 1) == 1;
		freeSummonNotificationToggle.value = PlayerPrefs.GetInt("freeSummonNotifications", 1) == 1;


		// The joystick toggles read live InputController state rather than PlayerPrefs. The fixed
		// toggle is the inverse, so an enabled dynamic joystick shows as unchecked.
		fixedJoystickToggle.value = !InputController.IsDynamicJoystickEnabled;
		displayJoystickToggle.value = InputController.AreDynamicJoystickVisualsEnabled;
		recordVideoToggle.value = PlayerPrefs.GetInt("everyplayRecordVideo", 1) == 1;
		faceCamToggle.value = PlayerPrefs.GetInt("everyplayFaceCam", 1) == 1;
		displayShadowsToggle.value = PlayerPrefs.GetInt("displayShadows", 0) == 1;

		// The visuals option is shown only while the dynamic joystick is enabled, and
		// OnDynamicJoystickToggled keeps this in sync.
		displayJoystickToggle.gameObject.SetActive(InputController.IsDynamicJoystickEnabled);
	}

	protected override void OnVisibilityChanged()
	{
		base.OnVisibilityChanged();

		if (Visible)
		{
			// Each time the panel becomes visible it reopens on the audio group, whatever group
			// was shown last.
			this.audioGroupRadioButton.value = true;
			this.OnAudioGroupSelected(true);

			// The other group's selector is hidden inside the tutorial dungeon, so its name-change
			// and logout buttons cannot be reached there.
			NGUIManager.SetActive(otherGroupRadioButton.gameObject, !GameController.Instance.Game.IsTutorialDungeon);
			
			Analytics.LogEvent(AnalyticsEvents.SettingsOpened);
		}
	}

	public void OnSoundToggled()
	{
		PlayerPrefs.SetInt("soundToggle", UIToggle.current.value ? 1 : 0);
		// Volume is set to full or silent, 1 or 0. The preference is still saved when no
		// AudioController exists.
		if (AudioController.Instance != null)
		{
			AudioController.Instance.SFXVolume = UIToggle.current.value ? 1 : 0;
		}
	}

	public void OnMusicToggled()
	{
		PlayerPrefs.SetInt("musicToggle", UIToggle.current.value ? 1 : 0);
		if (AudioController.Instance != null)
		{
			AudioController.Instance.MusicVolume = UIToggle.current.value ? 1 : 0;
		}
		if (MusicController.Instance != null)
		{
			// MusicController is asked to refresh its track volume after MusicVolume has changed.
			MusicController.Instance.UpdateMusicTrackVolume();
		}
	}

	public void OnDamageNumbersToggled()
	{
		PlayerPrefs.SetInt("damageNumbers", UIToggle.current.value ? 1 : 0);
	}
	
	public void OnEventNotificationsToggled()
	{
		PlayerPrefs.SetInt("eventNotifications", UIToggle.current.value ? 1 : 0);
	}

	public void OnDailyBonusNotificationsToggled()
	{
		PlayerPrefs.SetInt("dailyBonusNotifications", UIToggle.current.value ? 1 : 0);
	}
	
	public void OnFreeSummonNotificationsToggled()
	{
		PlayerPrefs.SetInt("freeSummonNotifications", UIToggle.current.value ? 1 : 0);
	}

	public void OnDisplayShadows()
	{
		if (displayOnDisplayShadowsMessage)
		{
			GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_DISPLAY_SHADOWS"), PriroRex.String("UI_DISPLAY_SHADOWS_MSG"), PriroRex.String("UI_OK"), null);
		}
		displayOnDisplayShadowsMessage = true;
		PlayerPrefs.SetInt("displayShadows", UIToggle.current.value ? 1 : 0);
	}

	public void OnDynamicJoystickToggled()
	{
		// A checked fixed-joystick toggle disables the dynamic joystick, hence the negation.
		InputController.IsDynamicJoystickEnabled = !UIToggle.current.value;
		displayJoystickToggle.gameObject.SetActive(InputController.IsDynamicJoystickEnabled);
	}
	
	public void OnDynamicJoystickVisualsToggled()
	{
		InputController.AreDynamicJoystickVisualsEnabled = UIToggle.current.value;
	}

	private void OnAudioGroupSelected(bool isActive)
	{
		// Calls with false do nothing, so only the newly selected group's handler switches the
		// groups.
		if (isActive)
		{
			NGUIManager.SetActive(audioGroup.gameObject, true);
			NGUIManager.SetActive(inputGroup.gameObject, false);
			NGUIManager.SetActive(displayGroup.gameObject, false);
			NGUIManager.SetActive(otherGroup.gameObject, false);
		}
	}

	private void OnInputGroupSelected(bool isActive)
	{
		if (isActive)
		{
			NGUIManager.SetActive(audioGroup.gameObject, false);
			NGUIManager.SetActive(inputGroup.gameObject, true);
			NGUIManager.SetActive(displayGroup.gameObject, false);
			NGUIManager.SetActive(otherGroup.gameObject, false);
		}
	}
	
	private void OnDisplayGroupSelected(bool isActive)
	{
		if (isActive)
		{
			NGUIManager.SetActive(audioGroup.gameObject, false);
			NGUIManager.SetActive(inputGroup.gameObject, false);
			NGUIManager.SetActive(displayGroup.gameObject, true);
			NGUIManager.SetActive(otherGroup.gameObject, false);
		}
	}

	private void OnOtherGroupSelected(bool isActive)
	{
		if (isActive)
		{
			NGUIManager.SetActive(audioGroup.gameObject, false);
			NGUIManager.SetActive(inputGroup.gameObject, false);
			NGUIManager.SetActive(displayGroup.gameObject, false);
			NGUIManager.SetActive(otherGroup.gameObject, true);
			// Button visibility is recomputed every time this group opens. The logout button
			// follows the current session, and the rename button is hidden while in a dungeon.
			facebookLogOutButton.SetActive(FacebookUtil.IsSessionValid());
			changeNameButton.SetActive(!GameController.IsInDungeon);
			
			// Each recording option is shown only when the device reports support for that kind of
			// recording.
			recordVideoToggle.gameObject.SetActive(Everyplay.IsRecordingSupported());
			faceCamToggle.gameObject.SetActive(Everyplay.FaceCamIsVideoRecordingSupported());
		}
	}
	
	public void OnChangeNameButtonPressed()
	{
		GameController.Instance.UIManager.PushMenu<SelectNamePanel>();
		
		Analytics.LogEvent(AnalyticsEvents.ChangeNameSettingsButtonTapped);
	}
	
	public void OnFacebookLogOutPressed()
	{
		FacebookUtil.FacebookLogout();
		// The button is hidden at once, without rechecking the session.
		this.facebookLogOutButton.SetActive(false);
	}
	
	public void OnCreditsPressed()
	{
		GameController.Instance.UIManager.PushMenu<CreditsPanel>();
	}

	public void OnRecordVideoToggled()
	{
		PlayerPrefs.SetInt("everyplayRecordVideo", UIToggle.current.value ? 1 : 0);
	}

	public void OnFaceCamToggled()
	{
		PlayerPrefs.SetInt("everyplayFaceCam", UIToggle.current.value ? 1 : 0);
	}

	protected override void ClosePanel()
	{
		// Flushes every PlayerPrefs write made by the toggle handlers before the close callback
		// runs and the base panel closes.
		PlayerPrefs.Save();

		if (OnCloseCallback != null)
		{
			OnCloseCallback();
		}

		base.ClosePanel();
	}
}
