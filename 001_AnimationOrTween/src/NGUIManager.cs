/*
 * Manages the scene's camera-attached menus. It keeps a registry that maps each panel type to a
 * prefab and to one instance, created on first request, plus a stack of open panels. PushMenu
 * either hides the previous top panel or overlays it, and PopMenu restores it. Non-exclusive
 * pushes leave the panel below visible: the new panel moves nearer in Z and its NGUI depths rise
 * above the whole stack, while a parallel stack records which pushes did this. The HUD and
 * achievement popup are built only after Start's world-data subscription fires, and Update sends
 * the Escape/back key through a fixed priority of checks. The class also wraps the message box,
 * wait spinner, progress panel, transition-driven show/hide and the achievement popup's slide-in,
 * hold and slide-out sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

#pragma warning disable 109

public sealed class NGUIManager
    : MonoBehaviour
{
    // Increase these numbers to increase the relative offset from the top or sides.
    // Offsets are given as a fraction of the camera size.
    private const float horizontalRelativeOffset = 0;
    private const float topVerticalRelativeOffset = 0.13f;
    /// <summary>
    /// Duration passed to both MoveIn and MoveOut of the achievement popup; the hold between the
    /// two moves is achievementPopupDuration.
    /// </summary>
    private const float moveTweenTime = 0.3f;

    #region Editor Exposed Fields

    /// <summary>
    /// Instantiated in Awake as a child of this object to provide IconFactory.
    /// </summary>
    [SerializeField]
    private GameObject ngIconFactoryPrefab;

    /// <summary>
    /// Parent for every panel built by InstantiateAndAttachPanelPrefab, so all registered menus and
    /// the HUD live under it.
    /// </summary>
    [SerializeField]
    private GameObject cameraObject;

    /// <summary>
    /// Used only by the ProgressIndicator getter, which instantiates it on demand.
    /// </summary>
    [SerializeField]
    private GameObject ProgressPanelPrefab;

    /// <summary>
    /// Used only by the HeroPreviewer getter the first time it is read.
    /// </summary>
    [SerializeField]
    private GameObject HeroPreviewerPrefab;

    /// <summary>
    /// Instantiated in InstantiateMenus once world data has arrived.
    /// </summary>
    [SerializeField]
    private GameObject HUDPanelPrefab;

    /// <summary>
    /// This prefab field and those below it, down to EventSpecificInfoPanel, are read only in
    /// Awake, where each is registered against its panel type; a field left empty makes the first
    /// creation request for that type throw ArgumentNullException.
    /// </summary>
    [SerializeField]
    private GameObject DungeonCompletionPanelPrefab;

    [SerializeField]
    private GameObject DifficultyCompletedPanelPrefab;

    [SerializeField]
    private GameObject MessageBoxPrefab;
    [SerializeField]
    private GameObject SummoningCrystalPopupPrefab;
    [SerializeField]
    private GameObject OptionsPanelPrefab;
    [SerializeField]
    private GameObject DeathPanelPrefab;
    [SerializeField]
    private GameObject GameMenuPanelPrefab;
    [SerializeField]
    private GameObject DialogueInteractionPanelPrefab;
    [SerializeField]
    private GameObject ConnectionPanelPrefab;
    [SerializeField]
    private GameObject EventPrizesPanelPrefab;
    [SerializeField]
    private GameObject BankPanelPrefab;
    [SerializeField]
    private GameObject InboxPanelPrefab;
    [SerializeField]
    private GameObject CreateGuildPanelPrefab;
    [SerializeField]
    private GameObject SearchGuildsPanelPrefab;
    [SerializeField]
    private GameObject GuildPanelPrefab;
    [SerializeField]
    private GameObject LogInBonusPanelPrefab;
    [SerializeField]
    private GameObject GachaPullVisualizerHUDPanelPrefab;
    [SerializeField]
    private GameObject SummonHeroesPanelPrefab;
    [SerializeField]
    private GameObject PurchaseCrystalsPanelPrefab;
    [SerializeField]
    private GameObject SocialFriendsPanelPrefab;
    [SerializeField]
    private GameObject LeaderboardPanelPrefab;
    [SerializeField]
    private GameObject SkillInfoPopupPanelPrefab;
    [SerializeField]
    private GameObject ItemsPurchasedPopupPanelPrefab;
    [SerializeField]
    private GameObject FacebookUpgradePanelPrefab;
    [SerializeField]
    private GameObject WaitSpinnerPanelPrefab;
    [SerializeField]
    private GameObject TutorialInputBlockerPrefab;
    [SerializeField]
    private GameObject SelectNamePanelPrefab;
    [SerializeField]
    private GameObject CreditsPrefab;
    [SerializeField]
    private GameObject AchievementsPanelPrefab;
    [SerializeField]
    private GameObject HeroDeckTeamPanelPrefab;
    [SerializeField]
    private GameObject MapPanelPrefab;
    [SerializeField]
    private GameObject TooManyHeroesPanel;
    [SerializeField]
    private GameObject HeroCardPanel;
    [SerializeField]
    private GameObject ItemLossInfoPopupPanel;
    [SerializeField]
    private GameObject TutorialFullscreenPopup;
    [SerializeField]
    private GameObject DungeonCompleteRewardsPanel;
    [SerializeField]
    private GameObject NotificationWindow;

    [SerializeField]
    private GameObject EventInfoHelpPanel;

    [SerializeField]
    private GameObject EventSpecificInfoPanel;
    /// <summary>
    /// InstantiateMenus clones this prefab's game object once, under this manager, to build
    /// AchievementPopup.
    /// </summary>
    public PopupDialogueBox AchievementPopupPrefab;
    #endregion

    /// <summary>
    /// Backing field for DisableAndroidBackButton; OnBackButtonPressed reads it in both the
    /// open-menu and empty-stack branches, after the checks that come before it there.
    /// </summary>
    private bool disableAndroidBackButton;

    /// <summary>
    /// Registry entry pairing a panel prefab with the one instance built from it. Instance starts
    /// null and is filled by GetOrCreateMenuInstance; since Unity compares a destroyed object equal
    /// to null, a destroyed instance is rebuilt on the next request.
    /// </summary>
    private class InstantiableMenu
    {
        public GameObject Prefab;
        public NGPanel Instance;
    }

    /// <summary>
    /// Start sets it to Disconnected or WaitingForWorldInfo, and OnWorldDataSet moves it on to
    /// InTown or InDungeon; InstantiateMenus refuses to run in Disconnected.
    /// </summary>
    private MenuState currentMenuState;
    /// <summary>
    /// Open panels, most recent push on top; entries can be null, which PopMenu logs and discards.
    /// </summary>
    private Stack<NGPanel> menuStack = new Stack<NGPanel>();
    /// <summary>
    /// Kept in step with menuStack, one flag per panel; true marks a non-exclusive push whose Z
    /// offset PopMenu has to undo.
    /// </summary>
    private Stack<bool> menuOffsetStack = new Stack<bool>();
    public event Action<WaitForServer.ServerTransactionType> ServerUpdateReceived;
    /// <summary>
    /// Running Z position for non-exclusive panels: it falls by 150 on each such push and rises
    /// back on each matching pop, never above 0.
    /// </summary>
    private int currentOffsetZ = 0;
    public event Action<NGPanel> OnPanelPushed;
    public event Action MenuStackIsEmpty;

    /// <summary>
    /// Replaced wholesale in Awake; before that the empty dictionary makes every lookup throw
    /// ArgumentException.
    /// </summary>
    private Dictionary<System.Type, InstantiableMenu> MenuPrefabs = new Dictionary<Type, InstantiableMenu>();
    /// the amount of z to offset each new panel added to the Z axis. This
    /// prevents UIButtons from the previous screen still being active.
    private readonly int offsetIncrimentZ = -150;

    /// <summary>
    /// Filled lazily by the HeroPreviewer getter.
    /// </summary>
    private HeroPreviewer heroPreviewer;

    /// <summary>
    /// Set in OnApplicationQuit; from then on the lazy getters return null instead of instantiating
    /// objects during shutdown.
    /// </summary>
    private bool isQuitting;

    // flag set to true to permanently disable the android back button on this screen
    public bool DisableAndroidBackButton
    {
        get { return disableAndroidBackButton; }
        set
        {
            disableAndroidBackButton = value;
        }
    }

    public IconFactory IconFactory { get; private set; }

    public UICamera nguiCamera { get; private set; }

    /// <summary>
    /// Reading this creates the spinner if needed and, as a side effect, hides a spinner that is
    /// still shown after it stopped waiting, so what is on screen agrees with the returned value.
    /// </summary>
    public bool WaitSpinnerIsActive
    {
        get
        {
            WaitSpinner spinner = GetOrCreateMenuInstance<WaitSpinner>();

            if (!spinner.CurrentlyWaiting && spinner.Visible)
                spinner.Visible = false;

            return spinner.CurrentlyWaiting;
        }
    }

    /// <summary>
    /// Same creation and hide-if-stale step as WaitSpinnerIsActive, then returns the spinner's
    /// stored reason.
    /// </summary>
    public WaitSpinnerReason CurrentWaitSpinnerReason
    {
        get
        {
            WaitSpinner spinner = GetOrCreateMenuInstance<WaitSpinner>();

            if (!spinner.CurrentlyWaiting && spinner.Visible)
                spinner.Visible = false;

            return spinner.WaitReason;
        }
    }

    public bool MenuActive
    {
        get
        {
            return (this.menuStack.Count > 0);
        }
    }

    /// <summary>
    /// Reads the static MessageBox.current rather than the registry or the menu stack, so it
    /// reflects any box shown through PushMessage.
    /// </summary>
    public bool MessageBoxActive
    {
        get
        {
            return MessageBox.current != null && MessageBox.current.Visible;
        }
    }

    public HUD HUD { get; private set; }

    public PopupDialogueBox AchievementPopup { get; private set; }

    /// <summary>
    /// Creating the panel on first access also pauses game input, and HideProgressIndicator undoes
    /// both; the getter returns whatever ProgressPanel.Instance holds after instantiation.
    /// </summary>
    public ProgressPanel ProgressIndicator
    {
        get
        {
            if (ProgressPanel.Instance == null)
            {
                GameController.Instance.InputController.SetPaused(true);

                // Unparented and marked DontDestroyOnLoad, so it survives scene changes until
                // HideProgressIndicator destroys it.
                var ngprog = Instantiate(ProgressPanelPrefab) as GameObject;
                DontDestroyOnLoad(ngprog);
            }
            return ProgressPanel.Instance;
        }
    }

    public HeroPreviewer HeroPreviewer
    {
        get
        {
            if (this.heroPreviewer == null)
            {
                if (this.isQuitting)
                {
                    return null;
                }

                // Created unparented, unlike the menus, and not registered in MenuPrefabs.
                GameObject g = (GameObject)Instantiate(HeroPreviewerPrefab);
                this.heroPreviewer = g.GetComponent<HeroPreviewer>();
            }
            return this.heroPreviewer;
        }
    }

    /// <summary>
    /// Relays a server transaction notice to ServerUpdateReceived subscribers; with none attached
    /// it does nothing.
    /// </summary>
    public void OnServerUpdateReceived(WaitForServer.ServerTransactionType serverTransitionType)
    {
        if (this.ServerUpdateReceived != null)
        {
            this.ServerUpdateReceived(serverTransitionType);
        }
    }

    /// <summary>
    /// Tolerates null because menuStack can hold null entries.
    /// </summary>
    private void SetMenuVisible(NGPanel panel, bool visible)
    {
        if (panel == null) { return; }
        panel.Visible = visible;
    }

    /// <summary>
    /// Returns null only while quitting; otherwise the registered instance, created on first use,
    /// is pushed and returned, and it is returned even when the private overload declines to push
    /// it.
    /// </summary>
    public T PushMenu<T>(bool exclusive = true) where T : NGPanel
    {
        var instance = GetOrCreateMenuInstance<T>();
        if (instance == null)
        {
            return null;
        }

        PushMenu(instance, exclusive);
        return instance;
    }

    /// <summary>
    /// Exclusive pushes hide the current top panel, or on an empty stack the HUD, after the HUD is
    /// told an exclusive menu opened. Non-exclusive pushes leave what is below visible, so the new
    /// panel is moved 150 units nearer in Z and its depths are raised above every stacked panel.
    /// The offset flag is pushed together with the panel so that PopMenu can pair them.
    /// </summary>
    private void PushMenu(NGPanel panel, bool exclusive = true)
    {
        if (this.menuStack.Count > 0)
        {
            // only 1 gacha panel should be in the menu stack
            if (panel is GachaPullVisualizerHUD)
            {
                foreach (NGPanel p in this.menuStack)
                {
                    if (p is GachaPullVisualizerHUD)
                    {
                        Debug.LogWarning("Tried to push more than 1 of panel: " + panel.GetType().ToString());
                        return;
                    }
                }
            }

            if (exclusive)
            {
                // Hidden rather than popped, so PopMenu can show it again later.
                SetMenuVisible(this.menuStack.Peek(), false);
            }
        }
        else if (this.HUD != null)
        {
            // Only the first push onto an empty stack touches the HUD; before InstantiateMenus has
            // run, HUD is null and this whole branch, including the multi-touch switch, is
            // skipped.
            if (exclusive)
            {
                HUD.OnExclusiveMenuOpened();
                HUD.gameObject.SetActive(false);
            }

            // must disable for ship builder to work..
            this.nguiCamera.allowMultiTouch = false;
        }
        // The panel is pushed before the depth pass runs, so that pass sees it in the stack and
        // has to skip it.
        this.menuStack.Push(panel);
        this.menuOffsetStack.Push(!exclusive);

        SetMenuVisible(panel, true);

        if (!exclusive)
        {
            // Example: from 0, two non-exclusive pushes place panels at Z -150 and then -300; an
            // exclusive push between them leaves the running value unchanged.
            SetPanelZOffset(panel, currentOffsetZ += offsetIncrimentZ);

            FixPanelDepths(panel);
        }
        // Subscribers receive the panel after it is visible and positioned.
        if (this.OnPanelPushed != null)
        {
            this.OnPanelPushed(panel);
        }
    }

    /// <summary>
    /// Only the local Z changes; X and Y are kept.
    /// </summary>
    private void SetPanelZOffset(NGPanel panel, int posZ)
    {
        var pos = panel.gameObject.transform.localPosition;
        panel.gameObject.transform.localPosition = new Vector3(pos.x, pos.y, posZ);
    }

    /// <summary>
    /// Takes the UIPanel on the new panel's own object as the reference depth and compares it with
    /// the highest depth of any UIPanel, active or not, under every other stacked panel. If the
    /// reference is not strictly above, it becomes that maximum plus one, and every other UIPanel
    /// under the new panel moves by the same amount, which keeps their relative order. Example:
    /// covered depths 3 and 7, new root at 5 with a child at 6, giving root 8, offset 3 and child
    /// 9.
    /// </summary>
    private void FixPanelDepths(NGPanel topNgPanel)
    {
        // Adjust the depth of the given panel if necessary to be above all of the other panels in
        // the menu stack.

        UIPanel newPanel = topNgPanel.GetComponent<UIPanel>();
        if (newPanel == null)
        {
            Debug.LogWarning("FixPanelDepths: NGPanel " + topNgPanel.name + " (" + topNgPanel.GetType() + "" +
                        ") should likely have an assigned UIPanel for proper depth sorting, can't assign it in FixPanelDepths", topNgPanel);
            return;
        }

        // With no covered UIPanels this stays at int.MinValue, and the comparison below then
        // leaves any ordinary depth unchanged.
        int maxCoveredPanelDepth = int.MinValue;
        int timesInMenuStack = 0;
        foreach (NGPanel coveredPanel in this.menuStack)
        {
            if (coveredPanel == null)
            {
                continue;
            }

            // The new panel is already on the stack, so finding it a second time means it was also
            // stacked earlier; that case is only logged.
            if (coveredPanel == topNgPanel)
            {
                ++timesInMenuStack;

                if (timesInMenuStack > 1)
                {
                    Debug.LogWarning("Found the NGPanel we're adding to the menu stack (" +
                                topNgPanel.name + ", " + topNgPanel.GetType() + ") but it's already in the menu stack at a lower position?", coveredPanel);
                }
                continue;
            }
            
            // Inactive children count too, so nested panels of covered menus raise the maximum as
            // well.
            var uiPanels = coveredPanel.GetComponentsInChildren<UIPanel>(/* includeInactive */ true);
            if (uiPanels.Length == 0)
            {
                Debug.LogWarning("FixPanelDepths: NGPanel " + coveredPanel.name + " (" + coveredPanel.GetType() + "" +
                            ") should likely have an assigned UIPanel for proper depth sorting", coveredPanel);
                continue;
            }
            foreach (UIPanel uiPanel in uiPanels)
            {
                maxCoveredPanelDepth = Mathf.Max(maxCoveredPanelDepth, uiPanel.depth);
            }
        }

        if (newPanel.depth <= maxCoveredPanelDepth)
        {
            int newDepth = maxCoveredPanelDepth + 1;
            int depthOffset = newDepth - newPanel.depth;
            newPanel.depth = newDepth;

            // push all child panels to be above the newDepth
            UIPanel[] uiPanels = topNgPanel.GetComponentsInChildren<UIPanel>(/* includeInactive */ true);
            // GetComponentsInChildren also returns the root's own UIPanel, which has already been
            // set, hence the skip.
            foreach (UIPanel uiPanel in uiPanels)
            {
                if (uiPanel == newPanel)
                {
                    continue;
                }
                uiPanel.depth += depthOffset;
            }
        }
    }

    /// <summary>
    /// Hides and returns the top panel, then either shows the new top again or, if the stack is now
    /// empty and a HUD exists, restores the HUD and multi-touch and raises MenuStackIsEmpty. On an
    /// empty stack it only logs, re-enables HUD input and returns null. A null entry is discarded
    /// after its offset flag is popped, without undoing any Z offset.
    /// </summary>
    public NGPanel PopMenu()
    {
        if (this.menuStack.Count == 0)
        {
            Debug.LogWarning("tried to pop a menu when the menu stack is empty?", this);
            if (this.HUD != null)
            {
                this.HUD.SetInputEnabled(true);
            }

            return null;
        }

        NGPanel panel = this.menuStack.Pop();
        bool hadOffset = this.menuOffsetStack.Pop();
        if (panel == null)
        {
            Debug.LogWarning("popped a null menu off the menu stack", this);
            if (this.menuStack.Count == 0 && this.HUD != null)
            {
                this.HUD.SetInputEnabled(true);
            }

            return null;
        }

        SetMenuVisible(panel, false);

        // The pop reverses the push offset only for panels that received one, and the clamp keeps
        // the running offset from going above zero. Example: one non-exclusive push gives -150,
        // and its pop gives 0.
        if (hadOffset)
        {
            currentOffsetZ = Mathf.Min(0, currentOffsetZ -= offsetIncrimentZ);
        }

        // The panel below is shown again whether or not an exclusive push had hidden it.
        if (this.menuStack.Count > 0)
        {
            // must disable for ship builder to work..
            this.nguiCamera.allowMultiTouch = false;

            SetMenuVisible(this.menuStack.Peek(), true);
        }
        else if (this.HUD != null)
        {
            this.HUD.gameObject.SetActive(true);

            // Multi-touch is off while any menu is stacked and comes back on only when the stack
            // empties with a HUD present.
            this.nguiCamera.allowMultiTouch = true;

            if (this.MenuStackIsEmpty != null)
            {
                MenuStackIsEmpty();
            }
        }

        return panel;
    }

    /// <summary>
    /// Returns null instead of throwing on an empty stack, which lets OnBackButtonPressed test the
    /// top panel's type directly.
    /// </summary>
    public NGPanel PeekMenu()
    {
        if ((menuStack != null) && (menuStack.Count > 0))
        {
            return (NGPanel)this.menuStack.Peek();
        }

        return null;
    }

    /// <summary>
    /// Throws ArgumentException for a type not registered in Awake and returns null while quitting;
    /// otherwise it builds the instance once under cameraObject and reuses it on later calls.
    /// </summary>
    public T GetOrCreateMenuInstance<T>()
        where T : NGPanel
    {
        if (this.isQuitting)
        {
            return null;
        }

        InstantiableMenu prefab;
        if (!this.MenuPrefabs.TryGetValue(typeof(T), out prefab))
        {
            throw new System.ArgumentException("menu panel of type " +
                                               typeof(T) +
                                               " is not registered with the menu prefabs");
        }

        if (prefab.Instance == null)
        {
            prefab.Instance = InstantiateAndAttachPanelPrefab<T>(prefab.Prefab);
        }

        // The cast holds for registry entries because InstantiateAndAttachPanelPrefab<T> produced
        // a T for this same key.
        return (T)prefab.Instance;
    }

    /// <summary>
    /// Same lookup as GetOrCreateMenuInstance but never instantiates, so it yields null for a panel
    /// that was never created.
    /// </summary>
    private T GetMenuInstance<T>()
        where T : NGPanel
    {
        if (this.isQuitting)
        {
            return null;
        }

        InstantiableMenu prefab;
        if (!this.MenuPrefabs.TryGetValue(typeof(T), out prefab))
        {
            throw new System.ArgumentException("menu panel of type " +
                                               typeof(T) +
                                               " is not registered with the menu prefabs");
        }

        return prefab.Instance as T;
    }

    /// <summary>
    /// Uses a type test, so subclasses of T also count.
    /// </summary>
    public bool IsMenuOnStack<T>() where T : NGPanel
    {
        if ((menuStack != null) && (menuStack.Count > 0))
        {
            foreach (var menu in menuStack)
            {
                if (menu is T) { return true;}
            }
        }

        return false;
    }

    /// <summary>A single-button box whose button only closes it.</summary>
    public void ShowMessageBox(string title, string message, String buttonText)
    {
        ShowMessageBox(title, message, buttonText, null);
    }

    /// <summary>
    /// Every ShowMessageBox overload forwards to the static MessageBox.PushMessage and passes
    /// callbacks through unchanged, null included.
    /// </summary>
    public void ShowMessageBox(string title, string message, String buttonText, Action buttonCallback)
    {
        MessageBox.PushMessage(title, message, buttonText, buttonCallback);
    }

    /// <summary>A two-button box where the back button acts as button two.</summary>
    public void ShowMessageBox(string title, string message, String buttonOneText, Action buttonOneCallback, String buttonTwoText, Action buttonTwoCallback)
    {
        ShowMessageBox(title, message, buttonOneText, buttonOneCallback, buttonTwoText, buttonTwoCallback, MessageBox.BackButtonEnum.ButtonTwo);
    }

    public void ShowMessageBox(string title, string message, String buttonOneText, Action buttonOneCallback, String buttonTwoText, Action buttonTwoCallback, MessageBox.BackButtonEnum backButton)
    {
        MessageBox.PushMessage(title, message, buttonOneText, buttonOneCallback, buttonTwoText, buttonTwoCallback, backButton);
    }

    public void ShowMessageBox(string title, string message, String buttonOneText, Action buttonOneCallback, String buttonTwoText, Action buttonTwoCallback, int currencyAmount, string iconName, MessageBox.BackButtonEnum backButton)
    {
        MessageBox.PushMessage(title, message, buttonOneText, buttonOneCallback, buttonTwoText, buttonTwoCallback, currencyAmount, iconName, backButton);
    }

    /// <summary>
    /// Shown by setting Visible directly rather than through PushMenu, so it never enters
    /// menuStack.
    /// </summary>
    public void ShowSummoningCrystalPopup(InventoryItemDefinition crystalDef)
    {
        SummoningCrystalPopup popup = this.GetOrCreateMenuInstance<SummoningCrystalPopup>();
        popup.Visible = true;
        popup.Init(crystalDef);
    }

    /// <summary>
    /// Each access of ProgressIndicator goes through its getter, so the first one creates the panel
    /// and pauses input; progress restarts at 0 for the given section.
    /// </summary>
    public void ShowProgressIndicator(string message, int totalSections = 1, int currentSection = 0)
    {
        this.ProgressIndicator.SetText(message);
        this.ProgressIndicator.SetTotalSections(totalSections);
        this.ProgressIndicator.SetCurrentSection(currentSection);
        this.ProgressIndicator.SetProgress(0);
    }

    public void UpdateProgressIndicator(float progress)
    {
        this.ProgressIndicator.SetProgress(progress);
    }

    /// <summary>
    /// Destroys the panel's whole root object, then unpauses input.
    /// </summary>
    public void HideProgressIndicator()
    {
        if (this.ProgressIndicator != null)
        {
            Destroy(ProgressIndicator.transform.root.gameObject);
            GameController.Instance.InputController.SetPaused(false);
        }
    }

    /// <summary>
    /// The callback is assigned after the push on the same cached instance, so it replaces any
    /// callback left over from an earlier opening.
    /// </summary>
    public void OpenOptionsMenu(Action onCloseCallback = null)
    {
        OptionsPanel optionsPanel = this.PushMenu<OptionsPanel>(exclusive: true);
        optionsPanel.OnCloseCallback = onCloseCallback;
    }

    #region Engine Callbacks

    /// <summary>
    /// Runs before Start, so the registry and IconFactory exist before any menu request; no panel
    /// instances are created here.
    /// </summary>
    void Awake()
    {
        this.nguiCamera = GetComponentInChildren<UICamera>();

        Debug.Log(String.Format("NGUIManager: screen: ({0:0}, {1:0}) ", Screen.width, Screen.height));

        IconFactory = this.InstantiateChildPrefab<IconFactory>(this.ngIconFactoryPrefab);

        // Every type later passed to GetOrCreateMenuInstance, PushMenu<T> or GetMenuInstance must
        // appear in this table, or those calls throw ArgumentException.
        this.MenuPrefabs = new Dictionary<Type, InstantiableMenu>
        {
            { typeof(DungeonCompletionPanel), new InstantiableMenu()
                {
                    Prefab = this.DungeonCompletionPanelPrefab
                }
            },
             { typeof(DifficultyCompletionPanel), new InstantiableMenu()
                {
                    Prefab = this.DifficultyCompletedPanelPrefab
                }
            },
            { typeof(MessageBox), new InstantiableMenu()
                {
                    Prefab = this.MessageBoxPrefab
                }
            },
            { typeof(SummoningCrystalPopup), new InstantiableMenu()
                {
                    Prefab = this.SummoningCrystalPopupPrefab
                }
            },
            { typeof(OptionsPanel),
                new InstantiableMenu()
                {
                    Prefab = this.OptionsPanelPrefab
                }
            },
            { typeof(DeathPanel),
                new InstantiableMenu()
                {
                    Prefab = this.DeathPanelPrefab
                }
            },
            { typeof(GameMenuPanel),
                new InstantiableMenu()
                {
                    Prefab = this.GameMenuPanelPrefab
                }
            },
            { typeof(DialogueInteractionPanel),
                new InstantiableMenu()
                {
                    Prefab = this.DialogueInteractionPanelPrefab
                }
            },
            { typeof(EventPrizesPanel),
                new InstantiableMenu()
                {
                    Prefab = this.EventPrizesPanelPrefab
                }
            },
            { typeof(BankPanel),
                new InstantiableMenu()
                {
                    Prefab = this.BankPanelPrefab
                }
            },
            { typeof(ConnectionPanel),
                new InstantiableMenu()
                {
                    Prefab = this.ConnectionPanelPrefab
                }
            },
            { typeof(InboxPanel),
                new InstantiableMenu()
                {
                    Prefab = this.InboxPanelPrefab
                }
            },
            { typeof(CreateGuildPanel),
                new InstantiableMenu()
                {
                    Prefab = this.CreateGuildPanelPrefab
                }
            },
            { typeof(SearchGuildsPanel),
                new InstantiableMenu()
                    {
                        Prefab = this.SearchGuildsPanelPrefab
                    }
                },
            { typeof(GuildPanel),
                new InstantiableMenu()
                {
                    Prefab = this.GuildPanelPrefab
                }
            },
            { typeof(LogInBonusPanel),
                new InstantiableMenu()
                {
                    Prefab = this.LogInBonusPanelPrefab
                }
            },
            { typeof(GachaPullVisualizerHUD),
                new InstantiableMenu()
                {
                    Prefab = this.GachaPullVisualizerHUDPanelPrefab
                }
            },
            { typeof(SummonHeroesPanel),
                new InstantiableMenu()
                {
                    Prefab = this.SummonHeroesPanelPrefab
                }
            },
            { typeof(PurchaseCrystalsPanel),
                new InstantiableMenu()
                {
                    Prefab = this.PurchaseCrystalsPanelPrefab
                }
            },
            { typeof(SocialFriendsPanel),
                new InstantiableMenu()
                {
                    Prefab = this.SocialFriendsPanelPrefab
                }
            },
            { typeof(LeaderboardPanel),
                new InstantiableMenu()
                {
                    Prefab = this.LeaderboardPanelPrefab
                }
            },
            { typeof(SkillInfoPopup),
                new InstantiableMenu()
                {
                    Prefab = this.SkillInfoPopupPanelPrefab
                }
            },
            { typeof(ItemsPurchasedPopup),
                new InstantiableMenu()
                {
                    Prefab = this.ItemsPurchasedPopupPanelPrefab
                }
            },
            { typeof(FacebookUpgradePanel),
                new InstantiableMenu()
                {
                	Prefab = this.FacebookUpgradePanelPrefab
				}
            },
            { typeof(WaitSpinner),
                new InstantiableMenu()
                {
                    Prefab = this.WaitSpinnerPanelPrefab
                }
            },
            { typeof(TutorialInputBlocker),
                new InstantiableMenu()
                {
                    Prefab = this.TutorialInputBlockerPrefab
                }
            },
            { typeof(SelectNamePanel),
                new InstantiableMenu()
                {
                    Prefab = this.SelectNamePanelPrefab
                }
            },
            { typeof(CreditsPanel),
                new InstantiableMenu()
                {
                    Prefab = this.CreditsPrefab
                }
            },
            { typeof(AchievementsPanel),
                new InstantiableMenu()
                {
                    Prefab = this.AchievementsPanelPrefab
                }
            },
            { typeof(HeroDeckTeamPanel),
                new InstantiableMenu()
                {
                    Prefab = this.HeroDeckTeamPanelPrefab
                }
            },
            { typeof(MapPanel),
                new InstantiableMenu()
                {
                    Prefab = this.MapPanelPrefab
                }
            },
            { typeof(TooManyHeroesPanel),
                new InstantiableMenu()
                {
                    Prefab = this.TooManyHeroesPanel
                }
            },
            { typeof(HeroCardPanel),
                new InstantiableMenu()
                {
                    Prefab = this.HeroCardPanel
                }
            },
            { typeof(ItemLossInfoPopup),
                new InstantiableMenu()
                {
                    Prefab = this.ItemLossInfoPopupPanel
                }
            },
            { typeof(TutorialFullscreenPopup),
                new InstantiableMenu()
                {
                    Prefab = this.TutorialFullscreenPopup
                }
            },
	        { typeof(DungeonCompleteRewardsPanel),
		        new InstantiableMenu()
		        {
			        Prefab = this.DungeonCompleteRewardsPanel
		        }
	        },
            { typeof(NotificationWindow),
                new InstantiableMenu()
                {
                    Prefab = this.NotificationWindow
                }
            },
            { typeof(EventInfoHelpPanel),
                new InstantiableMenu()
                {
                    Prefab = this.EventInfoHelpPanel,
                }
            },
            { typeof(EventSpecificInfoPanel),
                new InstantiableMenu()
                {
                    Prefab = this.EventSpecificInfoPanel,
                }
            },
        };
    }

    /// <summary>
    /// Parents the clone under this manager rather than cameraObject and returns null if the prefab
    /// lacks a T component.
    /// </summary>
    private T InstantiateChildPrefab<T>(GameObject prefab) where T : UnityEngine.Component
    {
        GameObject g = Instantiate(prefab) as GameObject;
        g.transform.parent = this.transform;
        return g.GetComponent<T>();
    }

    /// <summary>
    /// A scene named Disconnected leaves menus unbuilt; any other scene waits for the game's world
    /// data, whose handler builds the HUD.
    /// </summary>
    void Start()
    {
        if (Application.loadedLevelName =="Disconnected")
        {
            this.currentMenuState = MenuState.Disconnected;
        }
        else
        {
            this.currentMenuState = MenuState.WaitingForWorldInfo;
            GameController.Instance.Game.WorldDataSet += OnWorldDataSet;
        }
    }

    void OnApplicationQuit()
    {
        isQuitting = true;
    }

    /// <summary>
    /// Removing a handler that was never added, as in the Disconnected case, has no effect on a C#
    /// event.
    /// </summary>
    void OnDestroy()
    {
        GameController.Instance.Game.WorldDataSet -= OnWorldDataSet;
    }

    /// <summary>
    /// On Android the back button arrives as KeyCode.Escape, so this one check serves both that
    /// button and a desktop Escape key.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.OnBackButtonPressed();
        }
    }

    /// <summary>
    /// Checks run in order and the first match decides. A progress panel or a waiting spinner
    /// swallows the key, a connection panel on top quits on Android, and without a HUD nothing more
    /// happens. With menus open, a message box, completion, dialogue or purchase popup gets its own
    /// handler; the tutorial name panel, the disabled flag and the gacha panel eat the key; the
    /// summon panel first cancels its speed-up dialog; anything else is popped.
    /// </summary>
    private void OnBackButtonPressed()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // NGUI's camera is told about the key before any check, even when a later check
            // swallows it.
            UICamera.OnAndroidBackButtonPressed();
        }

        if (ProgressPanel.Instance != null)
        {
            return;
        }

        // GetMenuInstance avoids creating the spinner just to read its state.
        WaitSpinner waitSpinner = GetMenuInstance<WaitSpinner>();
        if (waitSpinner != null && waitSpinner.CurrentlyWaiting)
        {
            return;
        }

        NGPanel topMenu = PeekMenu();

        if (topMenu is ConnectionPanel)
        {
            // On android, if you press the back key while on the ConnectionPanel, you should quit the game.
            if (Application.platform == RuntimePlatform.Android)
                Application.Quit();
            return;
        }

        if (this.HUD == null)
        {
            return;
        }

        if (this.menuStack.Count > 0)
        {
            // A current message box takes the key even when it is not the top stacked panel.
            if (MessageBox.current != null)
            {
                MessageBox.current.OnAndroidBackButtonPressed();
            }           
            else if (topMenu is DungeonCompletionPanel)
            {                
                ((DungeonCompletionPanel) topMenu).OnExitButtonClicked();                
            }
            else if (topMenu is DialogueInteractionPanel)
            {
                ((DialogueInteractionPanel) topMenu).OnOKButtonPressed();
            }
            else if ((topMenu is SelectNamePanel) && GameController.IsInDungeon)
            {
                ;
                // purposefully eat this back button during the tutorial dungeon
            }
            else if (this.DisableAndroidBackButton || topMenu is GachaPullVisualizerHUD)
            {
                //permanantly disable back button
            }
            else if (topMenu is SummonHeroesPanel)
            {
                // pop summon hero panel will call OnClose() on it which does some logic
                SummonHeroesPanel panel = topMenu as SummonHeroesPanel;
                if (panel.SpeedUpDialogVisible)
                {
                    panel.OnCancelSpeedUpButtonPressed();
                }
                else
                {
                    PopMenu();
                }
            }
            else if (topMenu is ItemsPurchasedPopup)
            {
                ((ItemsPurchasedPopup) topMenu).onOkClicked();
            }
            else
            {
                this.PopMenu();
            }
        }                        
        else
        {
            // Reached only with no menus open and a HUD present.
            if (GameController.Instance.Game.IsTutorialDungeon)
            {
                // never open exit menu while in the tutorial dungeon, as it's the only thing keeping the user in the dungeon
                ;
            }
            else if (GameController.Instance.Game.WorldData.Type == WorldType.Dungeon)
            {
                this.HUD.OnHomeButtonClicked();
            }
            else if (!DisableAndroidBackButton)
            {
                // no more menus to pop!  Open the quit prompt.
                this.ShowMessageBox(
                    PriroRex.String("UI_QuitTitle"),
                    PriroRex.String("UI_QuitBody"),
                    PriroRex.String("UI_YES"), Application.Quit,
                    PriroRex.String("UI_No"), null, MessageBox.BackButtonEnum.Disable);
            }
        }
    }

    /// <summary>
    /// A null payload is ignored and leaves the state waiting. Only the first non-null payload
    /// received in WaitingForWorldInfo builds menus; later ones are logged as errors, and unknown
    /// world types fall back to town.
    /// </summary>
    private void OnWorldDataSet(WorldData worldData)
    {
        if (worldData == null)
        {
            return;
        }

        if (this.currentMenuState != MenuState.WaitingForWorldInfo)
        {
            Debug.LogError("unexpected world data set while we're not in the \"waiting for world info\" menu state, what's going on?  Current state = " + this.currentMenuState, this);
            return;
        }

        switch (worldData.Type)
        {
            case WorldType.Town:
                this.currentMenuState = MenuState.InTown;
                break;
            case WorldType.Dungeon:
                this.currentMenuState = MenuState.InDungeon;
                break;
            default:
                Debug.LogError("unknown world type " + worldData.Type);
                this.currentMenuState = MenuState.InTown;
                break;
        }

        this.InstantiateMenus();
    }

    /// <summary>
    /// Builds a new HUD under cameraObject each time it passes the state guard, and the achievement
    /// popup only once.
    /// </summary>
    private void InstantiateMenus()
    {
        if (this.currentMenuState != MenuState.WaitingForWorldInfo &&
            this.currentMenuState != MenuState.InTown &&
            this.currentMenuState != MenuState.InDungeon)
        {
            return;
        }

        this.HUD = this.InstantiateAndAttachPanelPrefab<HUD>(this.HUDPanelPrefab);
        this.nguiCamera.allowMultiTouch = true;

        if (AchievementPopup == null)
        {
            // Added under this manager, not cameraObject, then set to depth 100, full alpha and
            // empty text, anchored at the bottom with the offsets above, disabled and parked off
            // screen until StartAchievementsPopup.
            AchievementPopup = NGUITools.AddChild(gameObject, AchievementPopupPrefab.gameObject).GetComponent<PopupDialogueBox>();
            if (AchievementPopup == null)
            {
                Debug.LogError("Failed to create achievement popup");
                // Returning here also skips the tutorial start below.
                return;
            }
            AchievementPopup.SetPanelDepth(100);
            AchievementPopup.SetPanelAlpha(1f);
            AchievementPopup.SetText(string.Empty);
            AchievementPopup.SetAnchor(UIWidget.Pivot.Bottom, horizontalRelativeOffset, horizontalRelativeOffset, 0f, topVerticalRelativeOffset);
            AchievementPopup.SetPanelEnabled(false);
            AchievementPopup.MoveOffScreen(UIWidget.Pivot.Bottom);
        }

        if (GameController.Instance.Game.IsTutorialDungeon)
        {
            // Hide HUD
            this.HUD.Visible = false;

            // Start tutorial manager
            TutorialDungeonManager_V2.KickoffTutorial(this);

        }
    }

    /// <summary>
    /// Every registered panel and the HUD are created here as children of cameraObject and receive
    /// this manager through Initialize before being returned. A null prefab throws
    /// ArgumentNullException; a prefab without T throws InvalidOperationException after the object
    /// has already been added.
    /// </summary>
    private T InstantiateAndAttachPanelPrefab<T>(GameObject prefab) where T : NGPanel
    {
        if (prefab == null)
        {
            throw new ArgumentNullException("prefab");
        }

        GameObject go = NGUITools.AddChild(this.cameraObject, prefab);
        var panel = go.GetComponent<T>();

        if (panel != null)
        {
            // Initialize runs before the panel is returned or pushed, so the panel has the manager
            // from its first use.
            panel.Initialize(this);
        }
        else
        {
            throw new System.InvalidOperationException("tried to instantiate panel prefab " +
                                                       prefab.name +
                                                       " with expected panel script " +
                                                       typeof(T) +
                                                       " but that script could not be found on the prefab");
        }

        return panel;
    }

    /// <summary>
    /// Toggles clicks through the collider and tints every child UISprite plain white or grey,
    /// replacing any earlier sprite colour; a button without a collider is only tinted.
    /// </summary>
    public static void EnableButton(GameObject button, bool enable)
    {
        if (button.collider != null)
        {
            button.collider.enabled = enable;
        }
        UISprite[] sprites = button.transform.GetComponentsInChildren<UISprite>();
        foreach (UISprite t in sprites)
        {
            t.color = enable ? Color.white : Color.grey;
        }
    }
    #endregion

    /// <summary>
    /// Showing runs the show transitions and then activates at once. Hiding asks the hide
    /// transitions first: when any ran, the object is left active and the longest transition's
    /// callback deactivates it later. bypassTransitions switches the object directly.
    /// </summary>
    public static void SetActive(GameObject go, bool active, bool bypassTransitions = false)
    {
        if (active)
        {
            if (!bypassTransitions)
            {
                ExecuteOnShowTransitions(go);
            }
            NGUITools.SetActive(go, true);
        }
        else
        {
            if (!bypassTransitions && ExecuteOnHideTransitions(go))
            {
                return;
            }
            NGUITools.SetActive(go, false);
        }
    }

    /// <summary>
    /// Returns false without acting for an object already active in the hierarchy or one carrying
    /// an NGPanel. Otherwise every UITransition on the object gets OnShow whatever its trigger, and
    /// the result, which SetActive ignores, tells whether any existed.
    /// </summary>
    private static bool ExecuteOnShowTransitions(GameObject go)
    {
        if (go.activeInHierarchy)
        {
            return false;
        }

        NGPanel panel = go.GetComponent<NGPanel>();
        if (panel != null)
        {
            return false;
        }

        UITransition[] components = go.GetComponents<UITransition>();
        int result = 0;
        foreach (UITransition c in components)
        {
            c.OnShow();
            // c.gameObject is go itself, since the components were taken from go.
            c.gameObject.SetActive(true);
            result++;
        }
        return result > 0;
    }

    /// <summary>
    /// Mirrors the show case but only for OnHide-triggered transitions; true tells SetActive not to
    /// deactivate now.
    /// </summary>
    private static bool ExecuteOnHideTransitions(GameObject go)
    {
        if (!go.activeInHierarchy)
        {
            return false;
        }

        NGPanel panel = go.GetComponent<NGPanel>();
        if (panel != null)
        {
            return false;
        }

        var transitions = go.GetComponents<UITransition>();

        int result = 0;
        if (transitions.Length > 0)
        {
            var onHideTransitions = transitions.Where(x => x.trigger == UITransition.TransitionTrigger.OnHide);

            if (onHideTransitions.Any())
            {
                // Example: OnHide transitions with times 0.2 and 0.5 put the deactivate callback
                // only on the 0.5 one, so the object stays active until that callback fires.
                var longestTransition =
                    onHideTransitions
                        .OrderByDescending(x => x.time)
                        .FirstOrDefault();

                if (longestTransition != null)
                {
                    longestTransition.AddCallback(
                        go,
                        (gameObject) =>
                        {
                            gameObject.SetActive(false);
                        }
                    );
                }

                foreach (UITransition t in onHideTransitions)
                {
                    t.OnHide();
                    result++;
                }
            }
        }

        return result > 0;
    }

    /// <summary>
    /// Pushed non-exclusive, so the current top panel stays visible behind it and the popup gets a
    /// Z offset and raised depth.
    /// </summary>
    public void ShowItemsPurchasedPopup(List<PremiumItem> itemList, Action onCloseCallback = null)
    {
        ItemsPurchasedPopup itemsPurchasedPopup = this.PushMenu<ItemsPurchasedPopup>(exclusive: false);
        itemsPurchasedPopup.Populate(itemList, onCloseCallback);
    }

    /// <summary>
    /// The spinner is not pushed on menuStack; by default it gets a 10-second timeout and no
    /// timeout callback.
    /// </summary>
    public void ShowWaitSpinner(NGPanel callingPanel, WaitSpinnerReason waitReason, float timeoutSeconds = 10, Action timeoutCallback = null)
    {
        WaitSpinner spinner = GetOrCreateMenuInstance<WaitSpinner>();
        spinner.StartWaiting(callingPanel, timeoutSeconds, timeoutCallback, waitReason);
    }

    public void ShowWaitSpinner(WaitSpinnerReason waitReason)
    {
        WaitSpinner spinner = GetOrCreateMenuInstance<WaitSpinner>();
        spinner.StartWaiting(waitReason);
    }

    /// <summary>
    /// When the spinner is already hidden, this only logs the last stored reason.
    /// </summary>
    public void HideWaitSpinner()
    {
        WaitSpinner spinner = GetOrCreateMenuInstance<WaitSpinner>();
        if (spinner.Visible)
            spinner.Visible = false;
        else
        {
            Debug.LogWarning("Wait spinner is already hidden? - last known wait reason = " + spinner.WaitReason);
        }
    }

    /// <summary>
    /// Switches the blocker's object on or off directly, creating it on first use; it is never
    /// pushed on menuStack.
    /// </summary>
    public void EnableTutorialInputBlocker(bool enabled)
    {
        NGUITools.SetActive(GetOrCreateMenuInstance<TutorialInputBlocker>().gameObject, enabled);
    }


    // How long we should show the achievement popup for. The total time is this number plus `moveTweenTime`.
    const float achievementPopupDuration = 2.5f;

    /// <summary>
    /// Enables and fills the popup and slides it in from the bottom. When the move finishes, a
    /// coroutine holds it before it slides out: with these constants, 0.3 in, 2.5 held, 0.3 out.
    /// AchievementPopup must already exist, which happens in InstantiateMenus.
    /// </summary>
    public void StartAchievementsPopup(int iconId, string iconLabelText, string achievementTitle)
    {
        AchievementPopup.SetPanelEnabled(true);
        AchievementPopup.SetIconSprite(iconId);
        AchievementPopup.SetIconLabel(iconLabelText);
        AchievementPopup.MoveIn(PriroRex.String("UI_ACHIEVEMENTUNLOCKED",achievementTitle), UIWidget.Pivot.Bottom, moveTweenTime, () =>
        {
            StartCoroutine(HideAchievementPopup());
        });

    }

    /// <summary>
    /// After sliding out, the popup is disabled before the achievement controller is asked to try
    /// another, so the next display starts only after this one has gone.
    /// </summary>
    private IEnumerator HideAchievementPopup()
    {
        yield return new WaitForSeconds(achievementPopupDuration);

        AchievementPopup.MoveOut(UIWidget.Pivot.Bottom, moveTweenTime, () =>
        {
            AchievementPopup.SetPanelEnabled(false);
            GameController.Instance.AchievementController.TryShowAchievement();
        });
    }

    /// <summary>
    /// Calls back at once if a visualizer instance already exists; otherwise it loads a fixed scene
    /// additively and calls back when loading completes.
    /// </summary>
    public void SpawnGachaPullVisualizerScene(Action callback)
    {
        if (GachaPullVisualizer.Instance != null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        StartCoroutine(HandleSpawnGachaPullVisualizerScene(callback));
    }

    private IEnumerator HandleSpawnGachaPullVisualizerScene(Action callback)
    {
        // Yielding the async operation resumes the coroutine only once the additive load has
        // finished.
        yield return Application.LoadLevelAdditiveAsync("dng_castle_gacha");
        if (callback != null)
        {
            callback();
        }
        yield break;
    }

    /// <summary>
    /// Only Disconnected stops InstantiateMenus; the other three states let it build the HUD.
    /// </summary>
    private enum MenuState
    {
        Disconnected,
        WaitingForWorldInfo,
        InTown,
        InDungeon
    };
}
