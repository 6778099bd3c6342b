/*
 * Fills one player leaderboard row in Init: rank and score go through PriroRex.Number and the name
 * is shown as given. The guild name is formatted through a key unless it is the literal "----",
 * which is shown unchanged. The toggle is turned off, and the background and any collider are
 * sized to the panel width minus 10.
 */
using System;
using UnityEngine;

public class LeaderboardPlayerListItem : MonoBehaviour
{
    private const int borderWidth = 5;

    [SerializeField]
    public UILabel playerRankLabel;
    [SerializeField]
    public UILabel playerNameLabel;
    [SerializeField]
    public UILabel playerGuildNameLabel;
    [SerializeField]
    public UILabel playerScoreLabel;
    [SerializeField]
    private UIToggle toggle;
    [SerializeField]
    private UIWidget background;

    public void Init(UIPanel parent, int rank, string name, string guildName, int score)
    {
        playerRankLabel.text = PriroRex.Number(rank);
        playerNameLabel.text = name;
        playerGuildNameLabel.text = (guildName == "----") ? guildName : PriroRex.String("UI_GUILD_NAME_LABEL", new string[1] { guildName });
        playerScoreLabel.text = PriroRex.Number(score);
        toggle.value = false;

        int width = Mathf.FloorToInt(parent.width - (borderWidth * 2));
        background.width = width;
        // also adjust the collider box
        var box = this.GetComponent<BoxCollider>();
        if (box != null)
        {
            var size = box.size;
            box.size = new Vector3(width, size.y, size.z);
        }
    }
}
