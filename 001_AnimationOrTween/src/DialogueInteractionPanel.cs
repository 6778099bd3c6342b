/*
 * Shows a dialogue popup with a title, body text and an optional button that jumps to another game
 * menu, placed at a fixed viewport point. Set is the entry point. It checks the integer menu code
 * against DialogueGotoMenu and stores it in gotoMenu. It then fills the button's label and icon
 * from two matching switches and positions the panel. The OK button closes the popup and ends the
 * interaction. The GOTO button does the same and then opens the menu stored by the last Set call.
 */
using UnityEngine;
using Photon.MmoDemo.Common;
using System;

public class DialogueInteractionPanel : NGPanel
{
    [SerializeField]
    UILabel title;

    [SerializeField]
    UILabel dialogueText;

    [SerializeField]
    UIButton gotoButton;

    [SerializeField]
    UILabel gotoLabel;

    [SerializeField]
    UISprite gotoSprite;

    /// <summary>
    /// Holds the checked target menu, or (DialogueGotoMenu)(-1) when the button is hidden.
    /// OnGOTOButtonPressed reads it after the popup has closed.
    /// </summary>
    DialogueGotoMenu gotoMenu;

    /// <summary>
    /// Viewport coordinates run 0 to 1 across the screen, so the default 0.5, 0.5 centers the
    /// panel. The z value is passed to ViewportToWorldPoint as depth from the camera.
    /// </summary>
    [SerializeField]
    Vector3 viewportOffset = new Vector3(0.5f, 0.5f, 0);

    /// <summary>
    /// Title and text are used as given, with no lookup here. The menu code is checked rather than
    /// cast directly, so an unknown number never reaches the switches.
    /// </summary>
    public void Set(string titlePreLocalized, string textPreLocalized, int gotoMenu)
    {
        title.text = titlePreLocalized;
        dialogueText.text = textPreLocalized;
        if (Enum.IsDefined(typeof(DialogueGotoMenu), gotoMenu))
            this.gotoMenu = (DialogueGotoMenu)gotoMenu;
        else
        {
            Debug.LogWarning("requested dialog goto menu that isn't defined in this client -- " + gotoMenu, this);
            // Any integer that is not a declared enum value is stored as -1, and the next check
            // treats that as no button.
            this.gotoMenu = (DialogueGotoMenu)(-1);
        }

        bool showButton = this.gotoMenu != (DialogueGotoMenu)(-1);
        NGUITools.SetActive(gotoButton.gameObject, showButton);
        // Label and icon are only refreshed when the button is visible, so a hidden button keeps
        // whatever it showed before.
        if (showButton)
        {
            SetGotoButtonText();
            SetGotoButtonIcon();
        }

        SetPosition();
    }

    /// <summary>
    /// Each case should stay in step with GetDialogueIcon and OnGOTOButtonPressed. A value without
    /// a case here shows its enum name as the label.
    /// </summary>
    private void SetGotoButtonText()
    {
        switch (gotoMenu)
        {
            case DialogueGotoMenu.Map:
                gotoLabel.text = PriroRex.String("UI_GOTOEVENT");
                break;
            case DialogueGotoMenu.Heroes:
                gotoLabel.text = PriroRex.String("UI_GOTOHEROES");
                break;
            case DialogueGotoMenu.Mail:
                gotoLabel.text = PriroRex.String("UI_GOTOINBOX");
                break;
            case DialogueGotoMenu.Leaderboard:
                gotoLabel.text = PriroRex.String("UI_GOTOLEADERBOARD");
                break;
            case DialogueGotoMenu.HeroTraining:
                gotoLabel.text = PriroRex.String("UI_GOTOHEROTRAINING");
                break;
            case DialogueGotoMenu.HeroSummoning:
                gotoLabel.text = PriroRex.String("UI_GOTOSUMMONHERO");
                break;
            case DialogueGotoMenu.HeroEvolution:
                gotoLabel.text = PriroRex.String("UI_GOTOHEROEVOLUTION");
                break;
            default:
                Debug.LogWarning("Unknown dialog goto menu " + gotoMenu, this);
                gotoLabel.text = gotoMenu.ToString(); // Fallback to the enum name.
                break;
        }
    }

    private void SetGotoButtonIcon()
    {
        string iconName = GetDialogueIcon(gotoMenu);
        // An empty name from GetDialogueIcon hides the sprite instead of assigning a sprite name
        // that doesn't exist.
        gotoSprite.enabled = !string.IsNullOrEmpty(iconName);
        if (!gotoSprite.enabled)
        {
            return;
        }

        gotoSprite.spriteName = iconName;
        // Tells NGUI the widget changed so the new sprite is drawn.
        gotoSprite.MarkAsChanged();
    }

    private static string GetDialogueIcon(DialogueGotoMenu menu)
    {
        switch (menu)
        {
            case DialogueGotoMenu.Map:
                return "playmap";
            case DialogueGotoMenu.Heroes:
                return "heroes";
            case DialogueGotoMenu.Mail:
                return "mail";
            case DialogueGotoMenu.Leaderboard:
                return "leaderboard";
            case DialogueGotoMenu.HeroSummoning:
                return "summonhero";
            case DialogueGotoMenu.HeroTraining:
                return "trainhero";
            case DialogueGotoMenu.HeroEvolution:
                return "evolve";
            default:
                return string.Empty;
        }
    }

    private void SetPosition()
    {
        // The conversion runs on every Set, so the position follows the current screen size and
        // camera.
        var pos = UICamera.mainCamera.ViewportToWorldPoint(viewportOffset);
        this.transform.position = pos;
    }

    public void OnOKButtonPressed()
    {
        // Pops this popup off the menu stack before ending the interaction.
        GameController.Instance.UIManager.PopMenu();
        InteractionStateController.EndInteraction();
    }

    public void OnGOTOButtonPressed()
    {
        // Closing first means the target menu is pushed after this popup is gone. gotoMenu is a
        // field, so the switch below still sees the stored value.
        OnOKButtonPressed();
        switch (gotoMenu)
        {
            case DialogueGotoMenu.Map:
                GameController.Instance.UIManager.HUD.OnEventButtonClicked();
                break;
            case DialogueGotoMenu.Heroes:
                // The three hero cases push the same HeroDeckTeamPanel and differ only in which
                // state method runs after the push.
                var panel = GameController.Instance.UIManager.PushMenu<HeroDeckTeamPanel>(true);
                panel.OnChangeStateToLoadout();
                Analytics.LogEvent(AnalyticsEvents.HeroButtonTapped, new[] { "location", "InteractionPanel" });
                break;

            case DialogueGotoMenu.Mail:
                GameController.Instance.UIManager.PushMenu<InboxPanel>(true);
                break;

            case DialogueGotoMenu.Leaderboard:
                GameController.Instance.UIManager.PushMenu<LeaderboardPanel>(true);
                break;

            case DialogueGotoMenu.HeroTraining:
                // Goes right to the train sub-menu.
                var heroPanel = GameController.Instance.UIManager.PushMenu<HeroDeckTeamPanel>(true);
                heroPanel.OnChangeStateToTrain();
                break;

            case DialogueGotoMenu.HeroSummoning:
                GameController.Instance.UIManager.PushMenu<SummonHeroesPanel>(true);
                break;

            case DialogueGotoMenu.HeroEvolution:
                // goes right to the evolve sub-menu.
                var heroEvolvePanel = GameController.Instance.UIManager.PushMenu<HeroDeckTeamPanel>(true);
                heroEvolvePanel.OnChangeStateToEvolve();
                break;
            // Reached for -1 or any value without a case; it only logs.
            default:
                Debug.LogError("unknown/unhandled goto menu " + gotoMenu, this);
                break;
        }
    }
}
