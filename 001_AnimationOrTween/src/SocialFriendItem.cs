/*
 * Holds one friend's display data and fills a friend row from it. Init sets the labels, shows a
 * rank or an unranked text, starts the avatar download outside the editor and hides the View Guild
 * popup entry when the friend has no guild; ViewGuild opens that guild. MakeFacebookAvatarImageURL
 * builds a Graph picture URL for a given size.
 */
using UnityEngine;

[System.Serializable]
public class SocialFriendData
{
    public string name;
    public string gameName;
    public string guildName;
    public string guildId;
    public int leaderboardRank;
    public string iconURL;
}

public class SocialFriendItem : MonoBehaviour
{
    public enum IconType : byte
    {
        noType,
        square,
        small,
        normal,
        large
    }
    public UISprite defaultPicture;
    public UITexture downloadedPicture;
    public UILabel nameLabel;
    public UILabel gameNameLabel;
    public UILabel guildNameLabel;
    public UILabel leaderboardRankLabel;

    private string guildId;

    [SerializeField] private UIButtonPopupList popupList;

    public void Init(Transform parent, SocialFriendData friendData)
    {
        nameLabel.text = friendData.name;

        guildNameLabel.text = friendData.guildName ?? string.Empty;
        guildId = friendData.guildId;

        gameNameLabel.text = friendData.gameName;
        // A rank of 0 or below counts as unranked.
        if (friendData.leaderboardRank > 0)
        {
            leaderboardRankLabel.text = PriroRex.String("UI_LEADERBOARDRANK", PriroRex.Number(friendData.leaderboardRank));
        }
        else
        {
            leaderboardRankLabel.text = PriroRex.String("UI_UNRANKED");
        }

        popupList.listParent = parent;

        // In the editor the default picture stays. Elsewhere it is hidden once the download
        // completes.
        if (!Application.isEditor)
        {
            var texDown = downloadedPicture.DownloadTexture(friendData.iconURL);
            texDown.onDownloadCompleted += HideDefaultPicture;
        }

        if (string.IsNullOrEmpty(friendData.guildName))
        {
            // The entry is found by its raw label key and turned off when guildName is null or
            // empty.
            var viewGuildButtonDef = popupList.buttonDefs.Find(x => x.label != null && x.label.Equals("UI_ViewGuild"));

            if (viewGuildButtonDef != null)
            {
                viewGuildButtonDef.active = false;
            }
        }
    }

    void HideDefaultPicture()
    {
        NGUITools.SetActive(defaultPicture.gameObject, false);
    }

    public static string MakeFacebookAvatarImageURL(string fbId, IconType iconType)
    {
        switch (iconType)
        {
            case IconType.square:
                return string.Format("http://graph.facebook.com/{0}/picture?type=square", fbId);
            case IconType.small:
                return string.Format("http://graph.facebook.com/{0}/picture?type=small", fbId);
            case IconType.normal:
                return string.Format("http://graph.facebook.com/{0}/picture?type=normal", fbId);
            case IconType.large:
                return string.Format("http://graph.facebook.com/{0}/picture?type=large", fbId);
            // noType, or any other value, gives the URL with no type parameter.
            default:
                return string.Format("http://graph.facebook.com/{0}/picture", fbId);
        }
    }

    public void ViewGuild()
    {
        GuildPanel guildPanel = GameController.Instance.UIManager.PushMenu<GuildPanel>();
        // The guild name is taken from the label, which is empty when the friend had no guild
        // name.
        guildPanel.OnOpen(guildNameLabel.text, guildId, "SocialFriend");
    }
}
