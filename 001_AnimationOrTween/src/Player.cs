/*
 * Drives the locally controlled hero. Each frame, Update counts down the attack cooldown, ticks
 * PlayerState and eases rotation toward a target. While the hero is alive, it also reads the
 * Detour crowd agent's position and velocity and passes them through a Mover into
 * Avatar.MoveAbsolute; a coroutine started in Start flushes pending moves once per frame.
 * SpawnCharacter has to run before Start, because Start dereferences Avatar. SpawnCharacter
 * assigns the item and navigation controller, creates the crowd agent and requests the model, and
 * OnSpawn then rewires sound components and fires the spawn callback. Mouse presses and CastSpell
 * pick between interacting, throwing a carried item, a basic attack or a spell request sent
 * through Operations. Server events update local flags and HUD, and the static methods are debug
 * console commands that parse text arguments before calling Operations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Detour;
using Detour.DetourCrowd;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

using Vector3 = UnityEngine.Vector3;

/// <summary>
/// Unity adds a Rigidbody when this component is added in the editor; every other collaborator
/// (PlayerInput, PlayerTarget, POIController, CausatumScheduler, PlayerWarningMessages,
/// PlayerSoundController) is fetched with GetComponent from the same GameObject.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Player : ItemModelResponder
{
    /// <summary>
    /// Prefab copied to a move destination by SpawnPathingIndicatorAt; if it is left unassigned
    /// that method does nothing.
    /// </summary>
    [SerializeField]
    GameObject pathingTargetIndicator;

    /// <summary>
    /// Sentinel meaning no crowd agent exists yet; AgentId holds it from Awake until CreateAgent
    /// stores the index returned by addAgent.
    /// </summary>
    readonly int INVALID_AGENT_ID = -1;

    /// <summary>
    /// Index into NavigationController.Crowd; movement, stun, pull, reposition and max-speed
    /// methods all pass it to getAgent, so it must hold a real agent before any of them run.
    /// </summary>
    public int AgentId { get; private set; }
    public NavigationController NavigationController { get; private set; }
    public PlayerInput PlayerInput { get; private set; }
    public PlayerState PlayerState { get; private set; }
    public PlayerTarget PlayerTarget { get; private set; }

    public MyItem Avatar { get; private set; }

    // attack range is 90 percent of the actual range, to help out with uneven navmeshes
    const float UnarmedAttackRangePercent = 0.9f;
    /// <summary>
    /// Set in OnHeroDefinitionIdChanged as WeaponRange / 100 × 0.9; for example a WeaponRange of
    /// 500 gives 5 × 0.9 = 4.5.
    /// </summary>
    public float AttackRange { get; private set; }
    /// <summary>
    /// Squared range so checks compare squared distances without a square root; 4.5 becomes 20.25.
    /// Until a hero definition arrives it holds the unarmed constant written in Awake.
    /// </summary>
    public float SqrAttackRange { get; private set; }

    public POIController POIController { get; private set; }

    /// <summary>
    /// Raised by DoThrowableItemPickup and lowered on throw, on a throw of nothing and on death;
    /// while it is true, TryBasicAttack and CastSpell throw instead of attacking or casting.
    /// </summary>
    bool isCarryingThrowable;

    /// <summary>
    /// Fetched in Awake from the same GameObject.
    /// </summary>
    public CausatumScheduler CausatumScheduler { get; private set; }
    /// <summary>
    /// Set by OnStun and OnPull and cleared only by ClearCausata; while set, CastSpell shows an
    /// error and sends nothing.
    /// </summary>
    bool stunned;

    /// <summary>
    /// Summed per definition id by OnLootDropped; created in Start, which is also where the
    /// LootDropped handler is attached, so it exists before any drop is recorded.
    /// </summary>
    public Dictionary<int, int> QueuedLootList; //Key: ItemDefinitionId, Value: Quantity

    /// <summary>
    /// Hides the base property with a typed view; the `as` cast yields null when the base animation
    /// is not humanoid, which is why callers null-check it.
    /// </summary>
    public HumanoidCharacterAnimation CharacterAnimation
    {
        get { return (base.CharacterAnimation as HumanoidCharacterAnimation); }
    }

    /// <summary>
    /// Cached in Awake so the per-frame code avoids repeated transform lookups.
    /// </summary>
    Transform cachedTransform;

    /// <summary>
    /// Obtained in OnSpawn, so it is null until the model has spawned; PlayErrorSound checks
    /// ModelSpawned before using it.
    /// </summary>
    PlayerSoundController PlayerSounds { get; set; }
    Quaternion StartRotation { get; set; } // for slerping from start to target rotation

    /// <summary>
    /// The slerp end point; SetTargetRotation records it together with the current rotation as
    /// StartRotation.
    /// </summary>
    Quaternion TargetRotation { get; set; }
    /// <summary>
    /// Slerp progress from 0 to 1; reset to 0 by SetTargetRotation and advanced in Update.
    /// </summary>
    float RotationTimer { get; set; }

    /// <summary>
    /// Hero attack interval in milliseconds read at rarity 0; DoAttack scales it by the buff bar
    /// modifier.
    /// </summary>
    private int BaseAttackSpeedMs { get; set; }
    /// <summary>
    /// Run speed from the hero definition, or GameConstants.PlayerMaxSpeed when none is found;
    /// speed multipliers are applied to this value, not to the agent's current speed.
    /// </summary>
    private float BaseMaxSpeed { get; set; }
    /// <summary>
    /// Seconds until another basic attack may be requested; it is only ever raised through
    /// Mathf.Max, so a shorter delay never cuts a longer one short.
    /// </summary>
    public float AttackTimer { get; private set; }

    /// <summary>
    /// Once set by OnWorldGoalsCompleted, DoOnDeath returns early; nothing in this class resets it.
    /// </summary>
    bool worldGoalsCompleted;
    int cheatLevel;
    /// <summary>
    /// The first experience notification is treated as the initial value and produces no combat
    /// text.
    /// </summary>
    bool experienceSet = false;

    /// <summary>
    /// Single reusable target for cosmetic projectiles, created on first use and moved for each
    /// shot.
    /// </summary>
    GameObject projectileDummyTarget;

    /// <summary>
    /// Runs before Start, so values set here are in place before Start and before any Update.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        this.cachedTransform = this.transform;
        this.POIController = GetComponent<POIController>();
        this.CausatumScheduler = GetComponent<CausatumScheduler>();

        // set default attack range until server tells us what it is
        SqrAttackRange = Photon.MmoDemo.Common.GameConstants.SqrUnarmedAttackRange;

        // UpdateMovement tests this sentinel and skips movement until CreateAgent stores a real
        // agent index.
        AgentId = INVALID_AGENT_ID;
    }

    /// <summary>
    /// Requires SpawnCharacter to have assigned Avatar already, since the observer registrations
    /// below dereference it.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // StartCoroutine runs the body up to its first yield at once, so the first
        // SubmitPendingMoves happens here; after that it repeats once per frame.
        StartCoroutine(MoveSubmitCoro());

        PlayerInput = GetComponent<PlayerInput>();
        PlayerTarget = GetComponent<PlayerTarget>();
        // Built here rather than in Awake; Unity runs Start before the first Update, which calls
        // PlayerState.Update every frame.
        PlayerState = new PlayerState(this);

        StartRotation = cachedTransform.rotation;
        TargetRotation = cachedTransform.rotation;

        // Both observers are removed again in OnDestroy.
        Avatar.Experience.AddObserver(OnExperienceChanged);
        Avatar.HeroDefinitionId.AddObserver(OnHeroDefinitionIdChanged);

        QueuedLootList = new Dictionary<int, int>();

        // Makes the camera follow this GameObject.
        CameraController.Instance.SetPrimaryTarget(gameObject);

        // Offline there is no server event subscription, so the handlers below never run;
        // OnDestroy tests the same flag before unsubscribing so the pairs stay matched.
        if (!GameController.Instance.Offline)
        {
            GameController.Instance.Game.ServerEvents.UserError += OnUserError;
            GameController.Instance.Game.ServerEvents.PlayerDied += OnPlayerDied;
            GameController.Instance.Game.ServerEvents.LootDropped += OnLootDropped;
            GameController.Instance.Game.ServerEvents.PassiveSpellAuraEnter += OnEnterPassiveSpellAura;
            GameController.Instance.Game.ServerEvents.PassiveSpellAuraEnd += OnLeavePassiveSpellAura;
            GameController.Instance.Game.ServerEvents.ThrowingNothing += this.OnThrowingNothing;
            GameController.Instance.Game.ServerEvents.WorldGoalsCompleted += OnWorldGoalsCompleted;
        }
    }

    /// <summary>
    /// Mirrors Start: removes the same observers and, when online, the same server event handlers.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Avatar.Experience.RemoveObserver(OnExperienceChanged);
        Avatar.HeroDefinitionId.RemoveObserver(OnHeroDefinitionIdChanged);

        if (!GameController.Instance.Offline)
        {
            GameController.Instance.Game.ServerEvents.UserError -= OnUserError;
            GameController.Instance.Game.ServerEvents.PlayerDied -= OnPlayerDied;
            GameController.Instance.Game.ServerEvents.LootDropped -= OnLootDropped;
            GameController.Instance.Game.ServerEvents.PassiveSpellAuraEnter -= OnEnterPassiveSpellAura;
            GameController.Instance.Game.ServerEvents.PassiveSpellAuraEnd -= OnLeavePassiveSpellAura;
            GameController.Instance.Game.ServerEvents.ThrowingNothing -= this.OnThrowingNothing;
            GameController.Instance.Game.ServerEvents.WorldGoalsCompleted -= OnWorldGoalsCompleted;
        }
    }

    /// <summary>
    /// Stored by SpawnCharacter and invoked once in OnSpawn, then cleared so a later model respawn
    /// does not call it again.
    /// </summary>
    private event Action playerSpawnedCallback;

    /// <summary>
    /// Order per frame: cooldown, state machine, rotation easing, movement, then mouse input.
    /// </summary>
    void Update()
    {
        // Nothing below runs unless the avatar exists and its peer is connected, so the cooldown,
        // rotation and movement all freeze while disconnected.
        if (Avatar == null || Avatar.Game == null || Avatar.Game.Peer == null || Avatar.Game.Peer.PeerState != ExitGames.Client.Photon.PeerStateValue.Connected)
        {
            return;
        }

        if (AttackTimer > 0)
        {
            // Counts down in seconds and clamps at zero; 0.3 with a 0.5 s frame becomes 0, not
            // −0.2.
            AttackTimer = Mathf.Max(0, AttackTimer - Time.deltaTime);
        }

        PlayerState.Update();

        // slerp rotation to new rotation
        if (cachedTransform.rotation != TargetRotation)
        {
            // Progress grows by 10 × deltaTime, so a turn finishes in about 0.1 s; at 60 fps that
            // is roughly 0.167 per frame, reaching 1 after six frames. Because StartRotation stays
            // fixed during a turn, the interpolation runs between fixed end points.
            RotationTimer = Mathf.Clamp01(RotationTimer + Time.deltaTime * 10);
            cachedTransform.rotation = Quaternion.Slerp(StartRotation, TargetRotation, RotationTimer);
        }

        if (!HasDied) // can't move if dead
        {
            UpdateMovement();
        }

        // GetMouseButton is true on every frame the button is held, so the action repeats each
        // frame for as long as the right button stays down.
        if (!Util.IsMobilePlatform())
        {
            if (Input.GetMouseButton(1))
            {
                OnActionButtonPressed();
            }
        }
    }

    /// <summary>
    /// Shared by UpdateMovement, CoPull, OnReposition and MoveSubmitCoro: TrySyncMove decides
    /// whether a move is accepted, the Synced values are then read back, and SubmitPendingMoves
    /// flushes them each frame.
    /// </summary>
    readonly Mover mover = new Mover();

    /// <summary>
    /// Endless loop that yields one frame between submissions; Unity ends it only when the
    /// GameObject is deactivated or destroyed or the coroutine is stopped.
    /// </summary>
    IEnumerator MoveSubmitCoro()
    {
        while (true)
        {
            mover.SubmitPendingMoves(Avatar);
            yield return null; // wait a frame
        }
    }

    /// <summary>
    /// Registers three console commands while enabled, and does nothing when no DebugConsole
    /// instance exists. The names must match the ones removed in OnDisable.
    /// </summary>
    void OnEnable()
    {
        if (DebugConsole.Instance == null)
        {
            return;
        }

        DebugConsole.Instance.RegisterCommandCallback("setViewDistance", DebugSetViewDistance);

        DebugConsole.Instance.RegisterCommandCallback("nuke", Nuke);
        DebugConsole.Instance.RegisterCommandCallback("enterEventBlock", EnterEvent);
    }

    void OnDisable()
    {
        if (DebugConsole.Instance == null)
        {
            return;
        }

        DebugConsole.Instance.UnRegisterCommandCallback("setViewDistance");

        DebugConsole.Instance.UnRegisterCommandCallback("nuke");
        DebugConsole.Instance.UnRegisterCommandCallback("enterEventBlock");
        DebugConsole.Instance.UnRegisterCommandCallback("sendMessage");
    }

    /// <summary>
    /// Each call passes a tutorial class name through nameof, so the string sent to the server
    /// follows renames of those classes.
    /// </summary>
    void DebugFinishTutorial(params string[] param)
    {
        // all of these commands are safe even if they're called multiple times
        Operations.CompleteTutorial(nameof(FreeSummonTutorial));
        Operations.CompleteTutorial(nameof(DeckTutorialBasic));
        Operations.CompleteTutorial(nameof(EnterDungeonTutorial));
        Operations.CompleteTutorial(nameof(TrainHeroTutorial));
        Operations.CompleteTutorial(nameof(InboxTutorial));
        Operations.CompleteTutorial(nameof(TutorialEnd));
    }

    /// <summary>
    /// Sends the same debug operation as the Unlock All Tower Blocks button.
    /// </summary>
    void DebugUnlockAllStages()
    {
        Operations.DebugUnlockAllTowerBlocks();
    }

    /// <summary>
    /// Only acts inside a dungeon; it levels the hero selected in GameController.
    /// </summary>
    void DungeonLevelUp(params string[] param)
    {
        if (GameController.IsInDungeon)
        {
            Operations.LevelUpHero(GameController.Instance.SelectedHero.HeroInstanceId);
        }
    }

    /// <summary>
    /// Slider state for DoCheatGui, kept between GUI passes as the integer value of a HeroRarity.
    /// </summary>
    int heroRarity;

    /// <summary>
    /// Immediate-mode GUILayout code, valid only inside an OnGUI pass; every BeginHorizontal is
    /// paired with an EndHorizontal.
    /// </summary>
    void DoCheatGui()
    {
        GUILayoutOption height = GUILayout.Height(40.0f);
        GUILayout.BeginHorizontal();
        HeroRarity[] rarities = (HeroRarity[])Enum.GetValues(typeof(HeroRarity));
        // The slider spans the first to the last value returned by Enum.GetValues, which sorts by
        // underlying value; the float result is truncated toward zero, so 2.7 becomes 2.
        heroRarity = (int)GUILayout.HorizontalSlider((int)heroRarity, (int)rarities[0], (int)rarities[rarities.Length - 1]);
        GUILayout.Label(((HeroRarity)heroRarity).ToString());
        if (GUILayout.Button("Give Random Hero"))
        {
            DebugGiveRandomHeroByRarity((HeroRarity)heroRarity);
        }
        GUILayout.EndHorizontal();

        GUILayout.Space(20.0f);

        // The dungeon-completion button only appears while in a dungeon.
        if (GameController.IsInDungeon)
        {
            if (GUILayout.Button("Complete Current Dungeon", height))
            {
                DebugCompleteWorldGoals();
            }
        }

        GUILayout.Space(20.0f);

        if (GUILayout.Button("Finish Tutorials", height))
        {
            DebugFinishTutorial();
        }

        GUILayout.Space(20.0f);

        if (GUILayout.Button("Unlock All Stages", height))
        {
            DebugUnlockAllStages();
        }

        GUILayout.Space(20.0f);
        GUILayout.BeginHorizontal();

        if (GUILayout.Button("Reset Daily Log In", height))
        {
            Operations.DebugResetDailyLogIn();
        }

        if (GUILayout.Button("Unlock All Tower Blocks", height))
        {
            Operations.DebugUnlockAllTowerBlocks();
        }

        if (GUILayout.Button("Delete Player Prefs", height))
        {
            // Clears every locally stored PlayerPrefs key for this application.
            PlayerPrefs.DeleteAll();
        }

        GUILayout.EndHorizontal();

        GUILayout.Space(20.0f);
    }

    /// <summary>
    /// Uses only the first argument and ignores any extras; with no arguments it returns without
    /// sending anything.
    /// </summary>
    static void RegisterFacebook(params string[] args)
    {
        if (args.Length == 0)
        {
            return;
        }

        Operations.FacebookSocialInfoAdd(args[0]);
    }

    /// <summary>
    /// Same argument handling as RegisterFacebook.
    /// </summary>
    static void RegisterGameCenter(params string[] args)
    {
        if (args.Length == 0)
        {
            return;
        }

        Operations.GameCenterSocialInfoAdd(args[0]);
    }

    static void DebugGiveAllHeroes(params string[] args)
    {
        Operations.DebugGiveAllHeroes();
    }

    /// <summary>
    /// Resolves a hero by a case-insensitive substring of its name. A single match is used
    /// directly. With several matches, the one whose name length equals the query wins, since a
    /// contained string of equal length is the whole name; for example "archer" matching "Archer"
    /// and "Dark Archer" picks "Archer". Otherwise every candidate is logged and nothing is sent.
    /// </summary>
    static void DebugGiveHero(params string[] args)
    {
        if (args.Length != 1)
        {
            Debug.LogError("wrong number of arguments (" + args.Length + ") for giveHero, should be 1");
            return;
        }

        int heroId;

        // Where is deferred, so Any, Count and First each enumerate the definition list again.
        IEnumerable<HeroDefinition> nameMatches = HeroDefinitionController.Instance.Definitions.Where(x => Util.Contains(x.Name, args[0], StringComparison.OrdinalIgnoreCase));
        if (!nameMatches.Any())
        {
            Debug.LogError("invalid argument '" + args[0] + "' for giveHero, couln't find any heroes matching that name");
            return;
        }
        else if (nameMatches.Count() > 1)
        {
            IEnumerable<HeroDefinition> etcetera = nameMatches.Where(x => x.Name.Length == args[0].Length);
            if (etcetera.Count() == 1)
            {
                HeroDefinition exactMatch = etcetera.First();
                Debug.Log("Found exact match in hero " + exactMatch.Name + " (" + exactMatch.Id + ")");
                heroId = exactMatch.Id;
            }
            else
            {
                Debug.Log("Searched for hero " + args[0] + ", but found multiple potential matches:");

                foreach (HeroDefinition def in nameMatches)
                {
                    Debug.Log(def.Name + " (" + def.Id + ")");
                }

                Debug.Log("Be more specific in your next search!");
                return;
            }
        }
        else
        {
            HeroDefinition match = nameMatches.First();
            Debug.Log("Found hero " + match.Name + " (" + match.Id + ")");
            heroId = match.Id;
        }

        Operations.DebugGiveHero(heroId);
    }

    /// <summary>
    /// Sends the request even when the id is missing from the local definition cache; only a
    /// non-numeric argument stops it.
    /// </summary>
    static void DebugGiveHeroById(params string[] args)
    {
        if (args.Length != 1)
        {
            Debug.LogError("wrong number of arguments (" + args.Length + ") for giveHeroId, should be 1");
            return;
        }

        int heroDefinitionId;
        if (!int.TryParse(args[0], out heroDefinitionId))
        {
            Debug.LogWarning("Failed to parse hero id " + args[0] + " for giveheroId");
            return;
        }

        if (HeroDefinitionController.Instance.FindById(heroDefinitionId) == null)
        {
            Debug.LogWarning("hero id " + heroDefinitionId + " doesn't exist in the local definition cache, this probably won't work!");
        }

        Operations.DebugGiveHero(heroDefinitionId);
    }

    /// <summary>
    /// Filters the local definitions by rarity, picks one with Util.RandomElement and sends its id;
    /// an empty filter logs an error and sends nothing.
    /// </summary>
    static void DebugGiveRandomHeroByRarity(HeroRarity rarity)
    {
        List<HeroDefinition> valuesSatisfyingRarity = HeroDefinitionController.Instance.Definitions.Where(x => x.Rarity == rarity).ToList();
        if (valuesSatisfyingRarity.Count == 0)
        {
            Debug.LogError("no heroes in the local cache of rarity " + rarity);
            return;
        }

        HeroDefinition def = Util.RandomElement(valuesSatisfyingRarity);
        Operations.DebugGiveHero(def.Id);
    }

    /// <summary>
    /// A numeric first argument is used directly as the definition id; any other text goes through
    /// the same name search as giveHero. An optional second argument sets the count, which
    /// otherwise stays 1.
    /// </summary>
    static void DebugGiveInventoryItem(params string[] args)
    {
        if (args.Length != 1 && args.Length != 2)
        {
            Debug.LogError("wrong number of arguments (" + args.Length + ") for giveItem, should be 1 or 2");
            return;
        }

        int itemDefId;
        if (!int.TryParse(args[0], out itemDefId))
        {
            IEnumerable<InventoryItemDefinition> nameMatches = InventoryItemDefinitionController.Instance.Definitions.Where(x => Util.Contains(x.Name, args[0], StringComparison.OrdinalIgnoreCase));

            if (!nameMatches.Any())
            {
                Debug.LogError("invalid argument '" + args[0] + "' for giveItem, couln't find any items matching that name");
                return;
            }
            else if (nameMatches.Count() > 1)
            {
                IEnumerable<InventoryItemDefinition> exactMatches = nameMatches.Where(x => x.Name.Length == args[0].Length);

                if (exactMatches.Count() == 1)
                {
                    InventoryItemDefinition exactMatch = exactMatches.First();
                    Debug.Log("Found exact match in item " + exactMatch.Name + " (" + exactMatch.Id + ")");
                    itemDefId = exactMatch.Id;
                }
                else
                {
                    Debug.Log("Searched for item " + args[0] + ", but found multiple potential matches:");

                    foreach (InventoryItemDefinition def in nameMatches)
                    {
                        Debug.Log(def.Name + " (" + def.Id + ")");
                    }

                    Debug.Log("Be more specific in your next search!");
                    return;
                }
            }
            else
            {
                InventoryItemDefinition match = nameMatches.First();
                Debug.Log("Found item " + match.Name + " (" + match.Id + ")");
                itemDefId = match.Id;
            }
        }

        int itemCount = 1;
        if (args.Length == 2 && !int.TryParse(args[1], out itemCount))
        {
            Debug.LogWarning("Second parameter to giveItem needs to be an integer for count, was " + args[1]);
        }

        if (InventoryItemDefinitionController.Instance.FindById(itemDefId) == null)
        {
            Debug.LogWarning("item id " + itemDefId + " doesn't exist in the local definition cache, this probably won't work!");
        }

        Operations.DebugGiveInventoryItem(itemDefId, itemCount);
    }

    /// <summary>
    /// A non-numeric argument is silently ignored, with no request and no log.
    /// </summary>
    static void DebugAwardEventPoints(params string[] args)
    {
        if (args.Length != 1)
        {
            Debug.LogError("wrong number of arguments (" + args.Length + ") for giveEventPoints, should be 1");
            return;
        }

        int points;
        if (int.TryParse(args[0], out points))
        {
            Operations.DebugAwardEventPoints(points);
        }
    }

    /// <summary>
    /// Applies the parsed distance to both parameters of the interest area registered as camera 0.
    /// </summary>
    static void DebugSetViewDistance(params string[] args)
    {
        if (args.Length != 1)
        {
            Debug.LogWarning("wrong number of arguments (" + args.Length + ") for setViewDistance, should be 1");
            return;
        }

        float distance;
        if (!float.TryParse(args[0], out distance))
        {
            Debug.LogWarning("invalid argument " + args[0] + " for setViewDistance");
            return;
        }

        InterestArea interestArea;
        if (GameController.Instance.Game.TryGetCamera(0, out interestArea))
        {
            interestArea.SetViewDistance(distance, distance);
        }
        else
        {
            Debug.LogError("no camera with id 0?");
        }
    }

    /// <summary>
    /// Sends the parsed level as is, without any range check.
    /// </summary>
    static void DebugSetLevel(params string[] args)
    {
        if (args.Length != 1)
        {
            Debug.LogWarning("wrong number of arguments (" + args.Length + ") for setLevel, should be 1");
            return;
        }

        int newLevel;
        if (!int.TryParse(args[0], out newLevel))
        {
            Debug.LogWarning("invalid argument " + args[0] + " for setLevel");
            return;
        }

        Operations.DebugSetLevel(newLevel);
    }

    static void DebugGivePremiumCurrency(params string[] args)
    {
        if (args.Length != 1)
        {
            Debug.LogWarning("wrong number of arguments (" + args.Length + ") for givePremiumCurrency, should be 1");
            return;
        }

        int amount;
        if (!int.TryParse(args[0], out amount))
        {
            Debug.LogWarning("invalid argument " + args[0] + " for givePremiumCurrency");
            return;
        }

        Operations.DebugGivePremiumCurrency(amount);
    }

    /// <summary>
    /// Both failure paths log the expected syntax before returning.
    /// </summary>
    static void DebugSpawnNpc(params string[] args)
    {
        if (args.Length != 1)
        {
            Debug.LogError("wrong number of arguments (" + args.Length + ") for spawnNpc, should be 1");
            Debug.LogWarning("SYNTAX: spawnNpc npcId:int");
            return;
        }

        int npcId;
        if (!int.TryParse(args[0], out npcId))
        {
            Debug.LogError("invalid argument " + args[0] + " for spawnNpc");
            Debug.LogWarning("SYNTAX: spawnNpc npcId:int");
            return;
        }

        Operations.DebugSpawnNpc(npcId);
    }

    static void DebugCompleteWorldGoals(params string[] args)
    {
        Operations.DebugCompleteWorldGoals();
    }

    static void DebugCompleteCurrentEvent(params string[] args)
    {
        Operations.DebugCompleteCurrentEvent();
    }

    /// <summary>
    /// Expects consecutive then total; each parse failure logs which argument was bad and stops
    /// before anything is sent.
    /// </summary>
    static void DebugSetLogInCounts(params string[] args)
    {
        if (args.Length != 2)
        {
            Debug.LogError("Wrong number of arguments (" + args.Length + ") for setLogInCounts, should be 2");
            Debug.LogWarning("SYNTAX: setLogInCounts consecutive:int total:int");
            return;
        }

        int newConsecutiveCount;
        if (!int.TryParse(args[0], out newConsecutiveCount))
        {
            Debug.LogWarning("Invalid argument " + args[0] + " for consecutive");
            Debug.LogWarning("SYNTAX: setLogInCounts consecutive:int total:int");
            return;
        }

        int newTotalCount;
        if (!int.TryParse(args[1], out newTotalCount))
        {
            Debug.LogWarning("Invalid argument " + args[1] + " for total");
            Debug.LogWarning("SYNTAX: setLogInCounts consecutive:int total:int");
            return;
        }

        Operations.DebugSetLogInCounts(newConsecutiveCount, newTotalCount);
    }

    void DebugKillPlayer(params string[] param)
    {
        Operations.DebugKillPlayer();
    }

    static void DebugGiveHeroSlots(params string[] args)
    {
        Operations.DebugGiveHeroSlots();
    }

    /// <summary>
    /// Any parsed integer is cast to EventDifficulty; the final argument to EnterEvent is always 0.
    /// </summary>
    static void EnterEvent(params string[] args)
    {
        if (args.Length != 2)
        {
            Debug.LogError("Wrong number of arguments (" + args.Length + ") for EnterEvent, should be 2");
            Debug.LogWarning("SYNTAX: enterEvent difficulty:int blockId:int");
            return;
        }

        int difficulty;
        if (!int.TryParse(args[0], out difficulty))
        {
            Debug.LogWarning("Invalid argument " + args[0] + " for difficulty");
            Debug.LogWarning("SYNTAX: enterEvent difficulty:int blockId:int");
            return;
        }

        int blockId;
        if (!int.TryParse(args[1], out blockId))
        {
            Debug.LogWarning("Invalid argument " + args[1] + " for blockId");
            Debug.LogWarning("SYNTAX: enterEvent difficulty:int blockId:int");
            return;
        }

        Operations.EnterEvent((EventDifficulty)difficulty, blockId, 0);
    }

    /// <summary>
    /// Rejoins the split arguments with spaces and extracts key=value pairs with a regex, so quoted
    /// values containing spaces survive the console's splitting.
    /// </summary>
    static void SendMessage(params string[] args)
    {
        if (args.Length == 0)
        {
            Debug.LogError("Wrong number of arguments (" + args.Length + ") for sendMessage, should be not 0");
            Debug.LogWarning("SYNTAX: sendMessage id=str playerId=str header=str body=str type=int [and a few more variables, see InboxMessage.cs, str can also be \"str space str\"]");
            return;
        }

        Dictionary<object, object> inboxMessageHash = new Dictionary<object, object>();
        string joinedargs = string.Join(" ", args);

        // A value is either double-quoted text or a run of word characters and spaces that is not
        // followed by a word character, '+' or '='. In `header=hello world body=hi`, greedy
        // matching first takes "hello world body", then backs off until the next character is the
        // space before "body", so the header value is "hello world".
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"(\w+)=((""(.*?)"")|([\w\s]+(?![\w+=])))");
        foreach (var m in regex.Matches(joinedargs))
        {
            string str = m.ToString();
            int indexOfEqualSign = str.IndexOf('=');
            // Logs and skips any match without text before the '='.
            if (indexOfEqualSign <= 0)
            {
                Debug.LogWarning("Bad sendMessage arg [" + str + "]");
                continue;
            }
            string argKey = str.Substring(0, indexOfEqualSign);
            string argVal = str.Substring(1 + indexOfEqualSign);

            switch (argKey)
            {
                case "payload":
                case "_id":
                case "userId":
                case "header":
                case "body":
                case "iconUri":
                    // Dictionary.Add throws ArgumentException if the same key appears twice in one
                    // command.
                    inboxMessageHash.Add(argKey, argVal.Trim());
                    break;
                case "type":
                    {
                        int inboxTypeInt;
                        // The parsed integer is cast to InboxMessageTypeEnum without a range
                        // check; a non-numeric value only logs a warning.
                        if (int.TryParse(argVal, out inboxTypeInt))
                            inboxMessageHash.Add(argKey, (InboxMessageTypeEnum)inboxTypeInt);
                        else
                            Debug.LogWarning("Could not int parse " + argVal);
                    }
                    break;
                case "localizeBody":
                case "hasBeenSeen":
                    {
                        bool inboxBool;
                        // bool.TryParse accepts "true" or "false" in any letter case; other text
                        // only logs a warning.
                        if (bool.TryParse(argVal, out inboxBool))
                        {
                            inboxMessageHash.Add(argKey, inboxBool);
                        }
                        else
                            Debug.LogWarning("Could not bool parse " + argVal);
                    }
                    break;
                default:
                    Debug.LogWarning("Bad key [" + argKey + "]");
                    break;
            }
        }

        // A message without a type is sent as a ServerMessage.
        if (!inboxMessageHash.ContainsKey("type"))
        {
            inboxMessageHash.Add("type", InboxMessageTypeEnum.ServerMessage);
        }
        Operations.InboxMessageSend(inboxMessageHash);
    }

    /// <summary>
    /// Closes the console, then disables every active MonoBehaviour that IsNukeableMonoBehaviour
    /// accepts, including this Player.
    /// </summary>
    public static void Nuke(params string[] args)
    {
        DebugConsole.Instance.IsOpen = false;

        UnityEngine.Object[] monobehaviours = FindObjectsOfType(typeof(MonoBehaviour));
        foreach (UnityEngine.Object o in monobehaviours)
        {
            if (IsNukeableMonoBehaviour(o))
            {
                ((MonoBehaviour)o).enabled = false;
            }
        }
    }

    /// <summary>
    /// Returns false for objects of the listed types, so the FPS display, the debug console and
    /// equipment customization stay enabled after a nuke.
    /// </summary>
    static bool IsNukeableMonoBehaviour(UnityEngine.Object o)
    {
        bool nukeable = !(o is Animation || o is MeshRenderer || o is Mesh || o is Camera ||
                        o is SkinnedMeshRenderer || o is HUDFPS || o is DebugConsole || o is EquipmentCustomization);
        return nukeable;
    }

    /// <summary>
    /// Order matters: the callback is stored before SpawnModel so OnSpawn can fire it, and
    /// NavigationController is assigned before CreateAgent reads its Crowd. Item is pointed at the
    /// same object as Avatar for the base class.
    /// </summary>
    public void SpawnCharacter(MyItem myItem, CharacterAppearance appearance, NavigationController navController, Action callback)
    {
        this.playerSpawnedCallback = callback;

        this.Avatar = myItem;
        this.Item = this.Avatar;
        this.NavigationController = navController;
        CreateAgent();

        if (Avatar != null)
        {
            // Renames the GameObject to the avatar's id, which later log messages use through
            // name.
            name = Avatar.Id.ToString();
        }
        else
        {
            Debug.LogError("null MyItem passed into Player.SpawnCharacter", this);
        }

        PlayerWarningMessages playerMessages = GetComponent<PlayerWarningMessages>();
        if (playerMessages != null)
        {
            playerMessages.PlayerItem = Avatar;
        }
        else
        {
            Debug.LogWarning("Expecting a PlayerWarningMessages component on " + name, this);
        }

        // appearance is dereferenced here, so it must not be null.
        SpawnModel(appearance.ModelId);
    }

    /// <summary>
    /// Sets High texture size before base.OnSpawn runs on the model, then swaps the base class's
    /// sound controller for the player one and finally fires the one-shot spawn callback.
    /// </summary>
    protected override void OnSpawn(GameObject modelObject)
    {
        EquipmentCustomization customizationComponent = modelObject.GetComponent<EquipmentCustomization>();
        if (customizationComponent != null)
        {
            customizationComponent.CompositeTextureSize = CompositeTextureSizeEnum.High;
        }

        base.OnSpawn(modelObject);

        // Puts the model on layer 0, Unity's Default layer.
        this.ModelObject.layer = 0;

        PlayerSounds = GetComponent<PlayerSoundController>();
        // Copies the audio set from the component about to be destroyed, so the replacement plays
        // the same set.
        PlayerSounds.AudioSetId = CharacterSounds.AudioSetId;
        // Unity's Destroy takes effect at the end of the frame, and the next line repoints
        // CharacterSounds at the surviving component.
        Destroy(CharacterSounds);
        CharacterSounds = PlayerSounds; // make this reference point at the same object

        AnimationEventReceiver animationEventReceiver = modelObject.GetComponent<AnimationEventReceiver>();
        if (animationEventReceiver != null)
        {
            animationEventReceiver.SetSoundController(PlayerSounds);
        }

        PlayerWarningMessages playerMessages = GetComponent<PlayerWarningMessages>();
        if (playerMessages != null)
        {
            playerMessages.CharacterSounds = PlayerSounds; // this also references the same object
        }

        // Both observers are removed in RemoveModelObservers.
        Avatar.PlayerAudioSet.AddObserver(OnPlayerAudioSetChanged);
        Avatar.Scale.AddObserver(OnModelScaleChanged);

        if (this.playerSpawnedCallback != null)
        {
            this.playerSpawnedCallback();
            this.playerSpawnedCallback = null;
        }
    }

    /// <summary>
    /// Calls the base first, then removes the two observers added in OnSpawn.
    /// </summary>
    protected override void RemoveModelObservers()
    {
        base.RemoveModelObservers();

        this.Avatar.PlayerAudioSet.RemoveObserver(this.OnPlayerAudioSetChanged);
        this.Avatar.Scale.RemoveObserver(this.OnModelScaleChanged);
    }

    /// <summary>
    /// Converts the item's scale value to a Vector3 and applies it to the model.
    /// </summary>
    void OnModelScaleChanged(Item item)
    {
        SetModelScale(item.Scale.Value.ToVector3());
    }

    /// <summary>
    /// After the base pickup, raises the carry flag and clears the current target by calling
    /// SetTarget(null, true); the bool test uses Unity's null check on the component.
    /// </summary>
    public override void DoThrowableItemPickup(int modelGuid)
    {
        base.DoThrowableItemPickup(modelGuid);

        SetIsCarryingThrowable(true);

        if (this.PlayerTarget)
        {
            this.PlayerTarget.SetTarget(null, true);
        }
    }

    /// <summary>
    /// Clears the carry flag, then lets the base class play the throw to the given position.
    /// </summary>
    public override void DoThrowableItemThrow(Vector3 targetPos, float duration, int serverTimeStamp)
    {
        SetIsCarryingThrowable(false);
        base.DoThrowableItemThrow(targetPos, duration, serverTimeStamp);
    }

    /// <summary>
    /// An audio set id of 0 means none is selected: it only logs a warning and leaves the current
    /// sounds unchanged. Otherwise it stores the id and asks the definition controller to load that
    /// set.
    /// </summary>
    void OnPlayerAudioSetChanged(MyItem item)
    {
        int newAudioSetId = item.PlayerAudioSet.Value;
        if (newAudioSetId == 0)
        {
            Debug.LogWarning("player " + (item.Text.HasBeenSet ? item.Text.Value : name) + " has a no player audio set selected", this);
        }
        else
        {
            PlayerSounds.PlayerAudioSetId = newAudioSetId;
            AudioSetDefinitionController.Instance.LoadAudioSet(newAudioSetId);
        }
    }

    /// <summary>
    /// Reacts only when the aura's target is this player's item and the spell id is known; it shows
    /// positive combat text and a HUD message with the spell's localized name.
    /// </summary>
    void OnEnterPassiveSpellAura(PassiveSpellCastEventArgs eventArgs)
    {
        if (this.Item.Id == eventArgs.target.Id)
        {
            int id = eventArgs.spellId;
            PassiveSpellDefinition passive = PassiveSpellDefinitionController.Instance.FindById(id);
            if (passive != null)
            {
                string name = Util.GetLocalizedName(passive);

                string combatTextOutput = PriroRex.String("UI_ALLY_AURA", name);
                this.AddCombatText(combatTextOutput, CombatText.Style.Positive, CombatText.Severity.High);

                var notificationTextOutput = PriroRex.String("UI_ALLY_AURA_HUD_MESSAGE", name);
                var messages = GameController.Instance.UIManager.HUD.Messages;

                messages.AddMessage(notificationTextOutput, false, CombatText.Style.Positive);
            }
        }
    }

    /// <summary>
    /// Same filtering as the enter handler, but with the "ended" strings and negative styling.
    /// </summary>
    void OnLeavePassiveSpellAura(PassiveSpellCastEventArgs eventArgs)
    {
        if (this.Item.Id == eventArgs.target.Id)
        {
            int id = eventArgs.spellId;
            PassiveSpellDefinition passive = PassiveSpellDefinitionController.Instance.FindById(id);
            if (passive != null)
            {
                string name = Util.GetLocalizedName(passive);

                string combatTextOutput = PriroRex.String("UI_ALLY_AURA_ENDED", name);
                this.AddCombatText(combatTextOutput, CombatText.Style.Negative, CombatText.Severity.High);

                string notificationTextOutput = PriroRex.String("UI_ALLY_AURA_HUD_MESSAGE_ENDED", name);
                var messages = GameController.Instance.UIManager.HUD.Messages;

                messages.AddMessage(notificationTextOutput, false, CombatText.Style.Negative);
            }
        }
    }

    /// <summary>
    /// Clears the carry flag before the base handler runs.
    /// </summary>
    protected override void OnThrowingNothing()
    {
        SetIsCarryingThrowable(false);
        base.OnThrowingNothing();
    }

    /// <summary>
    /// UpdateMovement runs first, so any move the mover accepts is passed to Avatar.MoveAbsolute
    /// before Avatar.Position and Avatar.Rotation are read for the request.
    /// </summary>
    public void Interact(int targetId, byte targetType)
    {
        UpdateMovement();
        Operations.Interact(targetId, targetType, Avatar.Position, Avatar.Rotation);
    }

    /// <summary>
    /// Turns toward the spot, sends it to the server as a float array, then makes sure at least one
    /// second passes before the next basic attack.
    /// </summary>
    public void ThrowItem(Vector3 desiredWorldPos)
    {
        FaceTarget(desiredWorldPos);
        Operations.ThrowItem(desiredWorldPos.ToFloatArray());
        AttackTimer = Mathf.Max(AttackTimer, 1); //1 second delay on attack when throwing anything
    }

    /// <summary>
    /// No effect when the base animation is not humanoid.
    /// </summary>
    public void SetSpeed(float speed)
    {
        if (this.CharacterAnimation != null)
            this.CharacterAnimation.CurrentSpeed = speed;
    }

    /// <summary>
    /// Steps in order: play the death animation, which calls ShowDeathPanel when done; force
    /// PlayerState idle; clear the target; disable input; hide the HUD; drop any carried item.
    /// </summary>
    protected override void DoOnDeath()
    {
        if (worldGoalsCompleted) // complete really overrules the player dying
        {
            return;
        }

        if (this.CharacterAnimation != null)
        {
            this.CharacterAnimation.Die(ShowDeathPanel);
        }

        // Drops any queued actions by forcing the state machine idle.
        PlayerState.SendEvent(global::PlayerState.Event.Idle); // ensure we have no actions

        this.PlayerTarget.SetTarget(null);
        PlayerInput.enabled = false;

        // turn off hud just as a visual cue to the player
        GameController.Instance.UIManager.HUD.Visible = false;
        SetIsCarryingThrowable(false);
    }

    /// <summary>
    /// Re-enables the input disabled in DoOnDeath; the HUD hidden on death is not shown again here.
    /// </summary>
    protected override void DoOnRevive()
    {
        PlayerInput.enabled = true;
        PlayerSounds.PlayClipForContext(AudioContext.Revive);
    }

    // attack methods
    public override void DoAttack(int attackTimeStamp, int currentTimeStamp)
    {
        // Without a buff bar the modifier stays 1, so the base attack speed is used unchanged.
        float modifier = 1;
        if (GameController.Instance.UIManager.HUD.BuffBar != null)
        {
            modifier = GameController.Instance.UIManager.HUD.BuffBar.GetAttackSpeedModifier();
        }
        else
        {
            Debug.LogWarning("buffbar is null, can't get attack speed modifier", this);
        }
        // Applies the modifier to the hero's base attack interval in milliseconds.
        int finalAttackSpeed = AttributeHelper.ApplyAttributeModifier(BaseAttackSpeedMs, modifier, Photon.MmoDemo.Common.Attribute.AttackSpeedMilliseconds);

        // Subtracts the time already elapsed since the attack's timestamp and floors at zero. With
        // an interval of 1000, an attack stamped 5000 and a current stamp of 5300, 700 ms remain,
        // so the delay is 0.7 s.
        int remainingAttackDelayMs = Math.Max(0, finalAttackSpeed - (currentTimeStamp - attackTimeStamp));
        float timeToWait = remainingAttackDelayMs / 1000f;

        SetAttackDelay(timeToWait);

        // attack towards target if they have one active or if they're targeting an enemy
        if (this.PlayerTarget.HasActiveTarget)
        {
            // With an active target the hero turns to it; otherwise, for bow or gun animation
            // types, a cosmetic projectile is fired straight ahead.
            FaceTarget(this.PlayerTarget.GetTargetActor().transform.position);
        }
        else if (HeroDefinition.WeaponAnimType == Photon.MmoDemo.Common.Weapon.AnimType.Bow
            || HeroDefinition.WeaponAnimType == Photon.MmoDemo.Common.Weapon.AnimType.Gun
            || HeroDefinition.WeaponAnimType == Photon.MmoDemo.Common.Weapon.AnimType.OneHandedGun)
        {
            SpawnDummyProjectile();
        }

        // Notifies the HUD before handing over to the base attack handling.
        GameController.Instance.UIManager.HUD.OnAttack();
        base.DoAttack(attackTimeStamp, currentTimeStamp);
    }

    void SetAttackDelay(float delay)
    {
        // setting to max makes sure that we don't queue up a bunch of attacks when stunned
        this.AttackTimer = Mathf.Max(this.AttackTimer, delay);
    }

    /// <summary>
    /// Turns only around the vertical axis, because the height difference is zeroed before the
    /// direction is taken.
    /// </summary>
    public void FaceTarget(Vector3 target)
    {
        Transform thisTransform = transform;

        Vector3 towardTarget = target - thisTransform.position;
        towardTarget.y = 0;

        Vector3 normalizedTowardTarget = towardTarget.normalized;
        // A target at the same horizontal spot gives a zero vector, and turning is skipped rather
        // than passing that vector to LookRotation.
        if (normalizedTowardTarget.sqrMagnitude == 0)
        {
            return;
        }

        SetTargetRotation(Quaternion.LookRotation(normalizedTowardTarget));
    }

    /// <summary>
    /// Creates a new copy for each call, using the prefab's own rotation; this class never destroys
    /// the copies.
    /// </summary>
    public void SpawnPathingIndicatorAt(Vector3 targetPos)
    {
        if (pathingTargetIndicator == null)
        {
            return;
        }

        GameObject.Instantiate(pathingTargetIndicator, targetPos, pathingTargetIndicator.transform.rotation);
    }

    /// <summary>
    /// Shows the gain between the previous and current experience values; going from 1200 to 1350
    /// shows 150. The first call only marks the value as received.
    /// </summary>
    public void OnExperienceChanged(Item item)
    {
        if (experienceSet)
        {
            int change = Avatar.Experience.Value - Avatar.Experience.LastValue;
            this.AddCombatText(
                PriroRex.String("UI_XpGained", PriroRex.Number(change)),
                CombatText.Style.Information);
        }
        else
        {
            experienceSet = true;
        }
    }

    /// <summary>
    /// Null until a hero definition id resolves, and set back to null when an id is unknown;
    /// DoAttack and SpawnDummyProjectile read it.
    /// </summary>
    HeroDefinition HeroDefinition { get; set; }

    /// <summary>
    /// Looks up the hero definition for the new id and derives the attack interval, attack range
    /// and audio set from it; an unknown id logs an error and leaves the derived values as they
    /// were.
    /// </summary>
    void OnHeroDefinitionIdChanged(MyItem item)
    {
        int newId = item.HeroDefinitionId.Value;
        HeroDefinition = HeroDefinitionController.Instance.FindById(newId);
        if (HeroDefinition == null)
        {
            Debug.LogError("Unknown hero def ID " + newId, this);
        }
        else
        {
            int rarity = 0; // 0 because we're reading base hero stats
            BaseAttackSpeedMs = HeroHelper.GetModifiedAttribute(HeroDefinition, rarity, Photon.MmoDemo.Common.Attribute.AttackSpeedMilliseconds);

            int weaponRange = HeroHelper.GetModifiedAttribute(HeroDefinition, rarity, Photon.MmoDemo.Common.Attribute.WeaponRange);
            float YardsToMeters = weaponRange / 100f; // server uses cm
            // With a WeaponRange of 300: 300 / 100 = 3, × 0.9 = 2.7, and squared 7.29.
            AttackRange = YardsToMeters * UnarmedAttackRangePercent;
            SqrAttackRange = AttackRange * AttackRange;

            // Writes the hero's audio set into the item's PlayerAudioSet value.
            item.PlayerAudioSet.Value = HeroDefinition.AudioSet;
        }
    }

    /// <summary>
    /// Adds to any quantity already queued for the definition; two drops of item 7 with quantities
    /// 3 and 2 leave 5.
    /// </summary>
    void OnLootDropped(LootDroppedEventArgs data)
    {
        if (QueuedLootList.ContainsKey(data.itemDefId))
        {
            QueuedLootList[data.itemDefId] += data.quantity;
        }

        else
        {
            QueuedLootList.Add(data.itemDefId, data.quantity);
        }
    }

    /// <summary>
    /// Registers this player as a Detour crowd agent at the current transform position, then moves
    /// the transform to wherever the crowd reports the agent after one update.
    /// </summary>
    void CreateAgent()
    {
        // With no avatar the lookup uses id 0, and the speed falls back to the game constant
        // unless a definition with that id exists.
        int heroId = 0;
        if (this.Avatar != null)
        {
            heroId = this.Avatar.HeroDefinitionId.Value;
        }
        HeroDefinition def = HeroDefinitionController.Instance.FindById(heroId);
        this.BaseMaxSpeed = Photon.MmoDemo.Common.GameConstants.PlayerMaxSpeed;
        if (def != null) // in offline/test scenes def can be null
        {
            BaseMaxSpeed = def.RunSpeed;
        }

        dtCrowdAgentParams parms = new dtCrowdAgentParams();
        parms.radius = 0.5f;
        parms.height = 2.0f;
        parms.maxAcceleration = 25.0f;
        parms.maxSpeed = this.BaseMaxSpeed;
        // Derived from the radius: the collision query range is 0.5 × 12 = 6 and the path
        // optimisation range is 0.5 × 30 = 15.
        parms.collisionQueryRange = parms.radius * 12.0f;
        parms.pathOptimizationRange = parms.radius * 30.0f;
        parms.updateFlags = 0;
        parms.updateFlags |= 1; // anticipate turns

        dtVector3 pos = cachedTransform.position.ToDtVector3();
        // addAgent returns the index that every later crowd call uses.
        AgentId = NavigationController.Crowd.addAgent(pos, parms);
        NavigationController.Update();

        dtCrowdAgent agent = NavigationController.Crowd.getAgent(AgentId);
        Vector3 adjustedPosition = agent.npos.ToVector3();
        cachedTransform.position = adjustedPosition;

        // Offline there is no server to report movement, so the agent's starting position, current
        // rotation and zero velocity are written into the avatar directly.
        if (GameController.Instance.Offline)
        {
            Avatar.MoveAbsolute(cachedTransform.position.ToFloatArray(), cachedTransform.rotation.ToFloatArray(), Vector3.zero.ToFloatArray());
        }
    }

    /// <summary>
    /// Turns the crowd agent's latest position and velocity into animation speed, facing, transform
    /// position and an avatar move.
    /// </summary>
    void UpdateMovement()
    {
        if (AgentId == INVALID_AGENT_ID)
        {
            Debug.LogWarning("player agent id hasn't been set yet, don't do any movement", this);
            return;
        }

        // Agent ids are indices, so one at or beyond the crowd's agent count cannot be read.
        if (AgentId >= NavigationController.Crowd.getAgentCount())
        {
            Debug.LogError("player agent index " + AgentId + " is larger than the navigation controller's crowd agent count " + NavigationController.Crowd.getAgentCount() + ", it can't move");
            return;
        }

        dtCrowdAgent agent = NavigationController.Crowd.getAgent(AgentId);

        // Update animations
        Vector3 vel = agent.vel.ToVector3();
        float speed = vel.magnitude;

        bool forceMoveSubmit = false;
        if (this.CharacterAnimation != null)
        {
            float oldSpeed = this.CharacterAnimation.CurrentSpeed;
            // A change in animation speed forces submission even when TrySyncMove would not
            // otherwise accept the move.
            forceMoveSubmit = !Mathf.Approximately(oldSpeed, speed);
        }

        Vector3 newPosition = agent.npos.ToVector3();
        Quaternion rotation = cachedTransform.rotation;

        if (mover.TrySyncMove(newPosition, rotation, forceMoveSubmit))
        {
            SetSpeed(speed);
            // make sure to only set target rotation when actually moving, because otherwise when you stand still
            // you immediately spin to face the default direction (positive x?) because of a zero movement vector
            {
                if (!mover.DeltaPosition.Equals(Vector3.zero))
                {
                    Vector3 newMove = mover.SyncedVelocity;
                    newMove.y = 0f;
                    if (newMove != Vector3.zero)
                    {
                        newMove.Normalize();
                        SetTargetRotation(Quaternion.LookRotation(newMove));
                    }
                }
            }

            // The transform follows the synced position rather than the raw agent position.
            cachedTransform.position = mover.SyncedPosition;

            // Sends the synced position and rotation together with the agent's raw velocity; a
            // false result only logs a warning.
            bool moveResult = Avatar.MoveAbsolute(mover.SyncedPosition.ToFloatArray(), mover.SyncedRotation.ToFloatArray(), agent.vel.ToFloatArray());
            if (moveResult == false)
            {
                Debug.LogWarning("Avatar.MoveAbsolute returned false for position " + mover.SyncedPosition + " (is it outside the world?)", this);
            }
        }
    }

    /// <summary>
    /// Restarts easing from the current rotation, so a call made mid-turn begins the new turn from
    /// the partly turned pose.
    /// </summary>
    public void SetTargetRotation(Quaternion targetRotation)
    {
        StartRotation = cachedTransform.rotation;
        TargetRotation = targetRotation;
        RotationTimer = 0f;
    }

    public void PlayErrorSound(ReturnCode returnCode)
    {
        if (!ModelSpawned) // no model, so don't worry about leaking memory for SFX implementation details
        {
            return;
        }

        // Uncooperative and HitTargetCapacity play nothing; any code without its own case plays
        // the generic CantDo sound.
        switch (returnCode)
        {
            case ReturnCode.Uncooperative:
            case ReturnCode.HitTargetCapacity:
                break;

            case ReturnCode.MustBeConscious:
                PlayerSounds.PlayClipForContext(AudioContext.CantCast);
                break;

            case ReturnCode.InventoryFull:
                PlayerSounds.PlayClipForContext(AudioContext.InventoryFull);
                break;

            case ReturnCode.NotEnoughCurrency:
                PlayerSounds.PlayClipForContext(AudioContext.InsufficientCurrency);
                break;

            case ReturnCode.NotEnoughPremiumCurrency:
                PlayerSounds.PlayClipForContext(AudioContext.InsufficientPremiumCurrency);
                break;

            default:
                PlayerSounds.PlayClipForContext(AudioContext.CantDo);
                break;
        }
    }

    // This is a mouse press delegate. Someday, when we have a mouse cursor, the position of which decides how a player is to interact, we should only use this for click targeting
    public void OnActionButtonPressed()
    {
        // Promotes the auto target to the active target before reading it.
        this.PlayerTarget.SetActiveTargetFromAutoTarget();
        Actor targetActor = this.PlayerTarget.GetTargetActor();
        if (targetActor == null)
        {
            TryBasicAttack();
            return;
        }

        // A target whose Interactable flag is unset or false is treated as no target, so the press
        // becomes a basic attack.
        if (!targetActor.Item.Interactable.HasBeenSet || targetActor.Item.Interactable.Value == false)
        {
            TryBasicAttack();
            return;
        }

        // this code does interaction against friendlies, since we can't do a (potentially expensive) check on every player tap
        if (targetActor.Item.Friendly)
        {
            // The default range constant is already squared; a custom InteractionRange is squared
            // here, so a range of 4 is compared against 16.
            float range = Photon.MmoDemo.Common.GameConstants.SqrFriendlyNpcInteractionRange;
            if (targetActor.Item.InteractionRange.HasBeenSet && targetActor.Item.InteractionRange.Value > 0)
            {
                range = targetActor.Item.InteractionRange.Value * targetActor.Item.InteractionRange.Value;
            }

            Vector3 targetPosition = targetActor.transform.position;
            // Within range the hero faces the friendly target and interacts; out of range the
            // press falls back to a basic attack.
            if (Util.IsWithinRangeSquared(cachedTransform.position, targetPosition, range))
            {
                FaceTarget(targetPosition);
                Interact(targetActor.Item.Id, targetActor.Item.Type);
            }
            else
            {
                TryBasicAttack();
            }

        }

        else // enemy, check for auto attack
        {
            TryBasicAttack();
        }
    }

    /// <summary>
    /// Outside a dungeon, presses do nothing. While carrying an item it throws instead of
    /// attacking: 10 units straight ahead with no target, or at the target only within the squared
    /// throw range, since IsCarryingItem is still true on that path. Otherwise it requests a basic
    /// attack once AttackTimer has reached zero.
    /// </summary>
    void TryBasicAttack()
    {
        if (!GameController.IsInDungeon) // no player combat outside of a dungeon
        {
            return;
        }

        if (IsCarryingItem())
        {
            Actor targetActor = this.PlayerTarget.GetTargetActor();
            if (targetActor == null)
            {
                // A point 10 units along the player's forward direction.
                Vector3 desiredWorldPos = cachedTransform.position + (cachedTransform.forward * 10);
                ThrowItem(desiredWorldPos);
            }
            else
            {
                Vector3 targetPosition = targetActor.transform.position;

                float range = IsCarryingItem() ? Photon.MmoDemo.Common.GameConstants.SqrThrowRange : SqrAttackRange;

                if (Util.IsWithinRangeSquared(cachedTransform.position, targetPosition, range))
                {
                    ThrowItem(targetActor.transform.position);
                }
            }
        }
        else
        {
            if (AttackTimer > 0) // still can't attack
            {
                return;
            }
            Operations.BasicAttack();
        }
    }

    void SpawnDummyProjectile()
    {
        // A hero without a main-hand weapon, or whose main-hand equippable is not a Weapon, logs a
        // warning and fires nothing.
        Weapon mainHand = HeroDefinition.Equippables.GetValueOrDefault(EquipmentSlot.MainHand) as Weapon;
        if (mainHand == null)
        {
            Debug.LogWarning("hero " + HeroDefinition + " doesn't have a main hand weapon?");
            return;
        }

        if (projectileDummyTarget == null)
        {
            projectileDummyTarget = new GameObject("dummy projectile target");
        }

        int currentRarity = 0;
        int playerRange = HeroHelper.GetModifiedAttribute(HeroDefinition, currentRarity, Photon.MmoDemo.Common.Attribute.WeaponRange);
        // A range of 1 or less is replaced with 2000, giving a 20-unit flight.
        if (playerRange <= 1) // default actor range
        {
            playerRange = 2000;
        }

        float yardsToMeters = playerRange / 100f;

        // Places the shared dummy target straight ahead at that distance, for example 20 units for
        // a range of 2000.
        projectileDummyTarget.transform.position = cachedTransform.position + (cachedTransform.forward * yardsToMeters);

        int swingTimeMs = Photon.MmoDemo.Common.GameConstants.SwingTimeMs;
        // Delays the spawn by the swing time converted to seconds.
        StartCoroutine(DummyProjectile(gameObject, projectileDummyTarget, mainHand.ProjectileModel, mainHand.ProjectileSpeed, swingTimeMs / 1000f));
    }

    /// <summary>
    /// Waits the given delay and then spawns the projectile model; a model id of 0 ends after the
    /// wait without spawning anything.
    /// </summary>
    static IEnumerator DummyProjectile(GameObject source, GameObject target, int modelId, float speed, float delay)
    {
        yield return new WaitForSeconds(delay); // to line it up with the animation jump point (jump point actually wasn't that good anyway)
        if (modelId == 0)
        {
            yield break;
        }

        // The delegates read the source transform when they are called, not when they are created.
        Func<Vector3> getPosFunc = () => { return source.transform.position; };
        Func<Quaternion> getRotFunc = () => { return source.transform.rotation; };

        PrefabSpawner.SpawnById(modelId, delegate (GameObject projectile)
        {
            if (projectile == null)
            {
                Debug.LogWarning("Failed to spawn projectile prefab");
                return;
            }

            // Parents the projectile to the source with zero local offset and rotation, then gives
            // its EffectComplex the target and speed. Because the target is the shared dummy
            // object, a later shot moves it.
            projectile.transform.parent = source.transform;
            projectile.transform.localPosition = Vector3.zero;
            projectile.transform.localRotation = Quaternion.identity;

            EffectComplex complex = projectile.GetComponent<EffectComplex>();
            if (complex != null)
            {
                complex.AttachTo(source, false);
                complex.SetTarget(target, speed);
            }
            else
            {
                Debug.LogWarning("No EffectComplex component found on projectile " + projectile.name, projectile);
            }
        }, getPosFunc, getRotFunc);
    }

    /// <summary>
    /// Steps in order: a null definition throws; a stun shows an error; a carried item is thrown
    /// (ahead or at the current target, with no range check) instead of casting; a targeted spell
    /// first picks an auto target and turns toward it; then the request is sent, even if no target
    /// was found.
    /// </summary>
    public void CastSpell(Photon.MmoDemo.Common.SpellDefinition spellDefinition)
    {
        if (spellDefinition == null)
        {
            throw new ArgumentNullException("spellDefinition");
        }

        if (stunned)
        {
            GameController.Instance.UIManager.HUD.Errors.AddMessage(PriroRex.String("UI_Stunned"), true, CombatText.Style.Negative);
            return;
        }

        if (IsCarryingItem())
        {
            Actor targetActor = this.PlayerTarget.GetTargetActor();
            if (targetActor == null)
            {
                Vector3 desiredWorldPos = cachedTransform.position + (cachedTransform.forward * 10);
                ThrowItem(desiredWorldPos);
            }
            else
            {
                ThrowItem(targetActor.transform.position);
            }
            return;
        }

        if (DoesSpellRequireTarget(spellDefinition))
        {
            if (!this.PlayerTarget.HasActiveTarget)
            {
                this.PlayerTarget.SetActiveTargetFromAutoTarget();
            }

            Actor targetActor = this.PlayerTarget.GetTargetActor();
            if (targetActor != null)
            {
                FaceTarget(targetActor.transform.position);
                if (targetActor.Item.Friendly)
                {
                    Debug.LogWarning("trying to cast a spell on a friendly target", this);
                }
            }
        }

        Operations.InvokeSpell(spellDefinition.Id);
    }

    /// <summary>
    /// Only the TargetedPlayer and TargetedEnemy spell types need a target.
    /// </summary>
    static bool DoesSpellRequireTarget(SpellDefinition spellDef)
    {
        return spellDef.Type == SpellType.TargetedPlayer ||
               spellDef.Type == SpellType.TargetedEnemy;
    }

    protected override void OnEquipmentChanged(Item item)
    {
        base.OnEquipmentChanged(item);
    }

    public bool IsCarryingItem()
    {
        return isCarryingThrowable;
    }

    void SetIsCarryingThrowable(bool isCarryingThrowable)
    {
        this.isCarryingThrowable = isCarryingThrowable;
    }

    /// <summary>
    /// Only the return code is used, to choose an error sound; the error text is not shown here.
    /// </summary>
    void OnUserError(string error, ReturnCode returnCode)
    {
        PlayErrorSound(returnCode);
    }

    void OnWorldGoalsCompleted(WorldGoalsCompleteData data)
    {
        this.worldGoalsCompleted = true; // just setting this and we don't let followup server events (like death!) change the outcome.
    }

    void OnPlayerDied()
    {
        GameController game = GameController.Instance;
        // Forwards the death to the player component registered on GameController.
        game.PlayerComponent.OnDeath();

        // clear any aggro actors that were going to auto attack the player
        game.CombatModeController.ClearAggro();
    }

    /// <summary>
    /// Called when the death animation finishes. It does nothing while a dungeon completion panel
    /// is on top, and otherwise pushes an exclusive DeathPanel with its countdown unless one is
    /// already showing.
    /// </summary>
    void ShowDeathPanel()
    {
        GameController game = GameController.Instance;

        NGPanel menu = game.UIManager.PeekMenu();
        if (menu is DungeonCompletionPanel) // don't do additional completion logic if we haven't clicked to remove it yet
        {
            return;
        }

        if (!(menu is DeathPanel)) // don't push a second death panel
        {
            DeathPanel death = game.UIManager.PushMenu<DeathPanel>(exclusive: true);
            death.BeginCountDown();
        }
    }

    IEnumerator CoKnockback(float duration, Vector3 velocity)
    {
        yield break;
    }

    /// <summary>
    /// Stops the agent by zeroing its max speed and raises the stun flag; both are undone only
    /// through ClearCausata.
    /// </summary>
    public void OnStun()
    {
        dtCrowdAgent agent = NavigationController.Crowd.getAgent(AgentId);
        agent.@params.maxSpeed = 0f;

        stunned = true;
    }

    public void OnKnockback(float distance, float durationSeconds, Vector3 sourcePosition)
    {
    }

    // makes the player go directly to a location
    public void OnReposition(Vector3 sourcePosition)
    {
        // make sure the server knows we've moved
        Avatar.MoveAbsolute(sourcePosition.ToFloatArray(), mover.SyncedRotation.ToFloatArray(), new float[] { 0, 0, 0 });

        // The same Detour position is given both as the move target and as the agent's reset
        // position.
        dtVector3 dtDestination = sourcePosition.ToDtVector3();
        NavigationController.RequestMoveTarget(AgentId, dtDestination);
        NavigationController.Crowd.ResetAgent(AgentId, dtDestination);
    }

    /// <summary>
    /// Stuns like OnStun, then slides the player for distance / speed seconds; 6 units at 12 per
    /// second lasts 0.5 s. The velocity points from the player toward sourcePosition.
    /// </summary>
    public void OnPull(float distance, float speed, Vector3 sourcePosition)
    {
        dtCrowdAgent agent = NavigationController.Crowd.getAgent(AgentId);
        agent.@params.maxSpeed = 0f;

        stunned = true;

        float durationSeconds = distance / speed;
        Vector3 awayFromSource = (sourcePosition - cachedTransform.position).normalized;
        Vector3 velocity = awayFromSource * speed;

        StartCoroutine(CoPull(durationSeconds, velocity));
    }

    /// <summary>
    /// Each frame it offsets the agent's position by velocity × deltaTime and forces a sync. Only
    /// when the mover accepts the move does it write the transform, the avatar and the agent's
    /// npos. The stun and zero max speed stay in place after the loop ends.
    /// </summary>
    IEnumerator CoPull(float duration, Vector3 velocity)
    {
        dtCrowdAgent agent = NavigationController.Crowd.getAgent(AgentId);
        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;

            Vector3 position = agent.npos.ToVector3();
            Quaternion rotation = cachedTransform.rotation;

            position += velocity * Time.deltaTime;

            if (mover.TrySyncMove(position, rotation, true))
            {
                cachedTransform.position = mover.SyncedPosition;
                Avatar.MoveAbsolute(mover.SyncedPosition.ToFloatArray(), mover.SyncedRotation.ToFloatArray(), agent.vel.ToFloatArray());

                agent.npos = position.ToDtVector3();
            }

            // Any value that is not a yield instruction, false included, waits one frame like
            // null.
            yield return false;
        }
    }

    /// <summary>
    /// Writes straight into the crowd agent's parameters and overrides any stun or pull speed.
    /// </summary>
    public void SetMaxSpeedAbsolute(float maxSpeed)
    {
        dtCrowdAgent agent = NavigationController.Crowd.getAgent(AgentId);
        agent.@params.maxSpeed = maxSpeed;
    }

    public void SetMaxSpeedMultiplier(float multiplier)
    {
        // Always scales the base speed, so repeated calls do not compound; a base of 6 with 0.5
        // gives 3 each time.
        SetMaxSpeedAbsolute(this.BaseMaxSpeed * multiplier);
    }

    public void RestoreBaseMaxSpeed()
    {
        SetMaxSpeedAbsolute(this.BaseMaxSpeed);
    }

    /// <summary>
    /// Undoes OnStun and OnPull by restoring the base max speed and clearing the stun flag.
    /// </summary>
    public void ClearCausata()
    {
        RestoreBaseMaxSpeed();
        stunned = false;
    }
}
