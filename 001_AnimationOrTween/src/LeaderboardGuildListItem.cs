/*
 * Fills one guild leaderboard row and reports clicks to ClickedAction as the guild's name and id.
 * Init sets the rank, name, member count, score and icon sprite, turns the toggle off, and sizes
 * the background and any BoxCollider to the parent panel's width minus a border on each side.
 */
using System;
using UnityEngine;

public class LeaderboardGuildListItem : MonoBehaviour
{
    private const int borderWidth = 5;

    [SerializeField]
    private UILabel guildRankLabel;
    [SerializeField]
    private UILabel guildNameLabel;
    [SerializeField]
    private UILabel guildMemberCountLabel;
    [SerializeField]
    private UILabel guildScoreLabel;
    [SerializeField]
    private UISprite guildIcon;
    [SerializeField]
    private UIToggle toggle;
    [SerializeField]
    private UIWidget background;

    public Action<string, string> ClickedAction;

    /// <summary>
    /// Both fields stay empty until Init runs, so a click before then reports empty strings.
    /// </summary>
    private string guildName = string.Empty;
    private string guildId = string.Empty;

    public void Init(UIPanel parent, int rank, string name, string id, int iconId, int memberCount, int score)
    {
        this.guildName = name;
        this.guildId = id;

        this.guildRankLabel.text = PriroRex.Number(rank);
        this.guildNameLabel.text = PriroRex.String("UI_GUILD_NAME_LABEL", new string[1] { name });
        var reportableVal = PriroRex.Number(memberCount);
        // A count of exactly 1 uses the singular key; every other count uses the plural key.
        this.guildMemberCountLabel.text = (memberCount == 1)
            ? PriroRex.String("UI_GUILD_MEMBER_COUNT", new string[1] { reportableVal })
            : PriroRex.String("UI_GUILD_MEMBER_COUNT_PLURAL", new string[1] { reportableVal });
        this.guildScoreLabel.text = PriroRex.Number(score);
        this.toggle.value = false;

        this.guildIcon.spriteName = GameController.Instance.UIManager.IconFactory.GetSpriteNameForIconId(iconId);

        // Example: a 400-wide panel gives 400 - 2 * 5 = 390 for both the background and the
        // collider.
        int width = Mathf.FloorToInt(parent.width - (borderWidth * 2));
        this.background.width = width;
        // also adjust the collider box
        var box = this.GetComponent<BoxCollider>();
        if (box != null)
        {
            var size = box.size;
            // Only the x size changes, so the clickable area matches the background's width while
            // the collider keeps its height and depth.
            box.size = new Vector3(width, size.y, size.z);
        }

    }

    public void OnClick()
    {
        if (ClickedAction != null)
        {
            ClickedAction(this.guildName, this.guildId);
        }
    }
}
