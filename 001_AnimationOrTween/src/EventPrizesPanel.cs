/*
 * Shows a scrollable grid of prize tiers, either for the current event (point thresholds) or for
 * the leaderboard (rank ranges), and marks the tiers the player qualifies for. Init sets the mode,
 * subscribes to the server replies and, in leaderboard mode, requests the player's rank. Each time
 * the panel becomes visible, the grid is cleared and PopulateGrid either rebuilds from
 * cachedRewards or requests the rewards behind a wait spinner. The reward reply caches the list
 * and builds the grid once per showing. A later rank reply re-highlights the leaderboard groups
 * already built. Reply listeners are attached only by Init and detached on hide, so a showing
 * receives replies only after Init has run for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;

public class EventPrizesPanel : NGPanel
{
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private GameObject rewardsGroupPrefab;
    [SerializeField]
    private UIGrid rewardsList;
    [SerializeField]
    private UIScrollView rewardsPanel;
    [SerializeField]
    private UILabel leaderboardRankLabel;
    [SerializeField]
    private UILabel eventPointsLabel;
    [SerializeField]
    private GameObject eventPointsSpeech;
    [SerializeField]
    private GameObject leaderboardSpeech;
    [SerializeField]
    private Vector2 relativeGridResizePadding = new Vector2(0f,0f);

    /// <summary>
    /// Groups built in leaderboard mode, kept so a later rank reply can re-highlight them without
    /// rebuilding; FillData clears the list before each rebuild.
    /// </summary>
    private List<EventPrizesGroup> cachedLeaderboardRewards = new List<EventPrizesGroup>();
    /// <summary>
    /// Width over height of the prefab's grid cell, read in Awake; for example, a 200x300 cell
    /// gives about 0.667. UpdateGridSize uses it to keep cells proportional at any panel height.
    /// </summary>
    private float packPrefabAspectRatio = 1f;
    /// <summary>
    /// Set once FillData has built the grid and cleared on hide or on a new event. It stops a
    /// second rebuild in the same showing and tells UpdateLeaderboardRewards that the groups exist.
    /// </summary>
    private bool dataPopulated;
    /// <summary>
    /// Last rank from the server; zero or below is shown as unranked, and it is compared against
    /// each tier's inclusive Best..Worst range.
    /// </summary>
    private int playerRank;
    /// <summary>
    /// Last reward reply; null means PopulateGrid must ask the server instead of rebuilding
    /// locally.
    /// </summary>
    private List<EventRewardBundle> cachedRewards;
    private RewardsPanelMode mode;
    /// <summary>
    /// True once SetPanelHighlight has run in this showing, so the auto-scroll happens at most once
    /// until the panel is shown again.
    /// </summary>
    private bool initFocus;

    private RewardsPanelMode Mode
    {
        get { return mode; }
        // Switching mode swaps the rank label and speech bubble for the points label and bubble.
        // Only SpecificEvent gets the event-prizes title; every other mode gets the leaderboard
        // title.
        set
        {
            mode = value;

            bool leaderboard = mode == RewardsPanelMode.Leaderboard;
      
            NGUITools.SetActive(leaderboardRankLabel.gameObject, leaderboard);
            NGUITools.SetActive(eventPointsLabel.gameObject, !leaderboard);
            NGUITools.SetActive(leaderboardSpeech, leaderboard);
            NGUITools.SetActive(eventPointsSpeech, !leaderboard);

            string titleString = mode == RewardsPanelMode.SpecificEvent ? "UI_EVENTPRIZES" : "UI_LEADERBOARDPRIZES";
            titleLabel.text = PriroRex.String(titleString);
        }
    }

    public void Init(RewardsPanelMode mode)
    {
        // Mode is assigned first because AttachListeners reads the mode field to decide whether to
        // subscribe to rank updates. The rank request comes after the listeners so its reply is
        // caught.
        Mode = mode;

        AttachListeners();
        if (mode == RewardsPanelMode.Leaderboard)
        {
            Operations.GetLeaderboardRank();
        }
    }

    void Awake()
    {
        // Read before UpdateGridSize overwrites the cell sizes, so the ratio comes from the
        // authored prefab cells.
        packPrefabAspectRatio = rewardsList.cellWidth/rewardsList.cellHeight;
    }

    void Start()
    {
        // This subscription lasts for the panel's whole lifetime and is removed only in
        // OnDestroyNGPanel, unlike the reply listeners that hiding removes.
        GameController.Instance.Game.ServerEvents.EventBeginning += OnNewEventBegun;
    }

    protected override void OnVisibilityChanged()
    {
        SetControllerLock(Visible);
        base.OnVisibilityChanged();
        if (Visible)
        {
            // Allows the highlighted tier to be scrolled to again in this new showing.
            initFocus = false;
            DefaultRankStrings();

            Util.DestroyAndDetachAllChildren(rewardsList.gameObject);
            // Stopping by name cancels a populate still waiting from an earlier showing, so only
            // one runs; this works because it was started by name.
            StopCoroutine("PopulateGrid");
            StartCoroutine("PopulateGrid");

            Analytics.LogEvent(AnalyticsEvents.Rewards_Opened, "RewardType", mode.ToString());
        }
        else
        {
            // Clearing dataPopulated makes the next showing rebuild the grid, even when it comes
            // from the cached rewards.
            DetachListeners();
            dataPopulated = false;
        }
    }

    protected override void OnDestroyNGPanel()
    {
        GameController.Instance.Game.ServerEvents.EventBeginning -= OnNewEventBegun;
      
        cachedRewards = null;
        base.OnDestroyNGPanel();
    }

    /// <summary>
    /// A new event invalidates the cached rewards, so they are requested again now or on the next showing.
    /// </summary>
    private void OnNewEventBegun(int eventId, DateTime eventEndDate)
    {
        cachedRewards = null;
        if (Visible)
        {
            // Without clearing dataPopulated, FillData would ignore the fresh reply.
            dataPopulated = false;
            GetEventRewards();
        }
    }

    /// <summary>
    /// This is the packet reply to the initial change;
    /// </summary>
    private void OnGetCurrentEventRewardData(List<EventRewardBundle> rewardData)
    {
        cachedRewards = rewardData;
        // FillData does nothing if the grid was already built in this showing, but the new list is
        // still cached for the next one.
        FillData(rewardData);
        GameController.Instance.UIManager.HideWaitSpinner();
    }

    /// <summary>
    /// This is the OpCode reply; you may not have your previous payloads yet;
    /// </summary>
    private void OnLeaderboardRankUpdated(int playerRank, int totalPlayers, int guildRank, int guildCount)
    {
        this.playerRank = playerRank;

        string rankNumber = string.Empty;
        // A rank of zero or below reads as unranked; otherwise, for example, rank 12 of 500
        // players is formatted through UI_Ratio with both numbers.
        if (playerRank <= 0)
        {
            rankNumber = PriroRex.String("UI_Unranked");
        }
        else
        {
            rankNumber = PriroRex.String("UI_Ratio", PriroRex.Number(playerRank), PriroRex.Number(totalPlayers));
        }

        leaderboardRankLabel.text = PriroRex.String("UI_RankValue", rankNumber);
        
        // If the rank arrives before the grid is built, this returns early, and
        // PopulateLeaderboardRewards later uses the stored playerRank instead.
        UpdateLeaderboardRewards();
    }

    public void OnCloseButtonClicked()
    {
        OnCloseButtonPressed();
    }

    private void AttachListeners()
    {
        ServerEvents events = GameController.Instance.Game.ServerEvents;
        if (mode == RewardsPanelMode.Leaderboard)
        {
            events.LeaderboardRankUpdated += OnLeaderboardRankUpdated;
        }
        events.CurrentEventRewardDataReceived += OnGetCurrentEventRewardData;
    }

    private void DetachListeners()
    {
        ServerEvents events = GameController.Instance.Game.ServerEvents;
        if (mode == RewardsPanelMode.Leaderboard)
        {
            events.LeaderboardRankUpdated -= OnLeaderboardRankUpdated;
        }
        events.CurrentEventRewardDataReceived -= OnGetCurrentEventRewardData;
    }

    private void DefaultRankStrings()
    {
        leaderboardRankLabel.text = PriroRex.String("UI_RankValue", PriroRex.String("UI_Unranked"));
        eventPointsLabel.text = PriroRex.Number(0);
    }

    private void GetEventRewards()
    {
        NGUIManager uiManager = GameController.Instance.UIManager;
        Action timeoutCallback = FailedPopulate;
        // If no reply arrives before the 10f timeout, FailedPopulate shows a connection error and
        // the grid stays empty.
        uiManager.ShowWaitSpinner(this, WaitSpinnerReason.GetCurrentEventRewardData, 10f, timeoutCallback);
        Operations.GetCurrentEventRewardData();
    }
    private void FailedPopulate()
    {
        GameController.Instance.UIManager.ShowMessageBox(string.Empty, PriroRex.String("UI_CONNECTION_FAILED"), PriroRex.String("UI_OK"), null);
    }

    private void FillData(List<EventRewardBundle> rewardData)
    {
        if (!dataPopulated)
        {
            // With no user information, the points count as 0, so no event tier is reached.
            SerializableUser user = GameController.Instance.UserInformation;
            int totalEventPoints = 0;
            if (user != null)
            {
                totalEventPoints = user.EventPoints;
            }

            // free up the grid to be re-positioned
            rewardsPanel.ResetPosition();
            cachedLeaderboardRewards.Clear();
            Util.DestroyAndDetachAllChildren(rewardsList.gameObject);
            // Cells are resized before any group is created, because each group copies the cell
            // dimensions into its background.
            UpdateGridSize();

            // Any other mode builds nothing, but the grid is still marked as populated.
            if (mode == RewardsPanelMode.SpecificEvent)
            {
                PopulateEventRewards(rewardData, totalEventPoints);
            }
            else if (mode == RewardsPanelMode.Leaderboard)
            {
                PopulateLeaderboardRewards(rewardData);
            }
            eventPointsLabel.text = PriroRex.Number(totalEventPoints);
            dataPopulated = true;
        }
    }

    /// <summary>
    /// Only EventTierRewardBundle entries get a group, and every tier whose threshold is met is
    /// flagged. For example, thresholds 100, 250 and 500 with 300 points flag the first two tiers
    /// and set highlight to 1. With no tier met, highlight stays 0, the first column.
    /// </summary>
    private void PopulateEventRewards(List<EventRewardBundle> rewardData, int currentEventPoints)
    {
        // Iterate through prize sets and update the prefab groups.
        int highlight = 0;
        for (int i = 0; i < rewardData.Count; i++)
        {
            EventRewardBundle bundle = rewardData[i];
            bool flag = false;

            if (bundle is EventTierRewardBundle)
            {
                GameObject child = NGUITools.AddChild(rewardsList.gameObject, rewardsGroupPrefab);
                EventPrizesGroup group = child.GetComponent<EventPrizesGroup>();
                EventTierRewardBundle tierRewards = bundle as EventTierRewardBundle;

                if (currentEventPoints >= tierRewards.EventPointThreshold)
                {
                    flag = true;
                    highlight = i;
                }

                group.Init(bundle, flag);
                group.Background.SetDimensions((int)rewardsList.cellWidth, (int)rewardsList.cellHeight);
            }
        }

        // Reposition and ensure center scroll view is focused around focus highlight tier
        rewardsList.Reposition();
        SetPanelHighlight(highlight);
    }

    /// <summary>
    /// Flags each leaderboard tier whose inclusive rank range holds playerRank; for example, Best
    /// 11 and Worst 50 with rank 12 is flagged. highlight counts leaderboard groups only, so it
    /// matches the group's grid position, and it stays -1 with no match so nothing scrolls.
    /// </summary>
    private void PopulateLeaderboardRewards(List<EventRewardBundle> rewardData)
    {
        // Iterate through prize sets and update the prefab groups.
        int highlight = -1;

        int leaderboardCounter = 0;
        foreach (EventRewardBundle bundle in rewardData)
        {
            if (bundle is EventLeaderboardRewardBundle)
            {
                EventLeaderboardRewardBundle leaderboardRewards = bundle as EventLeaderboardRewardBundle;
                bool flag = false;
                if (playerRank >= leaderboardRewards.LeaderboardRankBest && playerRank <= leaderboardRewards.LeaderboardRankWorst)
                {
                    flag = true;
                    highlight = leaderboardCounter;
                }

                GameObject child = NGUITools.AddChild(rewardsList.gameObject, rewardsGroupPrefab);
                EventPrizesGroup group = child.GetComponent<EventPrizesGroup>();

                group.Init(leaderboardRewards, flag);
                group.Background.SetDimensions((int)rewardsList.cellWidth, (int)rewardsList.cellHeight);
                cachedLeaderboardRewards.Add(group);

                ++leaderboardCounter;
            }
        }

        // Reposition and ensure center scroll view is focused around focus highlight tier
        rewardsList.Reposition();
        SetPanelHighlight(highlight);
    }

    private void UpdateLeaderboardRewards()
    {
        // The rank can arrive before the reward reply or before the grid is built; in that case
        // there are no groups to update yet.
        if (cachedRewards == null || !dataPopulated)
        {
            return;
        }

        // Iterate through prize sets and update the prefab groups.
        int highlight = -1;

        // Re-evaluates every built group against the new rank, clearing highlights that no longer
        // apply as well as setting new ones.
        for (int i=0; i<cachedLeaderboardRewards.Count; ++i)
        {
            EventRewardBundle bundle = cachedLeaderboardRewards[i].CachedRewardBundle;
            if (bundle == null)
            {
                continue;
            }
            
            EventLeaderboardRewardBundle leaderboardRewards = bundle as EventLeaderboardRewardBundle;
            if (leaderboardRewards == null)
            {
                continue;
            }
            
            bool flag = (playerRank >= leaderboardRewards.LeaderboardRankBest && playerRank <= leaderboardRewards.LeaderboardRankWorst);
            cachedLeaderboardRewards[i].Highlight(flag);
            
            if (flag)
            {
                highlight = i;
            }
        }

        SetPanelHighlight(highlight);
    }

    /// <summary>
    /// Runs once per showing because of initFocus. It returns the scroll to its start, then scrolls
    /// only if the index lies beyond the columns already visible. For example, a 1000-wide panel
    /// with 300-wide cells gives floor(3.33) = 3 columns, so indices 0 to 2 need no scroll and
    /// index 5 starts FocusOnHighlight.
    /// </summary>
    private void SetPanelHighlight(int index=-1)
    { // Auto Focus to the current tier completion
        if (initFocus)
        { 
            return;
        }

        initFocus = true;

        StopCoroutine("FocusOnHighlight");
        rewardsPanel.ResetPosition();
        if (index != -1)
        {
            int colCount = Mathf.FloorToInt(rewardsPanel.panel.width/rewardsList.cellWidth);
            if (index < colCount)
            {
                return;
            }

            StartCoroutine("FocusOnHighlight", index);
        }
    }

    private IEnumerator PopulateGrid()
    {
        // Filling waits until the end of the frame after the grid was cleared in
        // OnVisibilityChanged.
        yield return new WaitForEndOfFrame();

        if (cachedRewards != null)
        {
            FillData(cachedRewards);
        }
        else
        {
            GetEventRewards();
        }
    }

    private IEnumerator FocusOnHighlight(int index)
    {
        yield return new WaitForEndOfFrame();
        
        // With 300-wide cells, a 1000-wide panel and index 5, the offset is 1500 - 1000 + 300 =
        // 800, and the panel springs 800 to the left at strength 5.
        float offset = rewardsList.cellWidth*index;
        offset -= rewardsPanel.panel.width;
        offset += rewardsList.cellWidth; // subtracting off without this results in 1 cell table visible on left side
        SpringPanel.Begin(rewardsPanel.gameObject, Vector3.left*offset, 5f);

    }

    void UpdateGridSize()
    {
        // Cell height is the panel height minus a fraction of it, and the width follows the prefab
        // ratio. For example, height 400 with padding y 0.1 gives 360 high and, at ratio 0.667,
        // about 240 wide.
        float paddingAmount = relativeGridResizePadding.y*rewardsPanel.panel.height;
        float pixelHeight = rewardsPanel.panel.height-paddingAmount;
        rewardsList.cellHeight = pixelHeight;
        rewardsList.cellWidth = pixelHeight*packPrefabAspectRatio;
    }
}
