/*
 * Holds the widgets and member data for one guild member row; these are filled in from outside
 * through public fields. Kick and promote clicks are passed to the assigned callbacks with the row
 * itself, and a callback that is not assigned makes its click do nothing.
 */
using System;
using UnityEngine;

public class GuildMemberListItem : MonoBehaviour {

    public UILabel guildRankLabel;
    public UILabel nameLabel;
    public UILabel activeLabel;
    public UILabel globalRankLabel;
    public UILabel eventPointsLabel;
    public UIButton editButton;
    public UIButtonPopupList popupList;

    public System.Action<GuildMemberListItem> KickButtonClickedAction;
    public System.Action<GuildMemberListItem> PromoteButtonClickedAction;

    public Photon.MmoDemo.Common.SerializableGuildMember guildMember;

    public void OnKickButtonClicked()
    {
        if (KickButtonClickedAction != null)
        {
            KickButtonClickedAction(this);
        }
    }

    public void OnPromoteButtonClicked()
    {
        if (PromoteButtonClickedAction != null)
        {
            PromoteButtonClickedAction(this);
        }
    }
}
