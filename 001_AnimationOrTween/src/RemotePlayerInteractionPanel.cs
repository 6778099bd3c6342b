/*
 * Offers actions on another player: viewing their guild, inviting them to the local player's guild
 * and viewing their hero's stats. Init stores the remote guild name and id and enables the
 * buttons. The remotePlayerUserName, GuildFull and RemotePlayerAlreadyInGuild properties are read
 * when the invite button is clicked.
 */
using System;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

public class RemotePlayerInteractionPanel : NGPanel
{

	[SerializeField]
	private UILabel userName;

	[SerializeField]
	private UIButton viewGuildButton;
	[SerializeField]
	private UILabel inviteButtonLabel;
	[SerializeField]
	private UIButton inviteToGuildButton;

    public bool GuildFull {get; set;}

    public bool RemotePlayerAlreadyInGuild {get; set;}

	private string remotePlayerGuildName;
	private string remotePlayerGuildId;

	private string _remotePlayerUserName;
    public string remotePlayerUserName
    {
        get
        {
            return _remotePlayerUserName;
        }
        set
        {
            // Setting the name also updates the on-screen label, so the userName label must be
            // assigned before this is set.
            _remotePlayerUserName = value;
            this.userName.text = _remotePlayerUserName;
        }
    }

	public void Init(string playerGuildName, string remotePlayerGuildName, string remotePlayerGuildId)
	{
		this.remotePlayerGuildName = remotePlayerGuildName;
		this.remotePlayerGuildId = remotePlayerGuildId;
		
		// Viewing a guild needs the remote player to have one, and inviting needs the local player
		// to have one. A null or empty name disables the matching button.
		this.viewGuildButton.isEnabled = !String.IsNullOrEmpty(remotePlayerGuildName);
		this.inviteToGuildButton.isEnabled = !String.IsNullOrEmpty(playerGuildName);
		
		this.inviteButtonLabel.text = PriroRex.String("UI_INVITE_TO_GUILD");
	}

    public void ChangeInviteButtonText(string newText, bool enableButton)
    {
        this.inviteButtonLabel.text = newText;
        this.inviteToGuildButton.isEnabled = enableButton;
    }

	public void OnViewGuildClicked()
	{
        GameController.Instance.UIManager.PushMenu<GuildPanel>().OnOpen(remotePlayerGuildName, remotePlayerGuildId, "InspectedPlayer");
		this.Visible = false;
	}

	public void OnInviteToGuildClicked()
	{
        // Already-in-guild is checked before guild-full, so a player meeting both sees only the
        // first message. Only when neither holds is the invite sent, with the current avatar's
        // guild id and privacy.
        if(this.RemotePlayerAlreadyInGuild)
        {
            GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_INVITE_ALREADY_THERE_TITLE"), PriroRex.String("UI_INVITE_ALREADY_THERE_BODY"), PriroRex.String("UI_OK"), null);
        }
        else if(this.GuildFull)
        {
            GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_INVITE_GUILD_FULL_TITLE"), PriroRex.String("UI_INVITE_GUILD_FULL_BODY"), PriroRex.String("UI_OK"), null);
        }
        else
        {
            Operations.InvitePlayerToGuild(this.remotePlayerUserName, "inspection panel", ((Item)GameController.Instance.CurrentAvatar).GuildId.Value,  ((Item)GameController.Instance.CurrentAvatar).GuildPrivacy.Value);
        }
	}
	
	public void OnViewStatsClicked()
	{
		// The hero id comes from the HUD's remote player data, not from this panel, and an unknown
		// id does nothing.
		HeroDefinition heroDef = HeroDefinitionController.Instance.FindById(GameController.Instance.UIManager.HUD.RemotePlayerData.heroId);
		if (heroDef == null)
		{
			return;
		}

		HeroCardPanel panel = GameController.Instance.UIManager.PushMenu<HeroCardPanel>();
		panel.Init(heroDef);
	}

	public void OnBackClicked()
	{
		Visible = false;
	}
}
