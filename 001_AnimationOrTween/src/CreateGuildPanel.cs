/*
 * Runs the guild-creation screen. When enabled it clears both text inputs, sets their localized
 * placeholders and length limits, and subscribes to input edits and to the server's
 * guild-operation result. Each time the panel becomes visible it rebuilds a grid of at most 25
 * guild icons and selects the first. Pressing create locks the inputs, shows a wait spinner and
 * sends the trimmed name, the chosen icon id, the description and the privacy setting. The
 * server's reply hides the spinner, shows a localized message and unlocks the inputs; on success
 * it also swaps to the guild panel.
 */
using System.Collections.Generic;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

public class CreateGuildPanel : NGPanel
{
	[SerializeField] private UIInput nameInput = null;
	[SerializeField] private UIInput descriptionInput = null;
	[SerializeField] private UIToggle privateToggle = null;
	[SerializeField] private UIButton createButton = null;
	[SerializeField] private UIGrid scrollGrid = null;
	[SerializeField] private GameObject listItemPrefab = null;
	[SerializeField] private GameObject guildIconSelection = null;
	[SerializeField] private UISprite spriteSelectedIcon = null;

	/// <summary>
	/// Caps how many icon items BuildIconList creates: with 40 guild icon ids, only the first 25
	/// get list items.
	/// </summary>
	private const int maxIcons = 25;

	/// <summary>
	/// Icon id sent with the create request, set only by OnListItemSelected; it stays 0 until an
	/// item is selected, for example when the icon list is empty.
	/// </summary>
	private int selectedGuildIconGUID = 0;
	/// <summary>
	/// Preview of the selected icon, spawned under guildIconSelection; it is replaced on every
	/// selection and destroyed when the panel is hidden.
	/// </summary>
	private GameObject guildIcon = null;

	#region MonoBehaviour

	protected void OnEnable()
	{
		// Inputs are turned back on here because a create request switches them off until a server
		// reply arrives.
		SetInputAllowed(true);
		UpdateCreateButtonEnabledState();
		nameInput.value = string.Empty;
		// Both the placeholder and the label text are set, so the prompt shows right away and not
		// only after the next input refresh.
		nameInput.defaultText = PriroRex.String("UI_ENTER_GUILD_NAME");
		nameInput.label.text = PriroRex.String("UI_ENTER_GUILD_NAME");
		nameInput.characterLimit = Guild.MaxGuildNameLength;
		descriptionInput.value = string.Empty;
		descriptionInput.defaultText = PriroRex.String("UI_ENTER_GUILD_DESCRIPTION");
		descriptionInput.label.text = PriroRex.String("UI_ENTER_GUILD_DESCRIPTION");
		descriptionInput.characterLimit = Guild.MaxGuildDescriptionLength;

		// Each Add here is paired with a Remove in OnDisable, so repeated enable and disable
		// cycles keep a single subscription per handler.
		EventDelegate.Add(nameInput.onChange, OnInputChanged);
		EventDelegate.Add(descriptionInput.onChange, OnInputChanged);
		GameController.Instance.Game.ServerEvents.GuildOperationComplete += OnGuildOperationComplete;
	}

	protected void OnDisable()
	{
		EventDelegate.Remove(nameInput.onChange, OnInputChanged);
		EventDelegate.Remove(descriptionInput.onChange, OnInputChanged);
		GameController.Instance.Game.ServerEvents.GuildOperationComplete -= OnGuildOperationComplete;
	}

	protected override void OnVisibilityChanged()
	{
		// The controller is locked exactly while the panel is visible and unlocked when it is
		// hidden.
		SetControllerLock(Visible);
		base.OnVisibilityChanged();

		if(Visible)
		{
			// The list is rebuilt on every show, which also selects the first icon again and
			// respawns the preview destroyed below.
			BuildIconList();
		}
		else
		{
			Destroy(guildIcon);
		}
	}

	#endregion

	public void OnBackButtonClicked()
	{
		ClosePanel();
	}

	public void OnInputChanged()
	{
		UpdateCreateButtonEnabledState();
	}

	public void OnCreateGuildButtonClicked()
	{
		// Inputs stay locked until OnGuildOperationComplete runs, which stops the player from
		// sending a second request while the first is pending.
		SetInputAllowed(false);
		GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.CreateGuild, 10.0f, null);
		// Both texts are trimmed, so "  Knights " is sent as "Knights"; the toggle being on
		// selects Private, otherwise Public.
		Operations.CreateGuild(nameInput.value.Trim(), selectedGuildIconGUID, descriptionInput.value.Trim(), privateToggle.value ? Guild.Privacy.Private : Guild.Privacy.Public);
	}

	private void BuildIconList()
	{
		// Items from the previous show are removed first, so icons do not pile up across visits.
		Util.DestroyAndDetachAllChildren(scrollGrid.gameObject);

		IEnumerable<int> iconList = IconDefinitionController.Instance.GuildIconIds;

		bool isFirst = true;
		int count = 0;

		foreach (int iconId in iconList)
		{
			GameObject go = NGUITools.AddChild(scrollGrid.gameObject, listItemPrefab);
			GameController.Instance.UIManager.IconFactory.SpawnIconImmediately(iconId, go);
			GuildIconItem item = go.gameObject.GetComponent<GuildIconItem>();
			// Every item reports clicks to OnListItemSelected, which records its IconId as the
			// selection.
			item.ListItemSelected += OnListItemSelected;
			item.IconId = iconId;

			// The first item is selected automatically, so a valid icon id is in place before the
			// player picks one.
			if (isFirst)
			{
				OnListItemSelected(item);
				isFirst = false;
			}

			count++;

			// The count is raised after the item is added, so the loop stops once the 25th item
			// exists.
			if (count >= maxIcons)
			{
				break;
			}
		}

		// Asks the grid to lay out the newly added children.
		scrollGrid.repositionNow = true;
	}

	public void OnListItemSelected(GuildIconItem item)
	{
		selectedGuildIconGUID = item.IconId;
		// The highlight sprite is moved onto the chosen item's local position to mark it.
		spriteSelectedIcon.transform.localPosition = item.transform.localPosition;

		// The old preview is destroyed before a new one is spawned, so only one preview exists at
		// a time.
		if (guildIcon != null)
		{
			NGUITools.Destroy(guildIcon);
		}

		guildIcon = GameController.Instance.UIManager.IconFactory.SpawnIconImmediately(selectedGuildIconGUID, guildIconSelection);
	}

	private void OnGuildOperationComplete(ReturnCode returnCode)
	{
		GameController.Instance.UIManager.HideWaitSpinner();
		string message;
		// Every branch below uses the Neutral style colour, so success and failure messages look
		// the same.
		Color color = CombatText.styleColorMap[CombatText.Style.Neutral];

		switch (returnCode)
		{
			case ReturnCode.Ok:
				message = PriroRex.String("CREATEGUILD_OK");
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				// Two menus are popped before GuildPanel is pushed, and the new panel is opened
				// with the avatar's guild name and id.
				GameController.Instance.UIManager.PopMenu();
				GameController.Instance.UIManager.PopMenu();
				GuildPanel guildPanel = GameController.Instance.UIManager.PushMenu<GuildPanel>(true);
				guildPanel.OnOpen(GameController.Instance.Game.Avatar.GuildName.Value, GameController.Instance.Game.Avatar.GuildId.Value, "CreateGuild");
				break;
			case ReturnCode.CreateGuildNameEmpty:
				message = PriroRex.String("CREATEGUILD_GUILD_NAME_EMPTY");
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				break;
			case ReturnCode.CreateGuildNameInvalid:
				message = PriroRex.String("CREATEGUILD_GUILD_NAME_INVALID");
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				break;
			case ReturnCode.CreateGuildNameTooLong:
				message = PriroRex.String("CREATEGUILD_GUILD_NAME_TOO_LONG");
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				break;
			case ReturnCode.CreateGuildNameProfane:
				message = PriroRex.String("CREATEGUILD_GUILD_NAME_PROFANE");
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				break;
			case ReturnCode.CreateGuildDescriptionEmpty:
				message = PriroRex.String("CREATEGUILD_GUILD_DESCRIPTION_EMPTY");
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				break;
			case ReturnCode.CreateGuildDescriptionInvalid:
				message = PriroRex.String("CREATEGUILD_GUILD_DESCRIPTION_INVALID");
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				break;
			case ReturnCode.CreateGuildDescriptionTooLong:
				message = PriroRex.String("CREATEGUILD_GUILD_DESCRIPTION_TOO_LONG");
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				break;
			case ReturnCode.CreateGuildDescriptionProfane:
				message = PriroRex.String("CREATEGUILD_GUILD_DESCRIPTION_PROFANE");
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				break;
			case ReturnCode.CreateGuildNameExists:
				message = PriroRex.String("CREATEGUILD_GUILD_NAME_EXISTS");
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				break;
			case ReturnCode.CharacterDoesNotExist:
				message = PriroRex.String("CREATEGUILD_CHARACTER_DOES_NOT_EXIST");
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				break;
			case ReturnCode.CharacterAlreadyInGuild:
				message = PriroRex.String("CREATEGUILD_CHARACTER_ALREADY_IN_GUILD");
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				break;
			case ReturnCode.CreateGuildFailed:
				message = PriroRex.String("CREATEGUILD_FAILED");
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				break;
			case ReturnCode.GameServicesApiUnavailable:
				message = PriroRex.String("UI_SERVICES_DOWN");
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				break;
			// A return code with no case here shows unlocalized text that contains the enum name.
			default:
				message = "Unknown return code " + returnCode.ToString() + ". Please add a localized error message for this.";
				color = CombatText.styleColorMap[CombatText.Style.Neutral];
				break;
		}

		// A message box is shown for every outcome, success included, and the inputs are then
		// unlocked again.
		ShowMessage(message, color);
		SetInputAllowed(true);
	}

	private void UpdateCreateButtonEnabledState()
	{
		// The name is trimmed, so a name of only spaces keeps the button disabled; the description
		// is not checked.
		bool enableButton = !string.IsNullOrEmpty(nameInput.value.Trim());
		createButton.isEnabled = enableButton;
	}

	/// <summary>
	/// Toggles this component's `enabled` flag on the two inputs and on every toggle and button in
	/// the children, so the back and create buttons are included.
	/// </summary>
	private void SetInputAllowed(bool enabled)
	{
		nameInput.enabled = enabled;
		descriptionInput.enabled = enabled;

		foreach (UIToggle toggle in gameObject.GetComponentsInChildren<UIToggle>())
		{
			toggle.enabled = enabled;
		}

		foreach (UIButton button in gameObject.GetComponentsInChildren<UIButton>())
		{
			button.enabled = enabled;
		}
	}

	private void ShowMessage(string message, Color color)
	{
		string colorString = HexHelper.ToGUIHexString(color);

		// The colour is converted to a hex string and put in front of the text, so the message box
		// can show the message in that colour.
		string messageHex = colorString + message;
		GameController.Instance.UIManager.ShowMessageBox(string.Empty, messageHex, PriroRex.String("UI_Ok"), null);
	}
}
