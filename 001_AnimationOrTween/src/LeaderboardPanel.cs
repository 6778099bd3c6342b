/*
 * Shows a paged, server-fed ranking list of either players or guilds. The four filter button
 * handlers and the two page buttons send requests through Operations and show a wait spinner.
 * Results come back through the server events that are subscribed while the panel is enabled, and
 * the handlers rebuild the grid through BuildUserList or BuildGuildList. The processInput flag
 * makes repeated filter clicks do nothing until a list has been built or the panel is hidden. The
 * best and worst ranks on screen drive paging, and each time the panel becomes visible after a
 * hide it replays the last chosen filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

public class LeaderboardPanel : NGPanel
{
    /// <summary>
    /// Indexes into the rankStats array sent by the server: element 0 is the best rank on this page
    /// and element 1 is the total number of ranks.
    /// </summary>
    public enum RankStats
    {
        BestRank,
        TotalRanks
    };

    public enum LeaderboardMode
    {
        User,
        Guild
    };

    /// <summary>
    /// Remembers which filter was last requested so RefreshLeaderboards can repeat it; the default
    /// value, YourRank, is what the first refresh uses.
    /// </summary>
    private enum ButtonMode
    {
        YourRank,
        AllRank,
        YourGuild,
        AllGuilds
    };

    /// <summary>
    /// Starts true so the first time the panel is shown it loads data; cleared once a refresh runs,
    /// and set again on hide or Back.
    /// </summary>
    private bool shouldRefresh = true;
    /// <summary>
    /// Cleared by the filter buttons and set again after a list is built or the panel is hidden, so
    /// repeated filter clicks are ignored until then.
    /// </summary>
    private bool processInput = true;

    [SerializeField]
    private UIGrid listGrid;
    [SerializeField]
    private UIScrollView listPanel;
    [SerializeField]
    private UILabel ranksDisplayedLabel;
    [SerializeField]
    private UILabel currentLeaderboardLabel;
    [SerializeField]
    private GameObject userItemPrefab;
    [SerializeField]
    private GameObject guildItemPrefab;
    [SerializeField]
    private UIButton pageUpBtn;
    [SerializeField]
    private UIButton pageDownBtn;
    [SerializeField]
    private UIButton myGuildBtn;
    [SerializeField]
    private UILabel searchStatusLabel;

    /// <summary>
    /// Rank range of the rows now shown; the page buttons compute their next request from these,
    /// and UpdateDisplayedRanks prints them.
    /// </summary>
    private int currentBestRankDisplayed = 0;
    private int currentWorstRankDisplayed = 0;
    /// <summary>
    /// Set only by the YourRank filter; when true and the user's own row is built, the list scrolls
    /// to that row after the grid repositions.
    /// </summary>
    private bool makePlayerVisible = false;
    private GameObject playerItem = null;
    private LeaderboardMode _currentMode;
    private ButtonMode buttonMode;

    /// <summary>
    /// Setting the mode also updates the heading label, so assign through this property rather than
    /// through the field.
    /// </summary>
    private LeaderboardMode CurrentMode
    {
        get { return _currentMode; }
        set
        {
            _currentMode = value;
            currentLeaderboardLabel.text = _currentMode ==
                                           LeaderboardMode.Guild
                                               ? PriroRex.String("UI_Guilds")
                                               : PriroRex.String("UI_Players");
        }
    }

    void Awake()
    {
        // Goes through the property so the heading label is filled before any data arrives.
        CurrentMode = LeaderboardMode.User;
    }

    void OnEnable()
    {
        // Each subscription is paired with a removal in OnDisable, so a disabled panel gets no
        // server callbacks and a handler is not added twice.
        GameController.Instance.Game.ServerEvents.UserLeaderboardDataReceived +=
            OnUserDataReceived;
        GameController.Instance.Game.ServerEvents.UserLeaderboardDataReceivedFailed +=
            OnUserDataReceivedFailed;
        GameController.Instance.Game.ServerEvents.GuildLeaderboardDataReceived +=
            OnGuildDataReceived;
        GameController.Instance.Game.ServerEvents.GuildLeaderboardDataReceivedFailed +=
            OnGuildDataReceivedFailed;
    }

    void OnDisable()
    {
        GameController.Instance.Game.ServerEvents.UserLeaderboardDataReceived -=
            OnUserDataReceived;
        GameController.Instance.Game.ServerEvents.UserLeaderboardDataReceivedFailed -=
            OnUserDataReceivedFailed;
        GameController.Instance.Game.ServerEvents.GuildLeaderboardDataReceived -=
            OnGuildDataReceived;
        GameController.Instance.Game.ServerEvents.GuildLeaderboardDataReceivedFailed -=
            OnGuildDataReceivedFailed;
    }

    protected override void OnVisibilityChanged()
    {
        SetControllerLock(Visible);
        base.OnVisibilityChanged();
        if (Visible)
        {
            // only enable the MyGuild button if we are in a guild
            bool enableMyGuildButton =
                GameController.Instance.Game.Avatar.GuildName.HasBeenSet &&
                !string.IsNullOrEmpty(GameController.Instance.Game.Avatar.GuildName.Value);
            myGuildBtn.isEnabled = enableMyGuildButton;
            // Reopening after a hide replays the last filter; being shown again without a hide in
            // between does not.
            if (shouldRefresh == true)
            {
                shouldRefresh = false;
                RefreshLeaderboards();
            }
        }
        else
        {
            // Hiding resets both flags, so a request still pending when the panel closed does not
            // keep input blocked on the next open.
            shouldRefresh = true;
            processInput = true;
        }
    }

    public void OnUserDataReceived(Dictionary<int, SerializableLeaderboardItem> leaderboardItems, int[] rankStats)
    {
        // Any player result switches the panel to player mode, which also decides which request
        // the page buttons send next.
        this.CurrentMode = LeaderboardMode.User;

        // if there are no leaderboards to display
        searchStatusLabel.gameObject.SetActive(leaderboardItems.Count <= 0);
        // The text is set every time, but the label is visible only when the result dictionary is
        // empty.
        searchStatusLabel.text = PriroRex.String("LEADERBOARD_NO_RANKINGS_FOUND");

        BuildUserList(leaderboardItems, rankStats);
    }

    public void OnUserDataReceivedFailed(ReturnCode returnCode)
    {
        // Hides the spinner and shows a generic services-down message; the return code is not
        // inspected.
        GameController.Instance.UIManager.HideWaitSpinner();

        GameController.Instance.UIManager.ShowMessageBox(
            PriroRex.String("UI_SERVICES_DOWN_TITLE"),
            PriroRex.String("UI_SERVICES_DOWN"),
            PriroRex.String("UI_OK"),
            null);
    }

    public void OnGuildDataReceivedFailed(ReturnCode returnCode)
    {
        GameController.Instance.UIManager.HideWaitSpinner();

        GameController.Instance.UIManager.ShowMessageBox(
            PriroRex.String("UI_SERVICES_DOWN_TITLE"),
            PriroRex.String("UI_SERVICES_DOWN"),
            PriroRex.String("UI_OK"),
            null);
    }

    public void OnGuildDataReceived(GuildLeaderboardDataReceivedEventArgs eventArgs)
    {
        // Any guild result switches the panel to guild mode, and the page buttons then request
        // guild pages.
        this.CurrentMode = LeaderboardMode.Guild;

        // if there are no leaderboards to display
        searchStatusLabel.gameObject.SetActive(eventArgs.guildNames.Length <= 0);
        searchStatusLabel.text = PriroRex.String("LEADERBOARD_NO_GUILD_RANKINGS_FOUND");

        // The parallel arrays in the event args are read at the same index for each guild.
        BuildGuildList(eventArgs.guildNames, eventArgs.guildIds, eventArgs.guildIconIds,
            eventArgs.guildMemberCounts, eventArgs.guildScores,
            eventArgs.rankStats);
    }

    public void OnAllPlayersButtonClicked()
    {
        // Ignored while an earlier filter request has not yet produced a list.
        if (!processInput) return;
        processInput = false;
        buttonMode = ButtonMode.AllRank;
        // Starts from rank 1 with one page of rows and does not scroll to the user's row.
        makePlayerVisible = false;
        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.GetLeaderboardList);
        Operations.GetLeaderboardList(1, GameConstants.MaxLeaderboardItemsPerPage);
    }

    public void OnYourRankButtonClicked()
    {
        if (!processInput) return;
        processInput = false;
        buttonMode = ButtonMode.YourRank;
        makePlayerVisible = true;
        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.DisplayMyLeaderboardRank);
        Operations.DisplayMyLeaderboardRank();
    }

    public void OnYourGuildButtonClicked()
    {
        if (!processInput) return;
        processInput = false;
        buttonMode = ButtonMode.YourGuild;
        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.DisplayMyGuildLeaderboardRank);
        Operations.DisplayMyGuildLeaderboardRank();
    }

    public void OnAllGuildsButtonClicked()
    {
        if (!processInput) return;
        processInput = false;
        buttonMode = ButtonMode.AllGuilds;
        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.GetGuildLeaderboardList);
        Operations.GetGuildLeaderboardList(1, GameConstants.MaxLeaderboardItemsPerPage);
    }

    public void OnPageUpButtonClicked()
    {
        // Already on the first page, so there is nothing to request.
        if (currentBestRankDisplayed == 1)
        {
            return;
        }

        // Steps back one page but never below rank 1. With a page size of 20, best 21 gives 1 to
        // 20, and best 11 gives start max(-9, 1) = 1 and end 20.
        int start = Math.Max(currentBestRankDisplayed - GameConstants.MaxLeaderboardItemsPerPage, 1);
        int end = start + GameConstants.MaxLeaderboardItemsPerPage - 1;

        // The mode comes from the last received result, not from buttonMode.
        switch (CurrentMode)
        {
            case LeaderboardMode.Guild:
                Operations.GetGuildLeaderboardList(start, end);
                break;
            default:
                Operations.GetLeaderboardList(start, end);
                break;
        }

        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.GetMoreLeaderboardResults);
    }

    public void OnPageDownButtonClicked()
    {
        // Requests the page right after the last rank shown: worst 40 with a page size of 20 gives
        // 41 to 60. Unlike the filter buttons, paging neither checks nor clears processInput.
        int start = currentWorstRankDisplayed + 1;
        int end = start + GameConstants.MaxLeaderboardItemsPerPage - 1;

        switch (CurrentMode)
        {
            case LeaderboardMode.Guild:
                Operations.GetGuildLeaderboardList(start, end);
                break;
            default:
                Operations.GetLeaderboardList(start, end);
                break;
        }

        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.GetMoreLeaderboardResults);
    }

    public void OnBackButtonClicked()
    {
        // Forces a reload the next time the panel is shown.
        shouldRefresh = true;
        ClosePanel();
    }

    public void OnLeaderboardRewardsClicked()
    {
        GameController.Instance.UIManager.PushMenu<EventPrizesPanel>(true).Init(RewardsPanelMode.Leaderboard);
    }

    public void BuildUserList(Dictionary<int, SerializableLeaderboardItem> leaderboardItems, int[] rankStats)
    {
        // The expected last rank assumes a full page. Best 21 with a page size of 20 gives
        // worstRank 40, so page down is enabled only if the total exceeds 40.
        int bestRank = rankStats[(int)RankStats.BestRank];
        int worstRank = bestRank - 1 + GameConstants.MaxLeaderboardItemsPerPage;

        pageUpBtn.isEnabled = bestRank > 1;
        pageDownBtn.isEnabled = rankStats[(int)RankStats.TotalRanks] > worstRank;

        GameController.Instance.UIManager.HideWaitSpinner();

        // Old rows are destroyed before new ones are added, so the grid holds only this page.
        Util.DestroyAndDetachAllChildren(listGrid.gameObject);

        currentBestRankDisplayed = rankStats[(int)RankStats.BestRank];
        // The range starts collapsed at the best rank; the loop then moves the worst end to each
        // entry's key in turn, ending at the last one enumerated.
        currentWorstRankDisplayed = currentBestRankDisplayed;

        playerItem = null;
        // Each dictionary key is the rank shown on its row.
        foreach (KeyValuePair<int, SerializableLeaderboardItem> entry in leaderboardItems)
        {
            GameObject item = NGUITools.AddChild(listGrid.gameObject, userItemPrefab);
            if (item == null)
            {
                Debug.Log("Could not instantiate user list item prefab");
                // A failed instantiate stops adding rows, but the rows built so far are still laid
                // out below.
                break;
            }

            LeaderboardPlayerListItem leaderboardItem = item.GetComponent<LeaderboardPlayerListItem>();
            if (leaderboardItem != null)
            {
                leaderboardItem.Init(listPanel.panel, entry.Key, entry.Value.UserName,
                                     entry.Value.GuildName, entry.Value.EventPoints);
            }


            // Matches on user ID rather than name; playerItem keeps the last matching row.
            if (entry.Value.UserID == GameController.Instance.UserInformation.UserID)
            {
                // set the current player as selected
                item.GetComponent<UIToggle>().startsChecked = true;
                playerItem = item;
            }

            currentWorstRankDisplayed = entry.Key;
        }

        // The scroll must wait until the grid has placed the rows, so it is attached to the grid's
        // reposition callback instead of running now.
        if (makePlayerVisible && playerItem != null)
        {
            listGrid.onReposition += OnGridReposition;
        }

        // The scroll position is reset and the cell width matched to the panel before
        // repositioning, so rows span the panel and start at the top.
        listPanel.ResetPosition();
        listGrid.cellWidth = listPanel.panel.width;
        listGrid.repositionNow = true;
        listGrid.Reposition();

        DelayedUpdateScrollBar(listPanel);

        UpdateDisplayedRanks();
        // Filter buttons respond again only once the list is complete.
        processInput = true;
    }

    public void BuildGuildList(string[] guildNames, string[] guildIds, int[] guildIconIds, int[] guildMemberCounts,
                               int[] guildScores, int[] rankStats)
    {
        //Don't allow going up a page when user is already at the top
        pageUpBtn.isEnabled = rankStats[(int)RankStats.BestRank] > 1;
        
        // A short page means nothing follows. Otherwise page down stays on only while the total
        // exceeds best plus rows shown: best 1, 20 rows and total 25 gives 25 <= 21 false, so it
        // is enabled.
        int listSize = guildNames.Count();
        if (listSize < GameConstants.MaxLeaderboardItemsPerPage)
        {
            pageDownBtn.isEnabled = false;
        }
        else if (rankStats[(int)RankStats.TotalRanks] <= rankStats[(int)RankStats.BestRank] + guildNames.Count())
        {
            pageDownBtn.isEnabled = false;
        }
        else
        {
            pageDownBtn.isEnabled = true;
        }

        GameController.Instance.UIManager.HideWaitSpinner();

        Util.DestroyAndDetachAllChildren(listGrid.gameObject);

        currentBestRankDisplayed = rankStats[(int)RankStats.BestRank];
        currentWorstRankDisplayed = currentBestRankDisplayed;

        // Guild ranks are not sent per row; they count up from the best rank, one per array index.
        int rank = rankStats[(int)RankStats.BestRank];

        int num = guildNames.Length;
        for (int i = 0; i < num; i++)
        {
            GameObject item = NGUITools.AddChild(listGrid.gameObject, guildItemPrefab);
            if (item == null)
            {
                Debug.Log("Could not instantiate user list item prefab");
                break;
            }

            LeaderboardGuildListItem leaderboardItem = item.GetComponent<LeaderboardGuildListItem>();
            if (leaderboardItem != null)
            {
                leaderboardItem.Init(listPanel.panel, rank, guildNames[i],
                                     guildIds[i], guildIconIds[i], guildMemberCounts[i], guildScores[i]);
                // Each row forwards its name and id to OnGuildClicked; the rows are destroyed on
                // the next rebuild.
                leaderboardItem.ClickedAction += new Action<string, string>(OnGuildClicked);
            }

            // The user's guild row is matched by name, not by id.
            if (GameController.Instance.Game.Avatar.GuildName.HasBeenSet &&
                guildNames[i] == GameController.Instance.Game.Avatar.GuildName.Value)
            {
                // set the current guild as selected
                item.GetComponent<UIToggle>().startsChecked = true;
            }

            currentWorstRankDisplayed = rank;
            ++rank;
        }

        listPanel.ResetPosition();
        listGrid.cellWidth = listPanel.panel.width;
        listGrid.repositionNow = true;
        listGrid.Reposition();

        DelayedUpdateScrollBar(listPanel);

        UpdateDisplayedRanks();
        processInput = true;
    }

    private void UpdateDisplayedRanks()
    {
        string bestRank = PriroRex.Number(currentBestRankDisplayed);
        string worstRank = PriroRex.Number(currentWorstRankDisplayed);

        // Both ends are formatted through PriroRex.Number before being placed into the localized
        // range string.
        ranksDisplayedLabel.text = PriroRex.String("UI_RANKS_NUM_THROUGH_NUM", new[] { bestRank, worstRank });
    }

    void OnGridReposition()
    {
        // Unsubscribes first so the scroll happens for this one reposition only.
        listGrid.onReposition -= OnGridReposition;
        PutPlayerInView(playerItem);
    }

    private void PutPlayerInView(GameObject player)
    {
        // Turns the row's local y into a row count, compares it with how many whole rows fit in
        // the panel, and scrolls up by the overflow. Example: cell height 50 and y -400 give -450,
        // so 9 rows; panel height 300 fits 6 rows; 9 / 6 = 1.5, so 0.5 of 300, which is 150 units,
        // is moved.
        float cellHeight = listGrid.cellHeight;
        // calculate the number of rows between the player and the top of the panel
        float rowMinusOneDistanceAboveCenter = player.transform.localPosition.y - cellHeight;
        float rowsAboveCenter = Mathf.Abs(rowMinusOneDistanceAboveCenter / cellHeight);
        float rowsInPanel = Mathf.Floor(listPanel.panel.height / cellHeight);
        float researchRowPerc = rowsAboveCenter / rowsInPanel;
        // if the player is below the top of the clip panel, move them into view
        if (researchRowPerc > 1f)
        {
            float hiddenRowsPerc = researchRowPerc - 1.0f;
            float listHeight = cellHeight * rowsInPanel;
            Vector3 moveAmount = Vector3.up * (listHeight * hiddenRowsPerc);
            listPanel.MoveRelative(moveAmount);
        }
    }

    public void OnGuildClicked(string guildName, string guildId)
    {
        GuildPanel panel = GameController.Instance.UIManager.PushMenu<GuildPanel>(true);
        panel.OnOpen(guildName, guildId, "Leaderboard");
    }

    private void RefreshLeaderboards()
    {
        // Repeats the last filter through its click handler, so the same processInput guard and
        // spinner apply.
        switch (buttonMode)
        {
            case ButtonMode.AllGuilds:
                OnAllGuildsButtonClicked();
                break;
            case ButtonMode.AllRank:
                OnAllPlayersButtonClicked();
                break;
            case ButtonMode.YourGuild:
                OnYourGuildButtonClicked();
                break;
            //The YourRank button is the most logical one to be the default self type button, which is why it
            //is the default case 
            case ButtonMode.YourRank:
            default:
                OnYourRankButtonClicked();
                break;
        }

        //There is no easy way to track whether or not players are viewing the leaderboards, so adding a log here will help
        //track user activity.
        Analytics.LogEvent(AnalyticsEvents.LeaderboardsViewed, "FilterType", buttonMode.ToString());
    }
}
