/*
 * Lets the player choose a name, checks its trimmed length locally and sends it to the server.
 * Start fills in the field, OnInputChange keeps the submit button and the error text in step with
 * the length, and ValidateCharacter drops symbols and punctuation as they are typed. OnOkClicked
 * sends the name unless it equals the current town name, and the server's accept or reject event
 * then closes the panel or shows an error. pendingName carries the submitted name from OnOkClicked
 * to those handlers.
 */
using System;
using UnityEngine;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;

public class SelectNamePanel : NGPanel
{
    private const string firstTimeMessageKey = "UI_SELECTNAMEPROMPTFIRSTTIME";
    private const string defaultMessageKey = "UI_SELECTNAMEPROMPT";

    [SerializeField]
    private UIInput nameInput;
    [SerializeField]
    private UIButton submitButton;
    [SerializeField]
    private UILabel errorLabel;
    [SerializeField]
    private UILabel messageLabel;
    [SerializeField]
    private GameObject dungeonGroup;
    [SerializeField]
    private GameObject townGroup;

    private Action closeCallback;

    private string pendingName;

    void Start()
    {
        string name = string.Empty;

        // In a dungeon the name comes from Game Center when the player is signed in, and from the
        // device name otherwise. In town it is the stored user name, or empty if there is none.
        if (GameController.IsInDungeon)
        {
            if (GameCenterUtil.IsPlayerAuthenticated())
            {
                name = GameCenterUtil.PlayerAlias();
            }
            else
            {
                name = Util.FindNameInDeviceName();
            }
        }
        else
        {
            name = GameController.Instance.UserInformation.UserName ?? string.Empty;
        }

        nameInput.characterLimit = GameConstants.PlayerNameMaxLength;
        nameInput.value = name;
        // Runs the length check on the filled-in name so the button state matches it. Any error
        // text this sets is cleared a few lines below.
        OnInputChange();

        if (GameController.Instance.Game.IsTutorialDungeon)
        {
            messageLabel.text = PriroRex.String(firstTimeMessageKey);
        }
        else
        {
            messageLabel.text = PriroRex.String(defaultMessageKey);
        }

        errorLabel.text = string.Empty;
    }

    protected override void OnVisibilityChanged()
    {
        base.OnVisibilityChanged();

        if (Visible)
        {
            // Each time the panel becomes visible, it shows either the dungeon group or the town
            // group, never both.
            dungeonGroup.SetActive(GameController.IsInDungeon);
            townGroup.SetActive(!GameController.IsInDungeon);
        }
    }

    void OnEnable()
    {
        GameController.Instance.Game.ServerEvents.PendingPlayerNameAccepted += PendingNameAccepted;
        GameController.Instance.Game.ServerEvents.PendingPlayerNameRejected += PendingNameRejected;
        // These are hooked on enable and unhooked on disable. Hiding the object in
        // ShowInvalidNameError therefore also detaches the server handlers until the object is
        // shown again.
        nameInput.onValidate += ValidateCharacter;
    }

    void OnDisable()
    {
        GameController.Instance.Game.ServerEvents.PendingPlayerNameAccepted -= PendingNameAccepted;
        GameController.Instance.Game.ServerEvents.PendingPlayerNameRejected -= PendingNameRejected;
        nameInput.onValidate -= ValidateCharacter;
    }

    public void OnInputChange()
    {
        // Length is measured after trimming; for example, "  Ann " counts as 3 characters against
        // the minimum and maximum.
        var str = nameInput.value != null ? nameInput.value.Trim() : string.Empty;

        var isValid = str.Length >= GameConstants.PlayerNameMinLength && str.Length <= GameConstants.PlayerNameMaxLength;

        submitButton.isEnabled = isValid;

        if (!isValid)
        {
            errorLabel.text = PriroRex.String("UI_INVALIDNAME_BODY", PriroRex.Number(GameConstants.PlayerNameMinLength), PriroRex.Number(GameConstants.PlayerNameMaxLength));
        }
        else
        {
            errorLabel.text = string.Empty;
        }
    }

    private char ValidateCharacter(string text, int charIndex, char addedChar)
    {
        // Symbols and punctuation are not allowed in names
        if (char.IsSymbol(addedChar) || char.IsPunctuation(addedChar))
        {
            // Returning '\0' makes UIInput discard the typed character. Every other character,
            // spaces included, passes through.
            return '\0';
        }

        return addedChar;
    }

    public void OnOkClicked()
    {
        pendingName = nameInput.value != null ? nameInput.value.Trim() : string.Empty;

        // In town, an unchanged name closes the panel without contacting the server. In a dungeon
        // the name is always sent.
        if (!GameController.IsInDungeon && GameController.Instance.UserInformation.UserName == pendingName)
        {
            ClosePanel();
            return;
        }

        GameController.Instance.UIManager.ShowWaitSpinner(WaitSpinnerReason.ChangePlayerName);
        SubmitPendingName();
    }

    void ShowInvalidNameError(string localizedMessage, NameSelectResult result)
    {
        submitButton.isEnabled = false;
        // The panel is hidden while the message box is open. Pressing OK shows it again and
        // re-enables the button.
        gameObject.SetActive(false);
        GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_INVALIDNAME"), localizedMessage, PriroRex.String("UI_OK"), () =>
        {
            submitButton.isEnabled = true;
            gameObject.SetActive(true);
        });
        Analytics.LogEvent(AnalyticsEvents.NameChanged, "Result", result.ToString(), "NewPlayer", GameController.Instance.Game.IsTutorialDungeon.ToString());
    }

    void SubmitPendingName()
    {
        Operations.ChangePlayerName(pendingName);
    }

    void PendingNameAccepted()
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        // The accepted name becomes the stored user name before ClosePanel runs, and ClosePanel
        // copies it back into the field.
        GameController.Instance.UserInformation.UserName = pendingName;
        Analytics.LogEvent(AnalyticsEvents.NameChanged, "Result", NameSelectResult.Success.ToString(), "NewPlayer", GameController.Instance.Game.IsTutorialDungeon.ToString());
        ClosePanel();
    }

    void PendingNameRejected(string suggestedName, ReturnCode returnCode)
    {
        GameController.Instance.UIManager.HideWaitSpinner();

        if (returnCode == ReturnCode.AlreadyInUse)
        {
            // When the name is taken and a suggestion was sent, the suggestion goes into the field
            // and the error label names both names before the message box opens.
            if (!string.IsNullOrEmpty(suggestedName))
            {
                nameInput.value = suggestedName;
                errorLabel.text = PriroRex.String("UI_SELECTNAME_FAIL_SUGGESTION", pendingName, suggestedName);
            }

            ShowInvalidNameError(PriroRex.String("UI_INVALIDNAME_EXISTS"), NameSelectResult.TakenName);
        }
        else
        {
            // Any other return code is reported with the name length rule.
            ShowInvalidNameError(PriroRex.String("UI_INVALIDNAME_BODY", PriroRex.Number(GameConstants.PlayerNameMinLength), PriroRex.Number(GameConstants.PlayerNameMaxLength)), NameSelectResult.FailedToSubmit);
        }
    }

    public void SetCloseCallback(Action callback)
    {
        closeCallback = callback;
    }

    protected override void ClosePanel()
    {
        base.ClosePanel();

        // Resets the field to the stored name, so a rejected or abandoned entry is not shown the
        // next time.
        nameInput.value = GameController.Instance.UserInformation.UserName ?? string.Empty;

        if (GameController.Instance.Game.IsTutorialDungeon)
        {
            Analytics.LogTutorial(TutorialAnalyticSteps.EnteredName);
        }

        // The callback set through SetCloseCallback runs on every close, after the tutorial step
        // is logged.
        if (closeCallback != null)
        {
            closeCallback();
        }
    }
}
