/*
 * Shows an event map for one difficulty: one clickable node per required run of each block, placed
 * at sorted placement points and joined by lines, with the view centered on the current progress
 * node. On enable it subscribes to server events. If no block definitions are held yet, it
 * requests them and loads the background texture asynchronously, behind a wait spinner that the
 * completion handlers hide once both flags are set. Block info arrival stores the definitions and
 * calls CreateMapForDifficulty, whose build steps must run in order because each reads the lists
 * the previous one filled. Clicking an unlocked node positions and shows a details popup kept
 * inside a bounds widget, and the chosen difficulty is saved to player prefs.
 */
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class MapPanel : NGPanel
{
    #region Inspector

    [SerializeField]
    private UIButton backButton;

    [SerializeField]
    private UIButton centerButton;

    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private GameObject mapNodePrefab;

    [SerializeField]
    private GameObject mapNodeParent;

    [SerializeField]
    private GameObject mapNodeSelectPanelPrefab;

    [SerializeField]
    private GameObject mapNodeSelectPanelParent;

    [SerializeField]
    private UIWidget mapNodeSelectPanelBounds;

    [SerializeField]
    private GameObject mapLinePrefab;

    [SerializeField]
    private GameObject mapLineParent;

    [SerializeField]
    private SpringPanel springPanel;

    [SerializeField]
    private PinchZoom pinchZoom;

    [SerializeField]
    private PinchZoomElement map;

    [SerializeField]
    private UITexture mapTexture;

    /// <summary>
    /// One entry per difficulty; SetPlacementPoints picks the matching entry and uses the direct
    /// children of its root transform as node positions.
    /// </summary>
    [SerializeField]
    private List<MapNodePlacementRoot> mapNodePlacementRoots = new List<MapNodePlacementRoot>();

    /// <summary>
    /// Shared with the tutorial: this panel fills in its button references and invokes its
    /// stageClicked, playStageClicked and mapReady callbacks when they are set.
    /// </summary>
    [SerializeField]
    private MapTutorial mapTutorial = new MapTutorial();
    #endregion Inspector

    /// <summary>
    /// Holds the selected difficulty as an int; Awake reads it with a default of 0, and
    /// UpdateSelectedDifficulty writes it.
    /// </summary>
    private const string LastMapDifficultyPrefsKey = "LastMapDifficulty";

    #region member vars

    /// <summary>
    /// UpdateSelectedDifficulty highlights the entry matching a difficulty, while
    /// UpdateDifficultyButtons indexes entries 1 and 2 directly, so the list needs at least three
    /// entries.
    /// </summary>
    [SerializeField]
    private List<MapDifficultyData> difficultyButtons = new List<MapDifficultyData>();

    private EventDifficulty selectedDifficulty;
    private MapNodeSelectedPanel detailsPanel;
    /// <summary>
    /// Sorted placement transforms; node i is moved to placement i.
    /// </summary>
    private List<Transform> mapNodePlacements = new List<Transform>();
    /// <summary>
    /// Line i connects mapNodes[i] to mapNodes[i + 1], so there is one line fewer than nodes.
    /// </summary>
    private List<MapLine> mapLines = new List<MapLine>();
    private List<MapNode> mapNodes = new List<MapNode>();

    /// <summary>
    /// The first Unlocked node found by UpdateNodes, or the final node if none is unlocked; it is
    /// the centering target and the source of the analytics stage.
    /// </summary>
    private MapNode currentProgressNode;
    /// <summary>
    /// Set by ClosePanel and cleared when a node's details are opened, so re-enabling after viewing
    /// a node keeps the scroll position.
    /// </summary>
    private bool shouldRecenter = true;
    private bool enableButtonInput = true;

    /// <summary>
    /// Its being non-null is what Initialized tests; OnNewEventBegun clears it while the panel is
    /// hidden, so the next enable fetches again.
    /// </summary>
    private BlockInformationReceivedEventArgs currentDifficultyDefs;
    private List<SerializableEventDifficultyPresence> currentPresence;
    /// <summary>
    /// Number of nodes actually created, the smaller of the total required runs and the placement
    /// count; UpdateNodes stops there.
    /// </summary>
    private int maxNodesSupported;

    /// <summary>
    /// BlockInfoCompleted and MapLoadCompleted together gate hiding the wait spinner, since the two
    /// loads finish in any order.
    /// </summary>
    private bool BlockInfoCompleted;
    private bool MapLoadCompleted;
    /// <summary>
    /// Node whose details are open or pending; OnEnable reopens it, and only BackButtonClicked
    /// clears it.
    /// </summary>
    private MapNode selectedNode;
    /// <summary>
    /// Set on each enable and cleared after one analytics event, so at most one map visit is logged
    /// per enable.
    /// </summary>
    private bool logVisitMap;
    #endregion member vars

    public EventDifficulty SelectedDifficulty
    {
        get { return selectedDifficulty; }
        private set { selectedDifficulty = value; }
    }

    public MapTutorial Tutorial
    {
        get { return mapTutorial; }
    }

    #region Internal methods

    private bool Initialized { get { return currentDifficultyDefs != null; } }

    /// <summary>
    /// Creates the details popup once, hidden and inactive, and hands its play button to the
    /// tutorial. The saved difficulty is restored through the setter only, so no highlight or prefs
    /// write happens here. EventBeginning stays subscribed for the object's lifetime, unlike the
    /// other server events, which follow enable and disable.
    /// </summary>
    void Awake()
    {
        GameObject obj = NGUITools.AddChild(mapNodeSelectPanelParent, mapNodeSelectPanelPrefab);
        detailsPanel = obj.GetComponent<MapNodeSelectedPanel>();
        detailsPanel.Visible = false;
        NGUITools.SetActive(detailsPanel.gameObject, false);
        Tutorial.playStageButton = detailsPanel.playStageButton;

        // With no saved value this yields the enum member whose value is 0.
        EventDifficulty difficulty = (EventDifficulty) PlayerPrefs.GetInt(LastMapDifficultyPrefsKey, 0);
        SelectedDifficulty = difficulty;

        ServerEvents evt = GameController.Instance.Game.ServerEvents;
        evt.EventBeginning += OnNewEventBegun;
    }

    /// <summary>
    /// Removes the EventBeginning handler added in Awake.
    /// </summary>
    protected override void OnDestroyNGPanel()
    {
        ServerEvents evt = GameController.Instance.Game.ServerEvents;
        evt.EventBeginning -= OnNewEventBegun;

        base.OnDestroyNGPanel();
    }

    private void OnEnable()
    {
        if(pinchZoom != null && map != null)
        {
            pinchZoom.SetCallback(PinchStarted);
            map.Initialize(pinchZoom);
        }

        if(scrollView != null)
        {
            // Pressing the scroll view calls DragStarted, which hides the popup.
            scrollView.onPress += DragStarted;
        }

        ServerEvents evt = GameController.Instance.Game.ServerEvents;
        evt.EventBlockInfoReceived += OnGetEventDifficultyBlockInfo;
        evt.EventBlockInfoReceivedFailed += OnGetEventDifficultyBlockInfoFailed;
        evt.UserInfoReceived += OnGetUserInfo;
        evt.DifficultyBlockUnlocked += OnDifficultyBlockUnlocked;
        evt.EventJoinError += OnEventJoinError;
        evt.EventPresenceReceived += OnPresenceReceived;

        SerializableUser User = GameController.Instance.UserInformation;
        UpdateDifficultyButtons(User);
        logVisitMap = true;

        // With no definitions yet, both completion flags are reset and both loads start under a 20
        // second spinner whose timeout calls GetEventDifficultyTimeOut. Otherwise only presence
        // counts are refreshed, and the view recenters unless a node was viewed before closing.
        if(!Initialized)
        {
            BlockInfoCompleted = false;
            MapLoadCompleted = false;
            GetEventData();
            LoadMapBackground();
            GameController.Instance.UIManager.ShowWaitSpinner(this, WaitSpinnerReason.GetEventDifficultyBlockInfo, 20.0f, GetEventDifficultyTimeOut);
        }
        else
        {
            GetEventPresence();
            if(shouldRecenter)
            {
                CenterClicked();
            }

            LogAnalyticEventVisitMap();
        }

        // Reopens the popup for the node selected before the panel was hidden.
        if(selectedNode != null)
        {
            OpenNodeDetailsPanel(selectedNode);
        }
    }

    /// <summary>
    /// Mirrors OnEnable, so a hidden panel no longer reacts to pinch, drag or the server events.
    /// </summary>
    private void OnDisable()
    {
        if(pinchZoom != null)
        {
            pinchZoom.SetCallback(null);
        }

        if(scrollView != null)
        {
            scrollView.onPress -= DragStarted;
        }

        ServerEvents evt = GameController.Instance.Game.ServerEvents;
        evt.EventBlockInfoReceived -= OnGetEventDifficultyBlockInfo;
        evt.EventBlockInfoReceivedFailed -= OnGetEventDifficultyBlockInfoFailed;
        evt.UserInfoReceived -= OnGetUserInfo;
        evt.DifficultyBlockUnlocked -= OnDifficultyBlockUnlocked;
        evt.EventJoinError -= OnEventJoinError;
        evt.EventPresenceReceived -= OnPresenceReceived;
    }

    /// <summary>
    /// selectedNode is kept here, so the next enable reopens that node's details; BackButtonClicked
    /// clears it first.
    /// </summary>
    protected override void ClosePanel()
    {
        shouldRecenter = true;
        HideDetailsPanel();
        base.ClosePanel();
    }

    private void LoadMapBackground()
    {
        int eventMapId = GameController.Instance.CurrentEventMapAssetId;
        // The loader's callback passes the loaded object to OnMapLoaded.
        AssetLoader.Instance.LoadAsset(eventMapId, delegate (int loadedAssetId, UnityEngine.Object obj) { OnMapLoaded(obj); }, LoadingType.Async, 1000);
    }

    private void OnMapLoaded(UnityEngine.Object obj)
    {
        // The flag is set before the null check, so the spinner can still close when loading
        // fails; a failed or non-texture load leaves mainTexture null.
        MapLoadCompleted = true;
        HideWaitSpinnerIfInitCompleted();
        if(obj == null)
        {
            Debug.LogError("Failed to load map texture for map panel");
        }

        mapTexture.mainTexture = obj as Texture2D;

        UIPanel panel = scrollView.transform.GetComponent<UIPanel>();
        // The scroll view's panel starts fully transparent and fades to full alpha over 0.5
        // seconds.
        panel.alpha = 0;
        TweenAlpha.Begin(panel.gameObject, 0.5f, 1.0f);
    }

    private void HideWaitSpinnerIfInitCompleted()
    {
        if(BlockInfoCompleted && MapLoadCompleted)
        {
            GameController.Instance.UIManager.HideWaitSpinner();
        }
    }

    private void OnEventJoinError(ReturnCode error)
    {
        // Restores the input that EnterLevel disabled. Only the player-limit code gets its own
        // panel; any other code is just logged.
        GameController.Instance.UIManager.HideWaitSpinner();
        SetButtonInput(true);

        switch (error)
        {
            case ReturnCode.EventServerPlayerLimitReached:
                GameController.Instance.UIManager.PushMenu<TooManyHeroesPanel>(false).Init(TooManyHeroesLocation.MainMenu);
                break;
            default:
                Debug.LogWarning("USER ERROR - " + error);
                break;
        }
    }

    #region MMO methods

    private void OnGetEventDifficultyBlockInfoFailed()
    {
        // A failure counts as completion for the spinner, and confirming the message box closes
        // the map panel.
        BlockInfoCompleted = true;
        HideWaitSpinnerIfInitCompleted();
        GameController.Instance.UIManager.ShowMessageBox(
            PriroRex.String("UI_SERVICES_DOWN_TITLE"),
            PriroRex.String("UI_SERVICES_DOWN"),
            PriroRex.String("UI_OK"),
            ClosePanel
            );
    }

    private void OnGetEventDifficultyBlockInfo(BlockInformationReceivedEventArgs eventArgs)
    {
        BlockInfoCompleted = true;
        HideWaitSpinnerIfInitCompleted();
        currentDifficultyDefs = eventArgs;

        Tutorial.stageButton = null;      // Reset tutorials first stage so tutorial arrow can listen to next clicks.
        // forceUpdate reapplies the highlight and prefs write even when the difficulty has not
        // changed.
        UpdateSelectedDifficulty(SelectedDifficulty, true);

        // Presses and then releases the scroll view once before the map is built.
        scrollView.Press(true);
        scrollView.Press(false);

        if(pinchZoom != null)
        {
            pinchZoom.CalculateMinScale();
        }

        // The map is built for the restored or current difficulty, and only then are presence
        // counts requested.
        CreateMapForDifficulty(SelectedDifficulty);
        GetEventPresence();
    }
   
    /// <summary>
    /// BlockIds and PlayerCounts are parallel lists: a node's blockId is found in BlockIds, and the
    /// count at the same index is shown. For example, BlockIds [4, 7] with PlayerCounts [3, 10]
    /// gives a node with block 7 the label 10. Nodes whose block is absent keep their label.
    /// </summary>
    private void OnPresenceReceived(List<SerializableEventDifficultyPresence> presence)
    {
        currentPresence = presence;
        SerializableEventDifficultyPresence hardPresence = currentPresence.Find(x => x.Difficulty == SelectedDifficulty);

        for(int i = 0; i < mapNodes.Count; i++)
        {
            int index = hardPresence.BlockIds.FindIndex(x => x == mapNodes[i].blockId);
            
            if(index != -1)                
            {
                mapNodes[i].UpdateGuildMemberCountLabel(hardPresence.PlayerCounts[index]);
            }
        }
    }

    private void OnGetUserInfo(SerializableUser user)
    {
        UpdateDifficultyButtons(user);
    }

    /// <summary>
    /// After the player confirms, the map switches to the unlocked difficulty and is rebuilt.
    /// </summary>
    private void OnDifficultyBlockUnlocked(EventDifficulty difficulty)
    {
        GameController.Instance.UIManager.ShowMessageBox(
                        PriroRex.String("UI_DIFFICULTYUNLOCKEDTITLE"),
                        PriroRex.String("UI_DIFFICULTYUNLOCKED", PriroRex.String(Util.GetDifficultyLocString(difficulty))),
                        PriroRex.String("UI_OK"),
                        delegate ()
                        {
                            UpdateSelectedDifficulty(difficulty);
                            CreateMapForDifficulty(difficulty);
                        }
                        );
    }

    /// <summary>
    /// A visible panel fetches the new event's data at once; a hidden one drops its cached data so
    /// the next OnEnable takes the uninitialized path.
    /// </summary>
    private void OnNewEventBegun(int eventId, DateTime eventEndDate)
    {
        UpdateSelectedDifficulty(SelectedDifficulty);

        if(Visible)
        {
            GetEventData();
        }
        else
        {
            currentDifficultyDefs = null;   // force refresh
            // Presence is cleared together with the definitions, so UpdateNodes cannot apply
            // counts from the previous event.
            currentPresence = null;
        }
    }

    #endregion MMO methods

    /// <summary>
    /// Collects the direct children of the difficulty's root and sorts them with
    /// PlacementPointComparer, so node order follows the number in each child's name, not the
    /// hierarchy order.
    /// </summary>
    private void SetPlacementPoints(EventDifficulty difficulty)
    {
        mapNodePlacements.Clear();
        MapNodePlacementRoot root = mapNodePlacementRoots.Find(x => x.difficulty == difficulty);

        foreach(Transform point in root.root)
        {
            mapNodePlacements.Add(point);
        }

        mapNodePlacements.Sort(new PlacementPointComparer());
    }

    /// <summary>
    /// Destroys the previous nodes and creates one per required run, capped by the number of
    /// placements. For example, blocks needing 3, 2 and 4 runs want 9 nodes, but with 8 placements
    /// only 8 are created. Nodes stay inactive until UpdateLines turns them on.
    /// </summary>
    private void CreateNodes(SerializableEventDifficulty eventArgs)
    {
        mapNodes.Clear();
        Util.DestroyAndDetachAllChildren(mapNodeParent);

        int numNodes = CalcNumNodes(eventArgs.BlockDefs);
        if(numNodes > mapNodePlacements.Count)
        {
            Debug.LogWarning("There are only " + mapNodePlacements.Count + " node points but the event wants to create " + numNodes + " nodes ");
        }

        maxNodesSupported = Mathf.Min(numNodes, mapNodePlacements.Count);
        for(int i = 0; i < maxNodesSupported; i++)
        {
            GameObject nodeObject = NGUITools.AddChild(mapNodeParent, mapNodePrefab);
            MapNode node = nodeObject.GetComponent<MapNode>();
            node.transform.position = mapNodePlacements[i].position;
            node.Init(NodeClickedCallback);

            // Any zoom element inside the node is tied to the same pinch zoom as the map.
            PinchZoomElement zoomElement = nodeObject.GetComponentInChildren<PinchZoomElement>();
            if(zoomElement != null)
            {
                zoomElement.Initialize(pinchZoom);
            }

            mapNodes.Add(node);
            NGUITools.SetActive(nodeObject, false);
        }
    }

    /// <summary>
    /// Walks every run j of every block i and maps it to a running node index, which it uses to set
    /// each node's data, state, tutorial button and presence count. For example, with blocks
    /// needing 3 and 2 runs and tower points [3, 1]: block 0 counts its previous block as complete,
    /// and runs 0 to 2 are Completed. In block 1, run 0 is Completed and run 1 is Unlocked, so node
    /// 4 becomes the current progress node.
    /// </summary>
    private void UpdateNodes(SerializableEventDifficulty eventArgs)
    {
        currentProgressNode = null;

        SerializableEventDifficultyPresence pres = null;
        if(currentPresence != null)
        {
            pres = currentPresence.Find(x => x.Difficulty == SelectedDifficulty);
        }

        IList<EventBlockDefinition> blocks = eventArgs.BlockDefs;
        IList<int> towerData = eventArgs.TowerPoints;

        int nodeIndex = 0;
        for(int i = 0; i < blocks.Count; i++)
        {
            // For the first block both defaults are 0, so 0 >= 0 treats the previous block as
            // complete.
            int prevProgress = Util.IsValidIndex(towerData, i - 1) ? towerData[i - 1] : 0;
            int prevMaxProgress = Util.IsValidIndex(blocks, i - 1) ? blocks[i - 1].NumRequiredTimesToRun : 0;
            bool prevBlockComplete = prevProgress >= prevMaxProgress;

            EventBlockDefinition blockDef = blocks[i];

            // set state based off of current progress.
            int currentProgress = Util.IsValidIndex(towerData, i) ? towerData[i] : 0;
            for(int j = 0; j < blockDef.NumRequiredTimesToRun; j++)
            {
                // Stops once the created nodes run out, leaving any remaining runs without nodes.
                if(maxNodesSupported <= nodeIndex)
                {
                    return;
                }

                mapNodes[nodeIndex].UpdateNode(blockDef, j, nodeIndex);

                ClientConstants.EventNodeState state = CalcState(prevBlockComplete, currentProgress, j);

                // only set current progress node
                if(currentProgressNode == null)
                {
                    if(state == ClientConstants.EventNodeState.Unlocked)
                    {
                        currentProgressNode = mapNodes[nodeIndex];
                        if(Tutorial.stageButton == null)
                            Tutorial.stageButton = mapNodes[nodeIndex].iconButton;

                        // Only the current progress node gets the extra scale.
                        mapNodes[nodeIndex].AddScale();
                    }
                    else if(i == blocks.Count - 1 && j == blockDef.NumRequiredTimesToRun - 1)
                    {
                        currentProgressNode = mapNodes[nodeIndex];
                        if(Tutorial.stageButton == null)
                            Tutorial.stageButton = mapNodes[nodeIndex].iconButton;
                    }
                }

                mapNodes[nodeIndex].UpdateState(state);

                // Presence counts are applied here when they arrived before the map was built.
                if(pres != null)
                {
                    int index = pres.BlockIds.FindIndex(x => x == mapNodes[nodeIndex].blockId);
                    
                    if(index != -1)
                    {
                        mapNodes[nodeIndex].UpdateGuildMemberCountLabel(pres.PlayerCounts[index]);
                    }
                }
                nodeIndex++;
            }
        }
    }
    
    /// <summary>
    /// Creates one inactive line per adjacent node pair; with zero or one node the loop bound is at
    /// most 0 and no lines are made.
    /// </summary>
    private void CreateLines()
    {
        mapLines.Clear();
        Util.DestroyAndDetachAllChildren(mapLineParent);

        // one less than number of nodes.
        for(int i = 0, iterations = mapNodes.Count - 1; i < iterations; i++)
        {
            GameObject lineObject = NGUITools.AddChild(mapLineParent, mapLinePrefab);
            MapLine line = lineObject.GetComponent<MapLine>();
            mapLines.Add(line);
            NGUITools.SetActive(lineObject, false);
        }
    }

    /// <summary>
    /// Node i gets line i and the last node gets null; line i is initialized from node i to node i
    /// + 1.
    /// </summary>
    private void SetNodeConnections()
    {
        // one less than number of nodes.
        int count = mapLines.Count;
        for(int i = 0; i < mapNodes.Count; i++)
        {
            MapLine line = i < count ? mapLines[i] : null;
            mapNodes[i].line = line;

            if(i < count)
            {
                mapLines[i].Init(mapNodes[i], mapNodes[i + 1]);
            }
        }
    }
    
    /// <summary>
    /// Activates all nodes and lines. A line shows its active state when the node it leads to is
    /// not Locked.
    /// </summary>
    private void UpdateLines()
    {
        mapNodes.ForEach(x => NGUITools.SetActive(x.gameObject, true));

        for(int i = 0; i < mapLines.Count; i++)
        {
            MapLine line = mapLines[i];
            NGUITools.SetActive(line.gameObject, true);

            line.UpdateState(line.to.state != ClientConstants.EventNodeState.Locked);
        }
    }

    /// <summary>
    /// Sums the required runs of all blocks; an empty list gives 0.
    /// </summary>
    private int CalcNumNodes(IList<EventBlockDefinition> blocks)
    {
        int count = 0;
        for(int i = 0; i < blocks.Count; i++)
        {
            count += blocks[i].NumRequiredTimesToRun;
        }

        return count;
    }

    #region State machine methods

    /// <summary>
    /// For example, with the previous block finished and progress 2, runs 0 and 1 are Completed,
    /// run 2 is Unlocked and run 3 is Locked.
    /// </summary>
    private ClientConstants.EventNodeState CalcState(bool prevBlockFinished, int currentProgress, int currentNode)
    {
        // If the previous block is not finished, all nodes in current block are locked
        // If the current progress is less than the current node, all nodes in current block are locked
        if(!prevBlockFinished || currentNode > currentProgress)
        {
            return ClientConstants.EventNodeState.Locked;
        }
        else if(currentNode == currentProgress)
        {
            return ClientConstants.EventNodeState.Unlocked;
        }
        else
        {
            return ClientConstants.EventNodeState.Completed;
        }
    }

    #endregion State machine methods

    #region Input callbacks

    public void BackButtonClicked()
    {
        // Clearing this before closing stops OnEnable from reopening the popup.
        selectedNode = null;
        ClosePanel();
    }

    public void CenterClicked()
    {
        HideDetailsPanel();
        CenterToCurrentProgress();
    }

    /// <summary>
    /// Clicks on the blocker are ignored while input is disabled, as on the pinch and drag
    /// handlers.
    /// </summary>
    public void MapBlockerClicked()
    {
        if(enableButtonInput)
        {
            HideDetailsPanel();
        }
    }

    /// <summary>
    /// UpdateSelectedDifficulty returns early when the difficulty is unchanged, but the map is
    /// still rebuilt.
    /// </summary>
    public void EasyClicked()
    {
        UpdateSelectedDifficulty(EventDifficulty.Easy);
        CreateMapForDifficulty(SelectedDifficulty);
    }

    public void MediumClicked()
    {
        UpdateSelectedDifficulty(EventDifficulty.Medium);
        CreateMapForDifficulty(SelectedDifficulty);
    }

    public void HardClicked()
    {
        UpdateSelectedDifficulty(EventDifficulty.Hard);
        CreateMapForDifficulty(SelectedDifficulty);
    }

    /// <summary>
    /// Passed to the details popup as its play callback; input stays off until OnEventJoinError
    /// turns it back on.
    /// </summary>
    private void EnterLevel()
    {
        if(Tutorial.playStageClicked != null) Tutorial.playStageClicked();

        SetButtonInput(false);
    }

    /// <summary>
    /// When the popup is already hidden, nothing happens and the callback is not invoked.
    /// </summary>
    private void HideDetailsPanel(UITransition.Callback callback = null)
    {
        if(detailsPanel != null && detailsPanel.Visible)
        {
            detailsPanel.Hide(callback);
        }
    }

    #endregion Input callbacks

    /// <summary>
    /// Clicking the node whose stage is already shown closes the popup instead of reopening it.
    /// </summary>
    private void NodeClickedCallback(MapNode node)
    {
        if(detailsPanel.Visible && detailsPanel.stageId == node.stageId)
        {
            HideDetailsPanel();
            return;
        }

        OpenNodeDetailsPanel(node);
    }

    /// <summary>
    /// A pending ShowNode is stopped first; stopping by name works because every start uses the
    /// string form. Locked nodes hide the popup and show a message. Otherwise, if the popup is open
    /// it is hidden first and FinishTransitionOut shows the new node; if it is closed the node is
    /// shown directly.
    /// </summary>
    private void OpenNodeDetailsPanel(MapNode node)
    {
        shouldRecenter = false;

        StopCoroutine("ShowNode");
        if(node.state == ClientConstants.EventNodeState.Locked)
        {
            HideDetailsPanel();

            GameController.Instance.UIManager.ShowMessageBox(
                            PriroRex.String("UI_MAP_NODE_LOCKED_TITLE"),
                            PriroRex.String("UI_MAP_NODE_LOCKED_DESC"),
                            PriroRex.String("UI_OK")
                            );
        }
        else
        {
            selectedNode = node;

            if(detailsPanel.Visible)
            {
                UITransition.Callback callback = new UITransition.Callback();
                callback.target = this.gameObject;
                callback.function = FinishTransitionOut;

                HideDetailsPanel(callback);
            }
            else
            {
                StartCoroutine("ShowNode", node);
            }
        }
    }

    /// <summary>
    /// Runs after the popup's hide transition and shows whichever node is selected at that moment.
    /// </summary>
    private void FinishTransitionOut(GameObject go)
    {
        if(selectedNode != null)
        {
            StartCoroutine("ShowNode", selectedNode);
        }
    }

    /// <summary>
    /// Positions the popup beside the node, offset by half the icon width. It waits a further frame
    /// before filling the popup's data, making it visible and activating it.
    /// </summary>
    private IEnumerator ShowNode(MapNode node)
    {
        // need to wait a frame for bounds to be applied in UI
        yield return null;

        UISprite sprite = node.iconButton.GetComponent<UISprite>();
        Vector3 panelPos = CalculateRelativePopupPosition(node.transform.position, sprite.width * 0.5f, detailsPanel.widget);

        detailsPanel.transform.localPosition = panelPos;
        yield return null;

        MapNodeSelectedData data = new MapNodeSelectedData()
        {
            stageId = node.stageId,
            eventPointsAward = node.eventPointReward,
            difficulty = node.difficulty,
            blockId = node.blockId,
            stageAffinity = node.affinity,
            stageStrength = node.strength,
            blockType = node.blockType,
        };

        detailsPanel.Init(data, EnterLevel);
        detailsPanel.Visible = true;

        if(!detailsPanel.gameObject.activeInHierarchy)
        {
            NGUITools.SetActive(detailsPanel.gameObject, true);
        }

        if(Tutorial.stageClicked != null) {
            Tutorial.stageClicked();
        }
    }

    /// <summary>
    /// Converts the node's world point into scroll view space, then removes the clip offset and
    /// adds the clip center to get its position within the visible view. The popup goes left of the
    /// node when the node is right of center, otherwise right, by half its width plus padding. It
    /// is then shifted back inside mapNodeSelectPanelBounds. For example, with a 200-wide popup,
    /// padding 30 and a 400-wide bounds: popupCenter.x = -250 gives xOffset +130, center -120, left
    /// edge -220, which is below -200, so it is shifted by +20.
    /// </summary>
    private Vector3 CalculateRelativePopupPosition(Vector3 mapNodeWorldPoint, float horPadding, UIWidget popupPanel)
    {
        Vector3 popupAnchor = scrollView.transform.InverseTransformPoint(mapNodeWorldPoint);
        UIPanel panel = scrollView.panel;

        if(panel == null)
        {
            // Without a panel, the unadjusted local point is returned.
            return popupAnchor;
        }

        Vector2 viewOffset = new Vector2(panel.baseClipRegion.x, panel.baseClipRegion.y);
        Vector2 panelHalfDim = new Vector2(popupPanel.width * 0.5f, popupPanel.height * 0.5f);

        Vector2 popupCenter = new Vector2(popupAnchor.x, popupAnchor.y) - panel.clipOffset + viewOffset;

        float xOffset = (panelHalfDim.x + horPadding) * (popupCenter.x > 0 ? -1.0f : 1.0f);
        popupCenter.x += xOffset;

        Vector3 boundaryHits = Vector3.zero;
        Vector2 scrollViewHalfDim = new Vector2(mapNodeSelectPanelBounds.width * 0.5f, mapNodeSelectPanelBounds.height * 0.5f);
        // Holds left, top, right and bottom edges in x, y, z and w, centered on the clip center.
        Vector4 mapBounds = new Vector4(viewOffset.x - scrollViewHalfDim.x, viewOffset.y + scrollViewHalfDim.y,
                                        viewOffset.x + scrollViewHalfDim.x, viewOffset.y - scrollViewHalfDim.y);
        
        float top = popupCenter.y + panelHalfDim.y;
        if(top > mapBounds.y)
        {
            // An edge past the top pushes the popup down by the overflow; the bottom, right and
            // left checks push it back the same way.
            boundaryHits.y -= top - mapBounds.y;
        }

        float bot = popupCenter.y - panelHalfDim.y;
        if(bot < mapBounds.w)
        {
            boundaryHits.y -= bot - mapBounds.w;
        }

        float right = popupCenter.x + panelHalfDim.x;
        if(right > mapBounds.z)
        {
            boundaryHits.x -= right - mapBounds.z;
        }

        float left = popupCenter.x - panelHalfDim.x;
        if(left < mapBounds.x)
        {
            boundaryHits.x -= left - mapBounds.x;
        }

        return (popupAnchor + boundaryHits + (Vector3.right * xOffset)) + new Vector3(viewOffset.x, viewOffset.y);
    }

    /// <summary>
    /// Turns every map control on or off together; dragging is disabled whenever input is.
    /// </summary>
    public void SetButtonInput(bool enable)
    {
        enableButtonInput = enable;
        backButton.isEnabled = enable;
        centerButton.isEnabled = enable;
        scrollView.disableDrag = enable == false;
        difficultyButtons.ForEach(x => x.button.isEnabled = enable);

        foreach(MapNode node in mapNodes) {
            node.iconButton.isEnabled = enable;
        }
    }

    public void SetDetailsPanel(bool enable)
    {
        detailsPanel.nextButton.isEnabled = enable;
        detailsPanel.prevButton.isEnabled = enable;
        detailsPanel.loadoutButton.isEnabled = enable;
    }

    /// <summary>
    /// Unless forced, reselecting the current difficulty does nothing. A difficulty with no button
    /// logs an error and leaves the selection unchanged. Otherwise only the matching button is
    /// highlighted, and the choice is stored and saved.
    /// </summary>
    private void UpdateSelectedDifficulty(EventDifficulty difficulty, bool forceUpdate = false)
    {
        if(!forceUpdate && difficulty == SelectedDifficulty)
        {
            return;
        }

        HideDetailsPanel();

        int index = difficultyButtons.FindIndex(x => x.difficulty == difficulty);

        if(index == -1)
        {
            Debug.LogError("Unable to find difficulty button to update");
            return;
        }

        for(int i = 0; i < difficultyButtons.Count; i++)
        {
            difficultyButtons[i].Highlight(i == index);
        }

        SelectedDifficulty = difficulty;
        PlayerPrefs.SetInt(LastMapDifficultyPrefsKey, (int)difficulty);
    }

    /// <summary>
    /// Entry 1 is enabled when HighestDifficultyCompleted is at least 0, and entry 2 when it is at
    /// least 1; entry 0 is never changed here.
    /// </summary>
    private void UpdateDifficultyButtons(SerializableUser user)
    {
        int index = user.HighestDifficultyCompleted;

        difficultyButtons[1].button.isEnabled = index >= 0;
        difficultyButtons[2].button.isEnabled = index >= 1;
    }

    private void PinchStarted()
    {
        if(enableButtonInput)
        {
            HideDetailsPanel();
        }
    }

    private void DragStarted()
    {
        if(enableButtonInput)
        {
            HideDetailsPanel();
        }
    }

    /// <summary>
    /// Springs the view so the current node is centered, using the negated local position, clamped
    /// so the view stays inside the content. For example, content spanning x -1000 to 1000 with an
    /// 800-wide panel allows -600 to 600; a node at 900 is clamped to 600, giving target -600.
    /// </summary>
    private void CenterToCurrentProgress()
    {
        if(currentProgressNode == null)
        {
            return;
        }

        Transform panelTransform = scrollView.transform;
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(panelTransform);
        Vector2 padding = new Vector2(scrollView.panel.width / 2.0f, scrollView.panel.height / 2.0f);
        Vector3 point = currentProgressNode.transform.localPosition;

        point = ClampPoint(bounds, padding, point);

        springPanel.target = point * -1.0f;
        springPanel.enabled = true;
    }

    /// <summary>
    /// Marks block info as finished, and the message box's OK button sends the request again.
    /// </summary>
    private void GetEventDifficultyTimeOut()
    {
        BlockInfoCompleted = true;
        GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_CONNECTION_FAILED"), PriroRex.String("UI_CONNECTION_TIMEOUT"), PriroRex.String("UI_OK"), GetEventData);
    }

    /// <summary>
    /// Placement points are set even when no definitions exist. The build steps must run in order:
    /// nodes, node states, lines, connections, then activation.
    /// </summary>
    private void CreateMapForDifficulty(EventDifficulty difficulty)
    {
        SetPlacementPoints(difficulty);

        if(currentDifficultyDefs == null)
        {
            Debug.LogError("No definitions to create map nodes with ");
            return;
        }

        SerializableEventDifficulty eventArgs = currentDifficultyDefs.difficultyDefinitions.Find(x => x.Difficulty == difficulty);
        if(eventArgs == null)
        {
            Debug.LogError("Could not retrieve data for difficulty " + SelectedDifficulty);
            return;
        }

        CreateNodes(eventArgs);
        UpdateNodes(eventArgs);
        CreateLines();
        SetNodeConnections();
        UpdateLines();

        // Centering is deferred to a coroutine so the new nodes' layout settles first.
        StartCoroutine("ToCurrentProgress");
        LogAnalyticEventVisitMap();
    }

    private void LogAnalyticEventVisitMap()
    {
        // Logs only once per enable, and only when a current node exists.
        if(logVisitMap && currentProgressNode != null)
        {
            Analytics.LogEvent(AnalyticsEvents.VisitMap,
            "EventId", GameController.Instance.CurrentEventId.ToString(),
            "Difficulty", currentProgressNode.difficulty.ToString(),
            "Stage Name", (currentProgressNode.stageId + 1).ToString() //Stage ID starts at 0
            );

            logVisitMap = false;
        }
    }

    private void GetEventData()
    {
        Operations.GetEventDifficultyBlockInfo();
    }

    private void GetEventPresence()
    {
        Operations.GetEventPresence();
    }

    // need wait time to ensure layout is finished with nodes.
    private IEnumerator ToCurrentProgress()
    {
        // After 0.1 seconds the view is recentered, and then the tutorial's mapReady callback runs
        // if set.
        yield return new WaitForSeconds(0.1f);
        CenterClicked();

        if(Tutorial.mapReady != null) Tutorial.mapReady();
    }

    /// <summary>
    /// Keeps a point at least half a panel's width and height inside the bounds on each side.
    /// </summary>
    private static Vector3 ClampPoint(Bounds bounds, Vector2 padding, Vector3 point)
    {
        Vector3 clamped = point;
        float left = bounds.min.x + padding.x;
        float right = bounds.max.x - padding.x;
        float bottom = bounds.min.y + padding.y;
        float top = bounds.max.y - padding.y;

        clamped.x = Mathf.Clamp(clamped.x, left, right);
        clamped.y = Mathf.Clamp(clamped.y, bottom, top);

        return clamped;
    }

    #endregion Internal methods

    /// <summary>
    /// Drops the first three characters of each transform name and compares the rest as integers,
    /// so a tail of 12 sorts after 2; an unparseable tail counts as 0.
    /// </summary>
    public class PlacementPointComparer : IComparer<Transform>
    {
        public int Compare(Transform lhs, Transform rhs)
        {
            string left = lhs.name.Substring(3);
            int leftInt = 0;
            int.TryParse(left, out leftInt);

            string right = rhs.name.Substring(3);
            int rightInt = 0;
            int.TryParse(right, out rightInt);

            return leftInt.CompareTo(rightInt);
        }
    }
}
