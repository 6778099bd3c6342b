/*
 * Lists guilds from the server in a scrollable grid, sorts them by a chosen column and can hide
 * rows whose name lacks the filter text. OnOpen asks for the top guilds and OnSearchGuilds asks
 * for a name search; either reply reaches OnGuildListReceived, which rebuilds the rows in
 * BuildList. SortList stores a deferred ordering in sortedListItems, and UpdateList re-parents the
 * rows in that order and lays out the grid. Each sort button sets lastToggle before SortBy,
 * because the re-sort that SortBy starts places the arrow next to lastToggle. Clicking a row
 * pushes a GuildPanel for that guild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

public class SearchGuildsPanel : NGPanel
{
    [SerializeField] private UIInput filterInput;
    [SerializeField] private UIGrid listGrid;
    [SerializeField] private UIScrollView listPanel;
    [SerializeField] private GameObject listItemPrefab;

    /// <summary>
    /// Holds the row objects made by BuildList. Each new server reply replaces this list rather
    /// than clearing it, and Reset empties it.
    /// </summary>
    private List<GameObject> listItems = new List<GameObject>();
    /// <summary>
    /// A deferred LINQ query over listItems that is evaluated again each time UpdateList or
    /// FilterList enumerates it. It is null after Reset until SortList runs again.
    /// </summary>
    private IEnumerable<GameObject> sortedListItems;

    [SerializeField] private UISprite spriteSortArrow;
    /// <summary>
    /// Added to the chosen toggle's local position to place the arrow beside that column header.
    /// </summary>
    [SerializeField] private Vector3 spriteSortArrowToggleOffset;

    [SerializeField] private UIToggle toggleName;
    [SerializeField] private UIToggle toggleMembers;
    [SerializeField] private UIToggle toggleEP;
    [SerializeField] private UIToggle togglePrivacy;

    [SerializeField] private UILabel searchStatusLabel;

    [SerializeField] private UIButton createGuildButton;

    /// <summary>
    /// The toggle of the current sort column. UpdateSortArrow reads it, so it must be set before
    /// the first sort, which Awake does.
    /// </summary>
    private UIToggle lastToggle;

    public enum SortField
    {
        Name,
        Members,
        EP,
        Privacy
    }

    /// <summary>
    /// True when the ordered rows are reversed. The arrow is turned 180 degrees while it is set.
    /// </summary>
    private bool sortReverse;

    private SortField _sortBy;
    /// <summary>
    /// Setting the same field again flips sortReverse, so a second click on a column reverses it.
    /// Every set re-sorts and redraws the list.
    /// </summary>
    protected SortField SortBy
    {
        get
        {
            return _sortBy;
        }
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

    private string _filterText;
    /// <summary>
    /// Only stores the text. FilterList reads it to decide which rows stay active.
    /// </summary>
    protected string FilterText
    {
        get
        {
            return _filterText;
        }
        set
        {
            if (_filterText != value)
            {
                _filterText = value;
            }
        }
    }

    /// <summary>
    /// Reports true when no create button is assigned, and setting it does nothing in that case.
    /// </summary>
    public bool AllowCreateGuild
    {
        get
        {
            if (createGuildButton != null)
            {
                return createGuildButton.gameObject.activeInHierarchy;
            }

            return true;
        }

        set
        {
            if (createGuildButton != null)
            {
                NGUITools.SetActive(createGuildButton.gameObject, value);
            }
        }
    }

    /// <summary>
    /// Makes EP the starting sort column. _sortBy starts as Name, so the field differs: sortReverse
    /// is cleared and not flipped, and lastToggle is set so the arrow can be placed.
    /// </summary>
    void Awake()
    {
        OnEPSortButtonClicked();
        UpdateSortArrow();
    }

    protected void OnEnable()
    {
        filterInput.defaultText = PriroRex.String("UI_GUILD_SEARCH");
        filterInput.label.text = PriroRex.String("UI_GUILD_SEARCH");
        searchStatusLabel.text = PriroRex.String("GUILDSEARCH_NOGUILDSPROMPT");

        // Added here and removed in OnDisable, so each enable adds one handler for the input and
        // one for each server reply.
        EventDelegate.Add(filterInput.onChange, OnFilterChanged);

        GameController.Instance.Game.ServerEvents.GuildListReceived += OnGuildListReceived;
        GameController.Instance.Game.ServerEvents.GuildListReceivedFailed += OnGuildListReceivedFailed;

        Analytics.LogEvent(AnalyticsEvents.ViewGuildFinder);
    }

    protected void OnDisable()
    {
        EventDelegate.Remove(filterInput.onChange, OnFilterChanged);

        GameController.Instance.Game.ServerEvents.GuildListReceived -= OnGuildListReceived;
        GameController.Instance.Game.ServerEvents.GuildListReceivedFailed -= OnGuildListReceivedFailed;
    }

    protected override void OnVisibilityChanged()
    {
        // Passes the new visibility to SetControllerLock before the base handler runs.
        SetControllerLock(Visible);

        base.OnVisibilityChanged();
    }

    public void OnOpen()
    {
        // Either the success reply handler or the failure reply handler hides the spinner again.
        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.GetGuild);
        Operations.GetTopGuilds();
    }

    public void OnBackButtonClicked()
    {
        ClosePanel();
    }

    public void OnNewGuildButtonClicked()
    {
        GameController.Instance.UIManager.PushMenu<CreateGuildPanel>();
    }

    public void UpdateSortArrow()
    {
        spriteSortArrow.gameObject.SetActive(true);
        // Moves the arrow to the current column's toggle and points it according to sortReverse.
        spriteSortArrow.transform.localPosition = lastToggle.transform.localPosition + spriteSortArrowToggleOffset;
        spriteSortArrow.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, sortReverse ? 180.0f : 0.0f);
    }

    public void OnNameSortButtonClicked()
    {
        // Switching to a different column always starts unreversed. Clicking the same column
        // leaves the flag as it is, so the SortBy setter can flip it.
        if (SortBy != SortField.Name)
        {
            sortReverse = false;
        }

        lastToggle = toggleName;

        SortBy = SortField.Name;
    }

    public void OnMembersSortButtonClicked()
    {
        if (SortBy != SortField.Members)
        {
            sortReverse = false;
        }

        lastToggle = toggleMembers;

        SortBy = SortField.Members;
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

    public void OnPrivacySortButtonClicked()
    {
        // There is no reset of sortReverse here, so switching to Privacy keeps the direction that
        // was active.
        lastToggle = togglePrivacy;

        SortBy = SortField.Privacy;
    }

    public void OnFilterChanged()
    {
        FilterText = filterInput.value;
    }

    public void OnGuildClicked(GuildListItem listItem)
    {
        GuildPanel guildPanel = GameController.Instance.UIManager.PushMenu<GuildPanel>();
        guildPanel.OnOpen(listItem.GuildData.Name, listItem.GuildData.Id, "SearchGuild");
    }

    protected override void ClosePanel()
    {
        base.ClosePanel();

        // Runs after the base close and clears the rows and the filter, so the next open starts
        // empty until a reply arrives.
        Reset();
    }

    void OnGuildListReceivedFailed()
    {
        GameController.Instance.UIManager.HideWaitSpinner();
        GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_SERVICES_DOWN_TITLE"), PriroRex.String("UI_SERVICES_DOWN"), PriroRex.String("UI_OK"), null);
    }

    public void OnGuildListReceived(List<SerializableGuild> serializableGuilds, bool moreToShow)
    {
        // The status label appears only for an empty reply. It now shows the no-match text instead
        // of the prompt set in OnEnable.
        searchStatusLabel.gameObject.SetActive(serializableGuilds.Count <= 0);
        searchStatusLabel.text = PriroRex.String("GUILDSEARCH_NOMATCHESFOUND");
        GameController.Instance.UIManager.HideWaitSpinner();

        // When moreToShow is set, the user is asked to narrow the search, but the rows that were
        // received are still shown.
        if (moreToShow)
        {
            GameController.Instance.UIManager.ShowMessageBox(string.Empty, PriroRex.String("GUILDSEARCH_PLEASEREFINE"), PriroRex.String("UI_OK"), null);
        }
        BuildList(serializableGuilds);
    }

    public void OnSearchGuilds()
    {
        // An empty filter sends no request and shows no spinner.
        if (string.IsNullOrEmpty(filterInput.value)) return;

        GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.SearchGuilds);
        Operations.SearchGuilds(filterInput.value);
    }

    void BuildList(List<SerializableGuild> serializableGuilds)
    {
        // Remove all responders from old list
        foreach (GameObject childObj in listItems)
        {
            // The unhooking loop stops at the first row that lacks a GuildListItem.
            GuildListItem listItem = childObj.GetComponent<GuildListItem>();
            if (listItem == null)
            {
                Debug.Log("Could not find list item component");
                break;
            }

            listItem.ClickedAction -= OnGuildClicked;
        }

        listPanel.ResetPosition();
        // Old rows are destroyed before the new list is made. The capacity matches the reply size;
        // for example, 25 guilds allocate 25 slots.
        Util.DestroyAndDetachAllChildren(listGrid.gameObject);
        listItems = new List<GameObject>(serializableGuilds.Count);

        // Populate the ScrollView with the new items from server
        foreach (SerializableGuild serializableGuild in serializableGuilds)
        {
            // Each row is created under the grid. A failed instantiation or a missing component
            // ends the loop, which leaves only the rows made so far.
            GameObject child = NGUITools.AddChild(listGrid.gameObject, listItemPrefab);
            if (child == null)
            {
                Debug.Log("Could not instantiate list item prefab");
                break;
            }

            GuildListItem listItem = child.GetComponent<GuildListItem>();
            if (listItem == null)
            {
                Debug.Log("Could not find list item component");
                break;
            }

            listItem.Init(serializableGuild);
            listItem.ClickedAction += OnGuildClicked;
            listItems.Add(child);
        }

        // SortList also calls UpdateList, which orders and lays out the new rows.
        SortList();
    }

    public void SortList()
    {
        switch (SortBy)
        {
            case SortField.Name:
                // OrderBy is stable, so tied rows keep the order in which they arrived from the
                // server.
                sortedListItems = listItems.OrderBy(x => x.GetComponent<GuildListItem>().GuildData.Name);
                break;

            case SortField.Members:
                // Member and EP counts are turned into strings and ordered with
                // Util.StringAsIntComparerDescending.
                sortedListItems = listItems.OrderBy(x => x.GetComponent<GuildListItem>().GuildData.MemberCount.ToString(), new Util.StringAsIntComparerDescending());
                break;

            case SortField.EP:
                sortedListItems = listItems.OrderBy(x => x.GetComponent<GuildListItem>().GuildData.EventPoints.ToString(), new Util.StringAsIntComparerDescending());
                break;

            case SortField.Privacy:
                sortedListItems = listItems.OrderBy(x => x.GetComponent<GuildListItem>().GuildData.Privacy);
                break;

            default:
                Debug.LogError("Unhandled sorting case " + SortBy);
                sortedListItems = listItems.OrderBy(x => x.GetComponent<GuildListItem>().GuildData.Name);
                break;
        }

        // Reverse wraps the deferred query, so the whole ordering is flipped; for example, Name
        // order A, B, C becomes C, B, A.
        if (sortReverse)
        {
            sortedListItems = sortedListItems.Reverse();
        }

        UpdateList();
    }

    public void FilterList()
    {
        foreach (GameObject childObj in sortedListItems)
        {
            GuildListItem listItem = childObj.GetComponent<GuildListItem>();
            // The match on the guild name ignores case, and an empty or null filter keeps every
            // row active. Inactive rows stay in sortedListItems and are re-parented like the
            // others.
            if (string.IsNullOrEmpty(FilterText) || Util.Contains(listItem.GuildData.Name, FilterText, StringComparison.OrdinalIgnoreCase))
            {
                childObj.SetActive(true);
            }
            else
            {
                childObj.SetActive(false);
            }
        }

        UpdateList();
    }

    public void UpdateList()
    {
        UpdateSortArrow();
        listPanel.ResetPosition();
        // Detaching every row and adding them back in sortedListItems order gives the grid a child
        // order that matches the sort before Reposition lays them out.
        listGrid.gameObject.transform.DetachChildren();
        foreach (GameObject childObj in sortedListItems)
        {
            Util.AddExistingChild(listGrid.gameObject, childObj);
        }
        // The panel position is reset both before and after the layout, so the view starts at the
        // beginning of the new arrangement.
        listGrid.repositionNow = true;
        listGrid.Reposition();
        listPanel.ResetPosition();
        DelayedUpdateScrollBar(listPanel);
    }

    void Reset()
    {
        // Destroys the rows and drops the sorted query. Clearing filterInput.value leaves the text
        // field empty for the next open.
        Util.DestroyAndDetachAllChildren(listGrid.gameObject);
        listItems.Clear();
        sortedListItems = null;
        filterInput.value = string.Empty;
        listPanel.ResetPosition();
    }
}
