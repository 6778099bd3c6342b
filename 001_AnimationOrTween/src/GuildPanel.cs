/*
 * Shows one guild's details and member roster, and lets the viewer join, leave, kick, promote and
 * re-sort members. OnOpen fills in what it knows, shows a wait spinner and asks the server for the
 * guild. Server events then arrive through handlers that were subscribed in OnEnable or
 * OnVisibilityChanged. OnGuildReceived fills the header labels and calls BuildList, which rebuilds
 * the row objects and hands off to SortList and UpdateList to order them in the grid. The same
 * panel is reopened through OnRefreshWindow when an admin chat message arrives, and a fresh panel
 * is pushed after a successful join.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GuildPanel : NGPanel 
{
    [SerializeField] private UILabel guildNameLabel;
    [SerializeField] private UILabel eventPointsLabel;
    [SerializeField] private UIButton joinGuildButton;
    [SerializeField] private UIButton leaveGuildButton;
    [SerializeField] private UIGrid listGrid;
    [SerializeField] private UIScrollView listPanel;
    [SerializeField] private GameObject listItemPrefab;
    [SerializeField] private UILabel eventRankLabel;
    [SerializeField] private UILabel guildDescriptionLabel;
    [SerializeField] private UISprite guildIcon;
    [SerializeField] private UILabel guildSizeLabel;
    [SerializeField] private UISprite spriteSortArrow;
    /// <summary>
    /// Added to the selected column toggle's local position to place the sort arrow next to that
    /// column header.
    /// </summary>
    [SerializeField] private Vector3 spriteSortArrowToggleOffset;
    [SerializeField] private UIToggle toggleRank;
    [SerializeField] private UIToggle toggleName;
    [SerializeField] private UIToggle toggleGlobalRank;
    [SerializeField] private UIToggle toggleEP;
    [SerializeField] private UIToggle toggleOnline;
    [SerializeField] private UIPanel popupPanel;
    // Used with gettext to override the label that says guild will be joined if request is accepted vs added immediately
    [SerializeField] private UILabel joinLabel;
    
    private List<GameObject> listItems = new List<GameObject>();
    /// <summary>
    /// Column header toggle whose position the sort arrow follows; it starts on the guild-rank
    /// column in Awake.
    /// </summary>
    private UIToggle lastToggle;
    /// <summary>
    /// Deferred LINQ query over listItems built by SortList; it is only enumerated when UpdateList
    /// re-parents the rows.
    /// </summary>
    private IEnumerable<GameObject> SortedListItems;
    /// <summary>
    /// True when the guild being shown has the same name as the current avatar's guild; it decides
    /// leave vs join buttons and whether admins get edit buttons.
    /// </summary>
    private bool openedWithPlayerGuild;
    /// <summary>
    /// Name and id used to reload the guild; OnGuildReceived replaces them with the values the
    /// server returned.
    /// </summary>
    private string guildNameOpenedWith;
    private string guildIdOpenedWith;
    private string previousPanelForAnalytics;
    
    public enum SortField
    {
        GuildRank,
        Name,
        GlobalRank,
        EP,
        Online
    };

    private SortField _sortBy;
    /// <summary>
    /// Setting the field that is already active flips sortReverse, so a second click on the same
    /// header reverses the order; every set re-sorts the list.
    /// </summary>
    protected SortField SortBy
    {
        get { return _sortBy; }
        set
        {
            if (_sortBy == value)
            {
                sortReverse = !sortReverse;
            }
            _sortBy = value;
            SortList();
        }
    }
    private bool sortReverse;
    /// <summary>
    /// Backing field for GuildStatus; the setter is the way to change it so the buttons stay in
    /// step.
    /// </summary>
    private Photon.MmoDemo.Common.Guild.MemberStatus _guildStatus;

    protected Photon.MmoDemo.Common.Guild.MemberStatus GuildStatus
    {
        get
        {
            return _guildStatus;
        }
        set
        {
            _guildStatus = value;
            UpdateButtons();
        }
    }

    private void Awake()
    {
        // _sortBy defaults to GuildRank (the first enum member), so the arrow starts on the
        // matching toggle.
        lastToggle = toggleRank;
        UpdateSortArrow();
    }

    protected  void OnEnable()
    {
        // These handlers stay subscribed for as long as the component is enabled, even while the
        // panel is hidden.
        GameController.Instance.Game.ServerEvents.GuildReceived += OnGuildReceived;
        GameController.Instance.Game.ServerEvents.GuildReceivedFailed += OnGuildReceivedFailed;
        GameController.Instance.Game.ServerEvents.LeaveGuildSuccessful += OnGuildLeaveSuccessful;
        GameController.Instance.Game.ServerEvents.GuildAdminLeaveFailed += OnGuildAdminLeaveFailed;
        GameController.Instance.Game.ServerEvents.LeaveGuildFailed += OnGuildLeaveFailed;
        GameController.Instance.Game.ServerEvents.JoinGuildRequestSent += OnGuildJoinSent;
    }
    
    protected  void OnDisable()
    {
        GameController.Instance.Game.ServerEvents.GuildReceived -= OnGuildReceived;
        GameController.Instance.Game.ServerEvents.GuildReceivedFailed -= OnGuildReceivedFailed;
        GameController.Instance.Game.ServerEvents.LeaveGuildSuccessful -= OnGuildLeaveSuccessful;
        GameController.Instance.Game.ServerEvents.GuildAdminLeaveFailed -= OnGuildAdminLeaveFailed;
        GameController.Instance.Game.ServerEvents.LeaveGuildFailed -= OnGuildLeaveFailed;
        GameController.Instance.Game.ServerEvents.JoinGuildRequestSent -= OnGuildJoinSent;
        // Tearing down the rows here also unhooks the per-row kick and promote handlers.
        RemoveListItems();
    }

    protected override  void OnVisibilityChanged()
    {
        // Lock follows visibility, so it is set while the panel is shown and cleared when it
        // hides.
        SetControllerLock(Visible);
        base.OnVisibilityChanged();
        
        if (Visible)
        {
            // Join-related and refresh handlers only listen while the panel is visible; they are
            // removed again on hide.
            GameController.Instance.Game.ServerEvents.JoinedGuild += OnGuildJoinSuccessful;
            GameController.Instance.Game.ServerEvents.GuildNameEmpty += OnGuildNameEmpty;
            GameController.Instance.Game.ServerEvents.GuildJoinFailed += OnGuildJoinFailed;
            GameController.Instance.Game.ServerEvents.GuildFull += OnGuildFull;
            GameController.Instance.Game.ServerEvents.GuildAdminChatMessage += OnRefreshWindow;
        }
        else
        {
            GameController.Instance.Game.ServerEvents.JoinedGuild -= OnGuildJoinSuccessful;
            GameController.Instance.Game.ServerEvents.GuildNameEmpty -= OnGuildNameEmpty;
            GameController.Instance.Game.ServerEvents.GuildJoinFailed -= OnGuildJoinFailed;
            GameController.Instance.Game.ServerEvents.GuildFull -= OnGuildFull;
            GameController.Instance.Game.ServerEvents.GuildAdminChatMessage -= OnRefreshWindow;
        }
    }

    public void OnOpen(string guildName, string guildId, string previousPanelForAnalytics)
    {
        // Guild status must already be known from the server to choose the buttons; without it the
        // panel logs an error and asks to close.
        if (!GameController.Instance.CurrentAvatar.GuildStatus.HasBeenSet)
        {
            Debug.LogError("GuildStatus.HasBeenSet == false in GuildPanen.OnOpen", this);
            ClosePanel();
        }
        guildNameLabel.text = guildName;
        guildDescriptionLabel.text = string.Empty;
        guildNameOpenedWith = guildName;
        guildIdOpenedWith = guildId;
        this.previousPanelForAnalytics = previousPanelForAnalytics;
        // Going through the property runs UpdateButtons, but openedWithPlayerGuild is still the
        // value from the previous open at this point.
        GuildStatus = GameController.Instance.CurrentAvatar.GuildStatus.Value;
        
        // The spinner is hidden by OnGuildReceived or a failure handler; if neither arrives within
        // 10 seconds OnTimeout reports a timeout.
        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.GetGuild, 10.0f, this.OnTimeout );
        Photon.MmoDemo.Client.Operations.GetGuild(guildName, guildId);
        // Ownership is decided by comparing guild names, so an unset avatar guild name always
        // counts as another guild.
        if (GameController.Instance.CurrentAvatar.GuildName.HasBeenSet && GameController.Instance.CurrentAvatar.GuildName.Value == guildName)
        {
            openedWithPlayerGuild = true;
        }
        else
        {
            openedWithPlayerGuild = false;
        }
        // Second refresh, now that openedWithPlayerGuild matches the guild being opened.
        UpdateButtons();
        
        if (GuildStatus == Photon.MmoDemo.Common.Guild.MemberStatus.Admin || GuildStatus == Photon.MmoDemo.Common.Guild.MemberStatus.Member)
        {
            Analytics.LogEvent(AnalyticsEvents.GUILD_INFO);
        }
    }

    public void OnBackButtonClicked()
    {
        ClosePanel();
    }
    
    public void OnNotifyButtonClicked()
    {
        // Row toggles share listGrid's hash code as their group (see BuildList), so this finds the
        // one selected row in this list.
        GuildMemberListItem noti = UIToggle.GetActiveToggle(listGrid.GetHashCode()).GetComponent<GuildMemberListItem>();
        Debug.Log("Clicked on the Notification Button " + noti.guildMember.Name);
    }
    
    public void OnJoinGuildButtonClicked()
    {
        // A player who already belongs to a guild has to leave it first, so they are asked to
        // confirm a combined leave-and-join.
        if (GuildStatus == Photon.MmoDemo.Common.Guild.MemberStatus.Admin || GuildStatus == Photon.MmoDemo.Common.Guild.MemberStatus.Member)
        {
            var playerGuild = GameController.Instance.CurrentAvatar.GuildName.Value;
            var joiningGuildName = guildNameLabel.text;
            GameController.Instance.UIManager.ShowMessageBox(
                PriroRex.String("UI_LEAVEGUILD_TITLE"),                                          // title
                PriroRex.String("UI_LEAVEGUILDJOINGUILD_DESCRIPTION", playerGuild, joiningGuildName),     // description
                PriroRex.String("UI_YES"), this.OnConfirmLeaveGuildJoinGuild,     // positive
                PriroRex.String("UI_NO"), null,      // negative
                MessageBox.BackButtonEnum.ButtonTwo);                                                   // messagebox options
        }
        else
        {
            // Stops admin chat messages from re-running OnOpen while the join request is pending;
            // the handler is added back the next time the panel becomes visible.
            GameController.Instance.Game.ServerEvents.GuildAdminChatMessage -= OnRefreshWindow;
            GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.JoinGuild, 10.0f, this.OnTimeout );
            // The request is keyed by the name shown in the header, which OnGuildReceived sets
            // from the server's guild data.
            Photon.MmoDemo.Client.Operations.JoinGuild(guildNameLabel.text);
        }
    }

    public void OnLeaveGuildButtonClicked()
    {
        GameController.Instance.UIManager.ShowMessageBox(
        PriroRex.String("UI_LEAVEGUILD_TITLE"),                                      // title
        PriroRex.String("UI_LEAVEGUILD_DESCRIPTION"),                                // description
        PriroRex.String("UI_YES"), this.OnLeaveGuildConfirm,  // positive
        PriroRex.String("UI_NO"), null,                  // negative
        MessageBox.BackButtonEnum.ButtonTwo);                                               // messagebox options
    }

    public void OnGuildRankSortButtonClicked()
    {
        // Switching to a new column always starts ascending: sortReverse is cleared before SortBy
        // is set. Because the field then differs, the setter does not flip it. Clicking the same
        // column again skips this reset, and the setter flips the direction.
        if (SortBy != SortField.GuildRank)
        {
            sortReverse = false;
        }
        // lastToggle has to be set before SortBy, because the setter sorts and UpdateSortArrow
        // reads lastToggle.
        lastToggle = toggleRank;
        SortBy = SortField.GuildRank;
    }

    public void OnNameSortButtonClicked()
    {
        if (SortBy != SortField.Name)
        {
            sortReverse = false;
        }
        lastToggle = toggleName;
        SortBy = SortField.Name;
    }

    public void OnGlobalRankSortButtonClicked()
    {
        if (SortBy != SortField.GlobalRank)
        {
            sortReverse = false;
        }
        lastToggle = toggleGlobalRank;
        SortBy = SortField.GlobalRank;
    }

    public void OnEPSortButtonClicked()
    {
        if (SortBy != SortField.EP)
        {
            sortReverse = false;
        }
        lastToggle = toggleEP;
        SortBy = SortField.EP;
    }

    public void OnOnlineSortButtonClicked()
    {
        if (SortBy != SortField.Online)
        {
            sortReverse = false;
        }
        lastToggle = toggleOnline;
        SortBy = SortField.Online;
    }
    
    private void OnJoinGuildComplete(string guildName, string guildId)
    {
        // This panel closes, and a search panel left on top is popped as well, so that the newly
        // pushed guild panel replaces both.
        ClosePanel();
        var activeSearchGuildPanel = GameController.Instance.UIManager.PeekMenu() as SearchGuildsPanel;
        if (activeSearchGuildPanel != null)
        { 
            GameController.Instance.UIManager.PopMenu();
        }

        var guildPanel = GameController.Instance.UIManager.PushMenu<GuildPanel>(true);
        // The fixed string marks the source of the open for OnOpen's analytics location.
        guildPanel.OnOpen(guildName, guildId, "GuildPanel.JoinedGuildComplete");
    }

    /// <summary>
    /// One timeout handler serves every spinner this panel shows (get, join, leave, kick, promote).
    /// </summary>
    private void OnTimeout()
    {
        GameController.Instance.UIManager.HideWaitSpinner();
    
        GameController.Instance.UIManager.ShowMessageBox(
            PriroRex.String("UI_CONNECTION_FAILED"),
            PriroRex.String("UI_CONNECTION_TIMEOUT"),
            PriroRex.String("UI_Ok"));
    }

    private void OnKickButtonClicked(GuildMemberListItem listItem)
    {
        // The row is remembered here because the confirm callback OnKickOK takes no arguments and
        // reads currentGuildItem.
        currentGuildItem = listItem;
        GameController.Instance.UIManager.ShowMessageBox(
            PriroRex.String("UI_KICK"),
            PriroRex.String("UI_KickPrompt", listItem.guildMember.Name),
            PriroRex.String("UI_OK"), 
            this.OnKickOK,
            PriroRex.String("UI_Cancel"),
            null,
            MessageBox.BackButtonEnum.ButtonTwo);
    }

    private void OnPromoteButtonClicked(GuildMemberListItem listItem)
    {
        // As with kick, the row is stored for OnPromoteOK to read after confirmation.
        currentGuildItem = listItem;
        GameController.Instance.UIManager.ShowMessageBox(
            PriroRex.String("UI_PROMOTE"),
            PriroRex.String("UI_PromotePrompt", listItem.guildMember.Name),
            PriroRex.String("UI_OK"), 
            this.OnPromoteOK,
            PriroRex.String("UI_Cancel"),
            null,
            MessageBox.BackButtonEnum.ButtonTwo);
    }

    private void OnKickOK()
    {
        // Kick and promote wait 30 seconds before timing out, compared with 10 for the other
        // requests.
        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.GuildKick, 30.0f, this.OnTimeout );
        Photon.MmoDemo.Client.Operations.KickPlayerFromGuild(currentGuildItem.guildMember.Id);
    }

    private void OnPromoteOK()
    {
        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.GuildPromote, 30.0f, this.OnTimeout );
        Photon.MmoDemo.Client.Operations.PromotePlayerInGuild(currentGuildItem.guildMember.Id);
    }

    private void OnLeaveGuildConfirm()
    {
        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.LeaveGuild, 10.0f, this.OnTimeout);
        Photon.MmoDemo.Client.Operations.LeaveGuild();
    }
    
    private void OnConfirmLeaveGuildJoinGuild()
    {
        // Same reason as the direct join path: an admin chat message must not reload the panel
        // while the leave-and-join is in progress.
        GameController.Instance.Game.ServerEvents.GuildAdminChatMessage -= OnRefreshWindow;
        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.LeaveGuildJoinGuild, 10.0f, this.OnTimeout);
        Photon.MmoDemo.Client.Operations.LeaveGuildJoinGuild(guildNameLabel.text);
    }

    /// <summary>
    /// Row that the last kick or promote prompt was opened for; it is overwritten by each new
    /// prompt.
    /// </summary>
    private GuildMemberListItem currentGuildItem;

    private void OnGuildFull()
    {
        GameController.Instance.UIManager.HideWaitSpinner();

        GameController.Instance.UIManager.ShowMessageBox(
            PriroRex.String("JOINEDGUILD_TITLE_FULL"),
            PriroRex.String("JOINEDGUILD_DESCRIPTION_FAILED_FULL"),
            PriroRex.String("UI_Ok"));
    }

    private void OnGuildAdminLeaveFailed()
    {
        GameController.Instance.UIManager.HideWaitSpinner();

        GameController.Instance.UIManager.ShowMessageBox(
            PriroRex.String("ADMINLEAVE_TITLE_FULL"),
            PriroRex.String("ADMINLEAVE_DESCRIPTION_FAILED_FULL"),
            PriroRex.String("UI_Ok"));
    }
    
    private void OnGuildLeaveFailed()
    {
        GameController.Instance.UIManager.HideWaitSpinner();
    
        GameController.Instance.UIManager.ShowMessageBox(
            PriroRex.String("UI_SERVICES_DOWN_TITLE"),
            PriroRex.String("UI_SERVICES_DOWN"),
            PriroRex.String("UI_OK"));
    }

    
    /// <summary>
    /// The spinner goes away at once, but the panel is only swapped for the joined guild's panel
    /// after the player dismisses the message box.
    /// </summary>
    private void OnGuildJoinSuccessful(string guildName, string guildId)
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        GameController.Instance.UIManager.ShowMessageBox(
            PriroRex.String("JOINEDGUILD_TITLE"),
            PriroRex.String("JOINEDGUILD_DESCRIPTION_SUCCESSFUL"),
            PriroRex.String("UI_Ok"),
            delegate
            {
                // guildName and guildId are captured by the closure, so the values from this event
                // are used when OK is pressed.
                OnJoinGuildComplete(guildName, guildId);
            });
    }
    
    private void OnGuildNameEmpty()
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        
        GameController.Instance.UIManager.ShowMessageBox(
            PriroRex.String("JOINEDGUILD_TITLE_NAME_EMPTY"),
            PriroRex.String("JOINEDGUILD_DESCRIPTION_FAILED_EMPTY_NAME"),
            PriroRex.String("UI_Ok"));
    }
    
    private void OnGuildJoinFailed()
    {
        GameController.Instance.UIManager.HideWaitSpinner();
    
        GameController.Instance.UIManager.ShowMessageBox(
            PriroRex.String("UI_SERVICES_DOWN_TITLE"),
            PriroRex.String("UI_SERVICES_DOWN"),
            PriroRex.String("UI_OK"));
    }

    private void OnGuildLeaveSuccessful()
    {
        // After leaving, the player has no guild, so they are taken to guild search with guild
        // creation allowed.
        GameController.Instance.UIManager.HideWaitSpinner();
        // Open search for guild.
        ClosePanel();

        var searchGuildPanel = GameController.Instance.UIManager.PushMenu<SearchGuildsPanel>(true);
        searchGuildPanel.OnOpen();
        // Set after OnOpen, so the search panel's OnOpen runs before creation is enabled.
        searchGuildPanel.AllowCreateGuild = true;
    }

    private void OnGuildJoinSent(string guildId)
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        GameController.Instance.UIManager.ShowMessageBox(
            PriroRex.String("UI_JOIN_GUILD_REQUEST_SENT"),
            PriroRex.String("UI_JOIN_GUILD_REQUEST_SENT"),
            PriroRex.String("UI_Ok")); 

        // The join button stays disabled until a later OnGuildReceived reports that no join
        // request is outstanding.
        joinGuildButton.isEnabled = false;
        joinLabel.text = PriroRex.String("UI_JOIN_GUILD_REQUEST_PENDING");
    
        Analytics.LogEvent(AnalyticsEvents.GUILD_JOIN_REQUEST, 
            "GuildId", guildIdOpenedWith,
            "Location", previousPanelForAnalytics);
    }

    // When an admin chat message arrives, reload the guild to update the roster
    void OnRefreshWindow()
    {
        // Reloads with the stored name and id, which reshows the spinner and re-requests the
        // guild, rebuilding the roster when the reply arrives.
        OnOpen(guildNameOpenedWith, guildIdOpenedWith, previousPanelForAnalytics);
    }
    
    void OnGuildReceivedFailed()
    {
        var nguiManager = GameController.Instance.UIManager;
        nguiManager.HideWaitSpinner();
        nguiManager.ShowMessageBox(
            PriroRex.String("UI_GUILD_NOT_FOUND"),
            PriroRex.String("UI_GUILD_NOT_FOUND_MESSAGE"),
            PriroRex.String("UI_OK"),
            ClosePanel);
    }
    
    private void OnGuildReceived(Photon.MmoDemo.Common.SerializableGuild serializableGuild, List<Photon.MmoDemo.Common.SerializableGuildMember> serializableGuildMembers, bool isGuildJoinOutstanding)
    {
        // Storing the server's id and name means later refreshes and analytics use them rather
        // than what OnOpen was called with.
        guildIdOpenedWith = serializableGuild.Id;
        guildNameOpenedWith = serializableGuild.Name;
        guildNameLabel.text = serializableGuild.Name;
        // The member count is shown against the fixed maximum guild size.
        guildSizeLabel.text = PriroRex.String("UI_GuildMemberRatio", PriroRex.Number(serializableGuildMembers.Count), PriroRex.Number(Photon.MmoDemo.Common.GameConstants.MaxGuildSize));
        guildDescriptionLabel.text = serializableGuild.Description;
        // Ranking is zero-based with negative meaning unranked; for example 0 is shown as 1 and -1
        // as the unranked text.
        if (serializableGuild.Ranking >= 0)
        {
            eventRankLabel.text = PriroRex.Number(serializableGuild.Ranking + 1);
        }
        else
        {
            eventRankLabel.text = PriroRex.String("UI_UNRANKED");
        }
        // While a request to join is pending, the join button is disabled and labelled as pending.
        joinGuildButton.isEnabled = !isGuildJoinOutstanding;
        if (isGuildJoinOutstanding)
        {
            joinLabel.text = PriroRex.String("UI_JOIN_GUILD_REQUEST_PENDING");
        }
        else
        {
            // Private guilds get request wording because joining waits for acceptance; other
            // guilds are joined directly.
            joinLabel.text = PriroRex.String(serializableGuild.Privacy == Photon.MmoDemo.Common.Guild.Privacy.Private ? "UI_REQUEST_JOIN_GUILD" : "UI_JOIN_GUILD");
        }
        guildIcon.spriteName = GameController.Instance.UIManager.IconFactory.GetSpriteNameForIconId(serializableGuild.IconId);
    
        // Rebuilding the list also sorts it using the current column and direction.
        BuildList(serializableGuildMembers);
        GameController.Instance.UIManager.HideWaitSpinner();
    }

    void UpdateButtons()
    {
        switch (GuildStatus)
        {
            case Photon.MmoDemo.Common.Guild.MemberStatus.Admin:
            case Photon.MmoDemo.Common.Guild.MemberStatus.Member:
                // A member looking at their own guild can leave it; looking at another guild they
                // get the join button, which goes through the leave-and-join confirmation.
                if (openedWithPlayerGuild)
                {
                    NGUITools.SetActive(joinGuildButton.gameObject, false);
                    NGUITools.SetActive(leaveGuildButton.gameObject, true);
                }
                else
                {
                    NGUITools.SetActive(joinGuildButton.gameObject, true);
                    NGUITools.SetActive(leaveGuildButton.gameObject, false);
                }
                break;
            case Photon.MmoDemo.Common.Guild.MemberStatus.Left:
                NGUITools.SetActive(joinGuildButton.gameObject, true);
                NGUITools.SetActive(leaveGuildButton.gameObject, false);
                break;
            // Any other status is treated like having no guild, and only the join button is shown.
            default:
                NGUITools.SetActive(joinGuildButton.gameObject, true);
                NGUITools.SetActive(leaveGuildButton.gameObject, false);
                Debug.Log("Unhandled guild member status ");
                break;
        }
    }
    
    void UpdateList()
    {
        // Rows are re-parented in sorted order: children are detached, then re-added one by one,
        // so the grid's child order follows SortedListItems before Reposition lays them out.
        UpdateSortArrow();
        listPanel.ResetPosition();
        listGrid.gameObject.transform.DetachChildren();
        foreach(GameObject listItem in SortedListItems)
        {
            Util.AddExistingChild(listGrid.gameObject, listItem);
        }
        listGrid.Reposition();
        listPanel.ResetPosition();
        // Scroll position is reset after the layout change, and the scroll bar is refreshed with a
        // delay.
        DelayedUpdateScrollBar(listPanel);
    }

    void SortList()
    {
        switch (SortBy)
        {
            case SortField.GuildRank:
                // The rank column sorts by the localized status text, so the order is alphabetical
                // in the current language rather than by seniority.
                SortedListItems = listItems.OrderBy(x => x.GetComponent<GuildMemberListItem>().guildRankLabel.text);
                break;
            case SortField.Name:
                SortedListItems = listItems.OrderBy(x => x.GetComponent<GuildMemberListItem>().nameLabel.text);
                break;
            case SortField.GlobalRank:
                // Global rank sorts on the raw EventRank numbers through a custom comparer rather
                // than on the formatted label.
                SortedListItems = listItems.OrderBy(x => x.GetComponent<GuildMemberListItem>().guildMember.EventRank, new Util.RankComparerAscending());
                break; 
            case SortField.EP:
                // EP is sorted on the formatted label text through a string-as-int comparer, so
                // the comparer has to parse whatever PriroRex.Number produces, including
                // any digit grouping.
                SortedListItems = listItems.OrderBy(x => x.GetComponent<GuildMemberListItem>().eventPointsLabel.text, new Util.StringAsIntComparerDescending());
                // Because the comparer is descending, the default direction puts the highest
                // points first, and reversing puts the lowest first.
                break;
            case SortField.Online:
                // The online text begins with a colour tag that differs between online and
                // offline, so rows group by status before the localized word is compared.
                SortedListItems = listItems.OrderBy(x => x.GetComponent<GuildMemberListItem>().activeLabel.text);
                break;
            default:
                Debug.LogError("Unhandled sorting case " + SortBy);
                SortedListItems = listItems.OrderBy(x => x.GetComponent<GuildMemberListItem>().nameLabel.text);
                break;
        }

        if (sortReverse)
        {
            // Reverse wraps the deferred query, so the flip is applied when UpdateList enumerates
            // it.
            SortedListItems = SortedListItems.Reverse();
        }
        
        UpdateList();
    }

    void RemoveListItems()
    {
        // listItems is null after a previous removal, so calling this twice in a row is harmless.
        if (listItems == null)
        {
            return;
        }
        foreach(GameObject go in listItems)
        {
            // Rows may already have been destroyed, so null objects and missing components are
            // skipped.
            GuildMemberListItem listItem = go != null ? go.GetComponent<GuildMemberListItem>() : null;
            if(listItem != null)
            {
                listItem.KickButtonClickedAction -= OnKickButtonClicked;
                listItem.PromoteButtonClickedAction -= OnPromoteButtonClicked;
            }
        }
        listPanel.ResetPosition();
        Util.DestroyAndDetachAllChildren(listGrid.gameObject);
        // Set to null so that the next BuildList starts a fresh list and a repeated removal
        // returns early.
        listItems = null;
    }
    
    void BuildList(List<Photon.MmoDemo.Common.SerializableGuildMember> serializableGuildMembers)
    {
        // Old rows and their event hooks are removed before new ones are created, so each member
        // appears once and handlers are not added twice.
        RemoveListItems();
        int accumulatedEventPoints = 0;
        listItems = new List<GameObject>(serializableGuildMembers.Count);
        // Every row toggle gets this group id, so selecting one row deselects the others;
        // OnNotifyButtonClicked looks up the selection by the same id.
        var toggleGroup = listGrid.GetHashCode();
        var panelTransform = popupPanel.transform;
        foreach (var guildMember in serializableGuildMembers)
        {
            // When a row cannot be created, building stops, but the rows made so far are still
            // totalled and sorted.
            GameObject listItemObject = NGUITools.AddChild(listGrid.gameObject, listItemPrefab);
            if (listItemObject == null)
            {
                Debug.Log("Could not instantiate list item prefab");
                break;
            }
            var listItem = listItemObject.GetComponent<GuildMemberListItem>();
            if (listItem == null)
            {
                Debug.Log("Could not find list item component");
                break;
            }
            // Each row's popup list opens under the shared popup panel.
            listItem.popupList.listParent = panelTransform;
            var toggle = listItemObject.GetComponent<UIToggle>();
            toggle.group = toggleGroup;
            
            
            listItem.editButton.gameObject.SetActive(false);
            // Edit controls appear only for an admin viewing their own guild, and only on rows for
            // ordinary members.
            if (openedWithPlayerGuild && GuildStatus == Photon.MmoDemo.Common.Guild.MemberStatus.Admin && guildMember.Status == Photon.MmoDemo.Common.Guild.MemberStatus.Member)
            {
                listItem.editButton.gameObject.SetActive(true);
            }
            
            if (guildMember.EventRank >= 0)
            {
                // EventRank is zero-based like the guild ranking, so 0 is shown as 1 and negatives
                // as unranked.
                listItem.globalRankLabel.text = PriroRex.Number(guildMember.EventRank + 1);
            }
            else
            {
                listItem.globalRankLabel.text = PriroRex.String("UI_UNRANKED");
            }
            listItem.guildRankLabel.text = PriroRex.String(Photon.MmoDemo.Common.Guild.GetLocalizableMemberStatus(guildMember.Status));
            listItem.nameLabel.text = guildMember.Name;
            if(guildMember.IsOnline)
            {
                // The status text is prefixed with a colour tag, which the Online sort sees as
                // part of the text.
                listItem.activeLabel.text = "[00ff00]" + PriroRex.String("UI_GUILD_MEMBER_IS_ONLINE");
            }
            else
            {
                listItem.activeLabel.text = "[ff0000]" + PriroRex.String("UI_GUILD_MEMBER_IS_OFFLINE");
            }
            
            // These subscriptions are removed in RemoveListItems.
            listItem.KickButtonClickedAction += OnKickButtonClicked;
            listItem.PromoteButtonClickedAction += OnPromoteButtonClicked;
            
            listItem.guildMember = guildMember;
            
            listItem.eventPointsLabel.text = PriroRex.Number(guildMember.EventPoints);
            listItems.Add(listItemObject);

            // Summed while building, so the guild total counts only the rows that were actually
            // added.
            accumulatedEventPoints += guildMember.EventPoints;
        }

        eventPointsLabel.text = PriroRex.Number(accumulatedEventPoints);
        
        // Sorting here also re-parents the rows and refreshes the scroll view through UpdateList.
        SortList();
    }

    private void UpdateSortArrow()
    {
        this.spriteSortArrow.gameObject.SetActive(true);
        // The arrow sits beside whichever column was last chosen, shifted by the configured
        // offset.
        this.spriteSortArrow.transform.localPosition = this.lastToggle.transform.localPosition + this.spriteSortArrowToggleOffset;
        // A 180 degree turn about Z marks a reversed sort; otherwise the arrow is unrotated.
        this.spriteSortArrow.transform.localRotation = Quaternion.Euler(0, 0, this.sortReverse ? 180 : 0);
    }
}
