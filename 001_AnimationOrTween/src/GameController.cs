using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

/// <summary>
/// The boot scene's singleton; it stays across level loads. Awake makes the network Game with its
/// listener, actor collection and controllers, and Start shows the ConnectionPanel. A session then
/// goes: ConnectToServer, Connected, DoAuthentication, Authenticated (server version, definitions
/// with the RPG stats, starting world), GameListener.LoadWorld, CoLoadWorld (level, nav mesh,
/// cached assets, WorldLoaded), avatar set (the player is spawned), world entered.
/// </summary>
public sealed class GameController : MonoBehaviour
{
    private const string HasClientEverConnectedPrefsKey = "hasClientEverConnected";
    private const string DisconnectedLevelName = "Disconnected";

    /// <summary>
    /// Two lines or more: a title, then the message. Served with the definitions.
    /// </summary>
    private const string ServerMessagesFileName = "ServerMessages.txt";

    /// <summary>
    /// Bundles released while a level was loading; they are unloaded once it has loaded.
    /// </summary>
    public static readonly List<AssetBundle> bundlesToUnload = new List<AssetBundle>();

    /// <summary>
    /// 0 hides the debug overlays, 1 shows the frame-time box and 2 the plain frame rate.
    /// </summary>
    public static int DebugUILevel;

    /// <summary>
    /// Called with the new avatar once a world is loaded; the player is spawned first.
    /// </summary>
    public Action<MyItem> OnAvatarSet;

    /// <summary>
    /// The bundle the current level came from, if it came from one.
    /// </summary>
    public AssetBundle sceneBundle;

    [SerializeField]
    private GameObject actorPrefab;

    [SerializeField]
    private GameObject playerPrefab;

    [SerializeField]
    private ClientVersionDataContainer clientVersionData;

    [SerializeField]
    private bool offline;

    private NGUIManager uiManager;
    private PlayerInput boundPlayerInput;
    private bool applicationPaused;
    private bool peerServiceEnabled;
    private bool definitionsLoaded;
    private bool canRegisterUserNotification;
    private bool userNotificationRegistered;
    private bool recording;
    private DateTime nextDailyBonus;
    private DateTime eventEndDate;
    private LogInBonusData logInBonus;

    public static GameController Instance { get; private set; }

    /// <summary>
    /// True while the world entered last is a dungeon (the tutorial dungeon too).
    /// </summary>
    public static bool IsInDungeon
    {
        get
        {
            return Instance != null && Instance.Game.WorldData != null && Instance.Game.WorldData.Type == WorldType.Dungeon;
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs: set once this device has logged in.
    /// </summary>
    public static bool HasClientEverConnected
    {
        get { return PlayerPrefs.GetInt(HasClientEverConnectedPrefsKey, 0) == 1; }
        private set { PlayerPrefs.SetInt(HasClientEverConnectedPrefsKey, value ? 1 : 0); }
    }

    /// <summary>
    /// The NGUIManager of the UI root of the loaded level; every level has its own.
    /// </summary>
    public NGUIManager UIManager
    {
        get
        {
            if (this.uiManager == null)
            {
                this.uiManager = FindObjectOfType(typeof(NGUIManager)) as NGUIManager;
            }

            return this.uiManager;
        }
    }

    public Game Game { get; private set; }

    /// <summary>
    /// The user as the server last sent it; null before the first login.
    /// </summary>
    public SerializableUser UserInformation { get; private set; }

    /// <summary>
    /// The player's character in the loaded world.
    /// </summary>
    public Player PlayerComponent { get; private set; }

    public InputController InputController { get; private set; }

    public GameListener Listener { get; private set; }

    public InventoryController InventoryController { get; private set; }

    public AchievementController AchievementController { get; private set; }

    public WorldGoalController WorldGoalController { get; private set; }

    public PartyController PartyController { get; private set; }

    public NavigationController NavigationController { get; private set; }

    public CombatModeController CombatModeController { get; private set; }

    public ActorCollection Actors { get; private set; }

    public PremiumCurrencyHelper PremiumCurrencyHelper { get; private set; }

    public MyItem CurrentAvatar
    {
        get { return this.Game.Avatar; }
    }

    /// <summary>
    /// Set in a scene played without a server: nothing connects.
    /// </summary>
    public bool Offline
    {
        get { return this.offline; }
    }

    public bool TutorialActive { get; set; }

    /// <summary>
    /// The running event, from GetCurrentEventData; 0 before.
    /// </summary>
    public int CurrentEventId { get; private set; }

    public int CurrentEventMapAssetId { get; private set; }

    public string ClientVersion
    {
        get { return this.clientVersionData != null ? this.clientVersionData.clientVersion : string.Empty; }
    }

    public string ServerVersion { get; private set; }

    /// <summary>
    /// The leader of the user's selected deck; null before the user is known.
    /// </summary>
    public SelectedHeroData SelectedHero
    {
        get
        {
            SerializableUser user = this.UserInformation;
            if (user == null || user.Decks == null || user.SelectedDeck < 0 || user.SelectedDeck >= user.Decks.Count)
            {
                return null;
            }

            SerializableHero hero = user.GetHeroByInstanceId(user.Decks[user.SelectedDeck].GetInstanceIdForSlot(DeckSlot.Leader));
            if (hero == null)
            {
                return null;
            }

            return new SelectedHeroData
            {
                HeroDefinition = HeroDefinitionController.Instance.FindById(hero.HeroDefinitionId),
                HeroInstanceId = hero.HeroInstanceId
            };
        }
    }

    /// <summary>
    /// The event difficulty whose block was completed in the current world, if one was.
    /// </summary>
    public EventDifficulty? DifficultyBlockCompletedInThisWorld { get; private set; }

    public bool ShowQuestScreenDuringLoading { get; set; }

    /// <summary>
    /// Makes the next ConnectionPanel connect by itself; cleared on login.
    /// </summary>
    public bool AutoReconnect { get; private set; }

    /// <summary>
    /// In the editor, a login name stands for the client secret, so it picks the account.
    /// </summary>
    public string EditorLoginUserName { get; set; }

    /// <summary>
    /// Off while a world loads; the notification prompt is asked for once it is on.
    /// </summary>
    public bool CanRegisterUserNotification
    {
        get
        {
            return this.canRegisterUserNotification;
        }

        set
        {
            this.canRegisterUserNotification = value;
            if (value && !this.userNotificationRegistered)
            {
                this.userNotificationRegistered = true;
                iOS8UserNotification.RegisterUserNotificationSettings();
            }
        }
    }

    public int FrameNumber
    {
        get { return Time.frameCount; }
    }

    /// <summary>
    /// From PlayerPrefs: 0 logs debug and info, 1 only info (the default), 2 neither.
    /// </summary>
    public int DebugLogFilter { get; private set; }

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this.gameObject);

        this.DebugLogFilter = PlayerPrefs.GetInt(ClientConstants.ClientDebugLogLevelKey, 1);
        this.ServerVersion = string.Empty;

        this.Listener = new GameListener(this);
        this.Actors = new ActorCollection(this.actorPrefab);
        this.Game = new Game(this.Listener, this.Actors, UnitySettings.GetDefaultSettings());
        this.Game.ClientApiVersion = ClientConstants.ClientApiVersion;
        this.Game.ClientSecret = PlayerPrefs.GetString(ClientConstants.ClientSecretPrefsKey, string.Empty);
        if (string.IsNullOrEmpty(this.Game.ClientSecret))
        {
            this.ResetClientSecret();
        }

        // Set before the controllers add their watchers, so the player exists when they hear of
        // the avatar.
        this.OnAvatarSet = this.SpawnPlayer;

        this.InputController = new InputController(this);
        this.InventoryController = new InventoryController();
        this.AchievementController = new AchievementController();
        this.WorldGoalController = new WorldGoalController();
        this.PartyController = new PartyController();
        this.NavigationController = new NavigationController();
        this.CombatModeController = new CombatModeController();
        this.PremiumCurrencyHelper = new PremiumCurrencyHelper(this.Game);

        this.Listener.AttachEvents(this.Game);
        this.InventoryController.AttachEvents(this.Game);
        this.AchievementController.AttachEvents(this.Game);
        this.WorldGoalController.AttachEvents(this.Game);
        this.PartyController.AttachEvents(this.Game);

        ServerEvents serverEvents = this.Game.ServerEvents;
        serverEvents.UserInfoReceived += user => this.UserInformation = user;
        serverEvents.ServerVersionReceived += version => this.ServerVersion = version;
        serverEvents.CurrentEventDataReceived += this.OnCurrentEventData;
        serverEvents.DifficultyBlockCompleted += difficulty => this.DifficultyBlockCompletedInThisWorld = difficulty;
        serverEvents.EventBeginning += (eventId, endDate) => this.eventEndDate = endDate;
        serverEvents.CurrentEventTowerDataReceived += (totals, goals, endDate) => this.eventEndDate = endDate;
        this.gameObject.AddComponent<LocalNotificationController>().ScheduleNotificationsEvent += this.ScheduleNotifications;
        // The day's log-in bonus comes with the world loaded; it shows once the world is entered.
        serverEvents.WorldLoaded += args =>
        {
            this.nextDailyBonus = DateTime.UtcNow.AddTicks(args.nextDailyLoginBonus);
            this.logInBonus = args.loginBonusData;
        };
        // A finished dungeon shows its summary; the panel takes the player on (naming, rewards, the town).
        serverEvents.WorldGoalsCompleted += data => this.UIManager.PushMenu<DungeonCompletionPanel>(true).SetDungeonEndData(data);

        // The guild chat window shows the cache: lines asked for and lines said are kept there first.
        serverEvents.GuildChatMessagesReceived += (messages, serverTime) => Array.ForEach(messages, json => GuildMessageCache.Instance.AddMessage(GuildMessage.Create(json)));
        serverEvents.ChatMessage += args => GuildMessageCache.Instance.AddMessage(GuildMessage.Create(args));

        // Both listen to the Game from their constructors. A store purchase goes on to the server's
        // verification as soon as the store reports it.
        IAPManager.Instantiate().AutoVerifyTransactions = true;
        FacebookUtil.Init();
    }

    private void Start()
    {
        Analytics.StartSession();
        if (!this.Offline)
        {
            this.UIManager.PushMenu<ConnectionPanel>();
        }
    }

    private void Update()
    {
        // A paused application keeps its connection serviced only while the peer service is on
        // (a store dialog or a video ad in front of the game).
        if (!this.applicationPaused || this.peerServiceEnabled)
        {
            this.Game.Update();
        }

        this.InputController.Update();
        this.NavigationController.Update();
    }

    private void OnApplicationPause(bool paused)
    {
        this.applicationPaused = paused;
        if (paused)
        {
            Analytics.StopSession();
        }
        else
        {
            Analytics.StartSession();
        }
    }

    /// <summary>
    /// LocalNotificationController asks for the notifications as the application pauses or quits:
    /// each summon finishing, the next daily bonus and the end of the event, as Options allows.
    /// </summary>
    private void ScheduleNotifications()
    {
        var notifications = this.GetComponent<LocalNotificationController>();
        if (this.UserInformation != null && PlayerPrefs.GetInt(ClientConstants.FreeSummonNotificationPrefsKey, ClientConstants.FreeSummonNotificationsDefault) == 1)
        {
            for (int i = 0; i < this.UserInformation.CrystalSummons.Count; i++)
            {
                if (this.UserInformation.CrystalSummons[i].ItemId != 0)
                {
                    notifications.AddNotification("summon" + i, this.UserInformation.CrystalSummons[i].CompletionTimeStamp, PriroRex.String("UI_SUMMON_HEROES"), PriroRex.String("UI_HERO_READY"));
                }
            }
        }

        if (PlayerPrefs.GetInt(ClientConstants.DailyBonusNotificationPrefsKey, ClientConstants.DailyBonusNotificationsDefault) == 1)
        {
            notifications.AddNotification("dailyBonus", this.nextDailyBonus, PriroRex.String("UI_NOTIFICATION_DAILYBONUS_TITLE"), PriroRex.String("UI_NOTIFICATION_DAILYBONUS"));
        }

        if (PlayerPrefs.GetInt(ClientConstants.EventNotificationsPrefsKey, ClientConstants.EventNotificationsPrefsDefault) == 1)
        {
            notifications.AddNotification("event", this.eventEndDate, PriroRex.String("UI_NOTIFICATION_EVENT_TITLE"), PriroRex.String("UI_NOTIFICATION_EVENT"));
        }
    }

    #region Connection

    /// <summary>
    /// Connects to the master server at "host:port"; the client goes on to the game server it
    /// names.
    /// </summary>
    public void ConnectToServer(string serverAddress)
    {
        this.Game.Initialize();
        this.Game.ConnectToInstance(serverAddress);
    }

    /// <summary>
    /// Ends the connection; the Disconnected event then loads the disconnected level.
    /// </summary>
    public void Disconnect()
    {
        this.Game.Disconnect();
    }

    public void DisconnectAndReconnect()
    {
        this.AutoReconnect = true;
        this.Disconnect();
    }

    public void EnablePeerService()
    {
        this.peerServiceEnabled = true;
    }

    public void DisablePeerService()
    {
        this.peerServiceEnabled = false;
    }

    /// <summary>
    /// A new player credential: the next login makes a new account.
    /// </summary>
    public void ResetClientSecret()
    {
        this.Game.ClientSecret = Guid.NewGuid().ToString();
        PlayerPrefs.SetString(ClientConstants.ClientSecretPrefsKey, this.Game.ClientSecret);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Logs in on the game server just connected, with the Facebook token when signed in.
    /// </summary>
    public void DoAuthentication()
    {
        this.UnsubscribeFromAuthenticate();
        this.Game.ServerEvents.Authenticated += this.OnAuthenticated;

        string secret = Application.isEditor && !string.IsNullOrEmpty(this.EditorLoginUserName) ? this.EditorLoginUserName : this.Game.ClientSecret;
        string facebookToken = FacebookUtil.IsSessionValid() ? FacebookUtil.FacebookAccessToken : string.Empty;
        Operations.Authenticate(secret, facebookToken, GetPlatform());
    }

    public void UnsubscribeFromAuthenticate()
    {
        this.Game.ServerEvents.Authenticated -= this.OnAuthenticated;
    }

    /// <summary>
    /// Shows the notice that the content server holds, if it holds one.
    /// </summary>
    public void TryShowServerMessages()
    {
        var downloader = new FileDownloader();
        // FileDownloader logs a failed download itself; no notice is then shown.
        downloader.OnError += error => { };
        downloader.OnLoad += www => this.ShowServerMessage(www.text);
        downloader.Load(ServerMessagesFileName);
    }

    private void ShowServerMessage(string text)
    {
        text = text.Trim();
        if (text.Length == 0 || this.UIManager == null)
        {
            return;
        }

        int titleEnd = text.IndexOf('\n');
        string title = titleEnd < 0 ? text : text.Substring(0, titleEnd).Trim();
        string message = titleEnd < 0 ? string.Empty : text.Substring(titleEnd + 1).Trim();
        this.UIManager.ShowMessageBox(title, message, PriroRex.String("UI_OK"), null);
    }

    private static Platform GetPlatform()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                return Platform.iOS;
            case RuntimePlatform.Android:
                return Platform.Android;
            default:
                return Platform.General;
        }
    }

    private void OnAuthenticated(string userId, string userName, string lcn, string token)
    {
        this.UnsubscribeFromAuthenticate();
        HasClientEverConnected = true;
        this.AutoReconnect = false;

        Operations.GetServerVersion();
        this.StartCoroutine(this.CoLoadStartingWorld());
    }

    /// <summary>
    /// The definitions (and the RPG stats, which GetRpgStats brings) load once per run, before the
    /// first world.
    /// </summary>
    private IEnumerator CoLoadStartingWorld()
    {
        if (!this.definitionsLoaded)
        {
            yield return this.StartCoroutine(DefinitionCacheLoader.LoadDefinitions(this, this.UIManager.ProgressIndicator));
            this.definitionsLoaded = true;
        }

        Operations.GetStartingWorld(ClientConstants.ClientTutorialDungeonVersion);
    }

    /// <summary>
    /// Loads the disconnected level and shows the ConnectionPanel there. statusCode is the Photon
    /// status, or -1 when the master server connection was lost.
    /// </summary>
    public IEnumerator LoadDisconnected(int statusCode)
    {
        Debug.Log("Disconnected (" + statusCode + "), loading level " + DisconnectedLevelName);
        this.UnbindPlayerInput();
        this.Game.ClearCache();

        Application.LoadLevel(DisconnectedLevelName);
        do
        {
            yield return null;
        }
        while (Application.isLoadingLevel);

        this.UIManager.HideProgressIndicator();
        this.UIManager.PushMenu<ConnectionPanel>();
    }

    #endregion

    #region Worlds

    /// <summary>
    /// Loads the world's level (from its bundle when it has one), its nav mesh and the assets the
    /// server lists, then tells the server the world is loaded.
    /// </summary>
    public IEnumerator CoLoadWorld(string sceneName, string worldName, List<int> modelIdsToCache, List<int> armorSetIdsToCache,
                                   List<int> audioSetIdsToCache)
    {
        Debug.Log("Loading world " + worldName + " in level " + sceneName);
        this.DifficultyBlockCompletedInThisWorld = null;
        this.UIManager.ShowProgressIndicator(PriroRex.String("UI_LOADING"));

        this.sceneBundle = null;
        BundleDefinitionController bundles = BundleDefinitionController.Instance;
        if (bundles != null && bundles.Complete && bundles.Definitions != null && bundles.Definitions.Any(x => x.Name == sceneName))
        {
            var bundleLoader = new BundleLoader();
            yield return this.StartCoroutine(bundleLoader.LoadBundle(sceneName, null, ThreadPriority.High));
            this.sceneBundle = bundleLoader.Bundle;
        }

        Application.LoadLevel(sceneName);
        do
        {
            yield return null;
        }
        while (Application.isLoadingLevel);

        foreach (AssetBundle bundle in bundlesToUnload)
        {
            if (bundle != null)
            {
                bundle.Unload(true);
            }
        }

        bundlesToUnload.Clear();

        this.NavigationController.Reinitialize();
        var navMeshHolder = FindObjectOfType(typeof(NavMeshHolder)) as NavMeshHolder;
        if (navMeshHolder != null)
        {
            this.NavigationController.LoadNavMesh(navMeshHolder, sceneName);
        }
        else
        {
            Debug.LogWarning("No NavMeshHolder in level " + sceneName);
        }

        var assetIds = new List<int>(modelIdsToCache);
        foreach (int armorSetId in armorSetIdsToCache)
        {
            ArmorSet armorSet = ArmorSetDefinitionController.Instance.FindById(armorSetId);
            if (armorSet == null)
            {
                Debug.LogWarning("Unknown armor set " + armorSetId + " to cache");
                continue;
            }

            foreach (EquipmentSlot slot in Enum.GetValues(typeof(EquipmentSlot)))
            {
                assetIds.AddRange(armorSet.GetAssetsForSlot(slot));
            }
        }

        foreach (int audioSetId in audioSetIdsToCache)
        {
            AudioSetDefinitionController.Instance.LoadAudioSet(audioSetId);
        }

        // Every load ends in its callback, failed ones too.
        int pending = assetIds.Count;
        foreach (int assetId in assetIds)
        {
            AssetLoader.Instance.LoadAsset(assetId, (loadedAssetId, asset) => pending--);
        }

        while (pending > 0)
        {
            this.UIManager.UpdateProgressIndicator(1f - (float)pending / assetIds.Count);
            yield return null;
        }

        Operations.WorldLoaded();
    }

    /// <summary>
    /// The avatar is in the world: loading ends, the event, its end (for the event's notification)
    /// and the balance are asked for (and, in a dungeon, the party), the day's log-in bonus shows,
    /// and in the town the screen tutorials run.
    /// </summary>
    public void OnWorldEntered(bool startingWorld)
    {
        Debug.Log("World entered" + (startingWorld ? " (first since connecting)" : string.Empty));
        this.UIManager.HideProgressIndicator();
        this.CanRegisterUserNotification = true;
        this.ShowQuestScreenDuringLoading = true;
        this.recording = IsInDungeon && Everyplay.IsRecordingSupported() &&
                         PlayerPrefs.GetInt(ClientConstants.EveryplayRecordVideoPrefsKey, ClientConstants.EveryplayRecordVideoDefault) == 1;
        if (this.recording)
        {
            Everyplay.StartRecording();
        }

        Operations.GetCurrentEventData();
        Operations.GetCurrentEventTowerData();
        this.PremiumCurrencyHelper.GetCurrentBalance();
        if (IsInDungeon)
        {
            Operations.GetParty();
        }

        if (this.logInBonus != null)
        {
            this.UIManager.PushMenu<LogInBonusPanel>(true).InitializePanel(this.logInBonus);
            this.logInBonus = null;
        }

        if (this.Game.WorldData.Type == WorldType.Town && TutorialManager.Instance != null)
        {
            this.RunTutorials();
        }
    }

    /// <summary>
    /// Runs the town's screen tutorials the player has not done, once no menu is open (the log-in
    /// bonus first); one already running goes on.
    /// </summary>
    private void RunTutorials()
    {
        this.UIManager.MenuStackIsEmpty -= this.RunTutorials;
        if (this.UIManager.MenuActive)
        {
            this.UIManager.MenuStackIsEmpty += this.RunTutorials;
        }
        else if (TutorialManager.Instance != null && TutorialManager.Instance.Current == null)
        {
            TutorialManager.Instance.TryRunTutorial(null);
        }
    }

    private void OnCurrentEventData(CurrentEventDataArgs args)
    {
        this.CurrentEventId = args.eventId;
        this.CurrentEventMapAssetId = args.mapAssetId;
    }

    /// <summary>
    /// The dungeon video records from entering a dungeon (where the recorder is supported and the
    /// player allows it) until this is called.
    /// </summary>
    public void StopRecording()
    {
        if (this.recording)
        {
            this.recording = false;
            Everyplay.StopRecording();
        }
    }

    public void SetRecordingMetadata(EventDifficulty difficulty, int stageId)
    {
        Everyplay.SetMetadata("difficulty", difficulty.ToString());
        Everyplay.SetMetadata("stage", stageId);
    }

    #endregion

    #region Avatar and player

    /// <summary>
    /// The watcher also hears at once of an avatar already set.
    /// </summary>
    public void AddAvatarSetEventWatcher(Action<MyItem> watcher)
    {
        this.OnAvatarSet += watcher;
        if (this.CurrentAvatar != null)
        {
            watcher(this.CurrentAvatar);
        }
    }

    public void RemoveAvatarSetEventWatcher(Action<MyItem> watcher)
    {
        this.OnAvatarSet -= watcher;
    }

    /// <summary>
    /// The player for the avatar, the actor for any other item; null when it has none.
    /// </summary>
    public ItemModelResponder GetItemModelResponderForItem(Item item)
    {
        if (item == null)
        {
            return null;
        }

        if (item.IsMine)
        {
            return this.PlayerComponent;
        }

        Actor actor;
        return this.Actors.TryGetValue(item, out actor) ? actor : null;
    }

    /// <summary>
    /// Stops passing input to the player (the player goes with its level).
    /// </summary>
    public void UnbindPlayerInput()
    {
        PlayerInput input = this.boundPlayerInput;
        if (input == null)
        {
            return;
        }

        this.InputController.InputClickedAction -= input.OnInputClicked;
        this.InputController.InputPressBeganAction -= input.OnInputPressBegan;
        this.InputController.InputPressUpdateAction -= input.OnInputPressUpdate;
        this.InputController.InputPressEndedAction -= input.OnInputPressEnded;
        this.InputController.JoystickMoveBeganAction -= input.OnInputJoystickMoveBegan;
        this.InputController.JoystickMoveUpdateAction -= input.OnInputJoystickMoveUpdate;
        this.InputController.JoystickMoveEndedAction -= input.OnInputJoystickMoveEnded;
        this.boundPlayerInput = null;
    }

    private void BindPlayerInput(PlayerInput input)
    {
        this.UnbindPlayerInput();
        this.InputController.InputClickedAction += input.OnInputClicked;
        this.InputController.InputPressBeganAction += input.OnInputPressBegan;
        this.InputController.InputPressUpdateAction += input.OnInputPressUpdate;
        this.InputController.InputPressEndedAction += input.OnInputPressEnded;
        this.InputController.JoystickMoveBeganAction += input.OnInputJoystickMoveBegan;
        this.InputController.JoystickMoveUpdateAction += input.OnInputJoystickMoveUpdate;
        this.InputController.JoystickMoveEndedAction += input.OnInputJoystickMoveEnded;
        this.boundPlayerInput = input;
    }

    /// <summary>
    /// Makes the player's character for a new avatar, in the look of the selected hero, on the
    /// level's nav mesh.
    /// </summary>
    private void SpawnPlayer(MyItem avatar)
    {
        if (this.playerPrefab == null)
        {
            Debug.LogError("GameController has no player prefab to spawn the avatar with", this);
            return;
        }

        if (this.PlayerComponent != null)
        {
            this.UnbindPlayerInput();
            Destroy(this.PlayerComponent.gameObject);
        }

        SelectedHeroData hero = this.SelectedHero;
        CharacterAppearance appearance = hero != null && hero.HeroDefinition != null ? hero.HeroDefinition.Appearance : new CharacterAppearance();

        // The avatar plays the selected deck's leader. The player reads its hero as it spawns,
        // before the server's HeroIdChanged can be handled (that comes once the world is entered).
        if (hero != null && hero.HeroDefinition != null && !avatar.HeroDefinitionId.HasBeenSet)
        {
            avatar.HeroDefinitionId.Value = hero.HeroDefinition.Id;
        }

        var playerObject = (GameObject)Instantiate(this.playerPrefab);
        this.PlayerComponent = playerObject.GetComponent<Player>();
        this.PlayerComponent.SpawnCharacter(avatar, appearance, this.NavigationController, null);

        PlayerInput input = playerObject.GetComponent<PlayerInput>();
        if (input != null)
        {
            this.BindPlayerInput(input);
        }

        // The ability bar shows the avatar's active abilities once the server has sent them.
        Operations.GetActiveAbilities();
    }

    #endregion
}
