/*
 * Fills one guild row from a SerializableGuild in Init and passes clicks to ClickedAction along
 * with the row itself. The name, member count and privacy text come from PriroRex.String keys,
 * numbers go through PriroRex.Number, and the icon is spawned under iconSprite by the UI manager's
 * icon factory.
 */
using System;
using UnityEngine;

public class GuildListItem : MonoBehaviour
{
    [SerializeField]
    private GameObject iconSprite;
    [SerializeField]
    private UILabel nameLabel;
    [SerializeField]
    private UILabel membersLabel;
    [SerializeField]
    private UILabel eventPointsLabel;
    [SerializeField]
    private UILabel privacyLabel;

    public System.Action<GuildListItem> ClickedAction;

    public Photon.MmoDemo.Common.SerializableGuild GuildData { get; private set; }

    public void Init(Photon.MmoDemo.Common.SerializableGuild guild)
    {
        this.GuildData = guild;
        this.nameLabel.text = PriroRex.String(
            "UI_GUILD_NAME_LABEL", 
            new string[1] { guild.Name });
            
        var reportableVal = PriroRex.Number(guild.MemberCount);
        // A count of exactly 1 uses the singular key; 0 and anything above 1 use the plural key.
        this.membersLabel.text = (guild.MemberCount == 1) 
            ? PriroRex.String("UI_GUILD_MEMBER_COUNT", new string[1] { reportableVal })
            : PriroRex.String("UI_GUILD_MEMBER_COUNT_PLURAL", new string[1] { reportableVal });
        this.eventPointsLabel.text = PriroRex.Number(guild.EventPoints);
        // Any privacy value other than Private, unknown values included, shows the public text.
        switch (guild.Privacy) {
            case Photon.MmoDemo.Common.Guild.Privacy.Public:
            default:
                this.privacyLabel.text = PriroRex.String("UI_Public");
            break;
            case Photon.MmoDemo.Common.Guild.Privacy.Private:
                this.privacyLabel.text = PriroRex.String("UI_Private");
            break;
        }
        GameController.Instance.UIManager.IconFactory.SpawnIconImmediately(guild.IconId, this.iconSprite);
    }

    public void OnClicked()
    {
        if (ClickedAction != null)
        {
            ClickedAction(this);
        }
    }
}
