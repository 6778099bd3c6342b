using System;
using System.Linq;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

/// <summary>
/// The in-game HUD, built by NGUIManager once world data arrives. In Home mode (town) it shows the
/// lobby buttons that open the heroes, inbox, summon, map, guild, friends and event info panels; in
/// Dungeon mode the in-game group (joystick, ability bar). It also hosts the message lists, the buff
/// bar, combat text and point-of-interest parents and the remote player popup.
/// </summary>
public class HUD : NGPanel
{
    public enum Mode
    {
        Home,
        Dungeon
    }

    /// <summary>Older name of the modes: the world (town) HUD is Home.</summary>
    public static class HudMode
    {
        public const Mode World = Mode.Home;
    }

    private const float crystalFlourishTime = 1.5f;

    public JoystickPanel JoystickPanel;
    public UserMessageList Messages;
    public UserMessageList Errors;
    public BuffBar BuffBar;
    public AbilityBar abilityBar;
    public GameObject heroesButton;
    public GameObject inboxButton;
    public GameObject summonHeroesButton;
    public GameObject playButton;
    public GameObject CombatTextParent;
    public GameObject PoiParent;
    public RemotePlayerInteractionPanel remotePlayerMenu;
    public GameObject guildButton;
    public GameObject friendsButton;
    public GameObject eventInfoButton;

    [SerializeField] private GameObject homeButton;
    [SerializeField] private GameObject homeGroup;
    [SerializeField] private GameObject dungeonGroup;
    [SerializeField] private ButtonTray emoteTray;
    [SerializeField] private UISprite crystalFlourish;

    private Actor activeTargetActor;
    private Actor autoTargetActor;
    private bool inputEnabled = true;
    private bool waitingForRemotePlayer;

    public Mode mode { get; private set; }

    /// <summary>Stats of the last remote player asked for (see PrepRemotePlayerPopup).</summary>
    public RemotePlayerDataArgs RemotePlayerData { get; private set; }

    /// <summary>Set once the "hero ready" message was shown; cleared when the summon panel opens.</summary>
    public bool PlayerViewedHeroReadyMessage { get; set; }

    private void Awake()
    {
        Listen(heroesButton, OnHeroesButtonClicked);
        Listen(inboxButton, OnInboxButtonClicked);
        Listen(summonHeroesButton, OnSummonHeroesButtonClicked);
        Listen(playButton, OnEventButtonClicked);
        Listen(homeButton, OnHomeButtonClicked);
        Listen(guildButton, OnGuildButtonClicked);
        Listen(friendsButton, OnFriendsButtonClicked);
        Listen(eventInfoButton, OnEventInfoButtonClicked);
    }

    private static void Listen(GameObject button, Action handler)
    {
        UIEventListener.Get(button).onClick = go => handler();
    }

    private void Start()
    {
        ServerEvents events = GameController.Instance.Game.ServerEvents;
        events.RemotePlayerDataReceived += OnRemotePlayerDataReceived;
        events.InvitePlayerToGuildResponse += OnInvitePlayerToGuildResponse;
        events.UserInfoReceived += OnUserInfoReceived;

        Init(GameController.IsInDungeon ? Mode.Dungeon : Mode.Home);
    }

    private void OnEnable()
    {
        // The HUD comes back when the menu stack empties; its buttons take clicks again.
        SetInputEnabled(true);
    }

    protected override void OnDestroyNGPanel()
    {
        if (GameController.Instance != null && GameController.Instance.Game != null)
        {
            ServerEvents events = GameController.Instance.Game.ServerEvents;
            events.RemotePlayerDataReceived -= OnRemotePlayerDataReceived;
            events.InvitePlayerToGuildResponse -= OnInvitePlayerToGuildResponse;
            events.UserInfoReceived -= OnUserInfoReceived;
        }
        base.OnDestroyNGPanel();
    }

    /// <summary>Shows the group of the given mode and hides the other.</summary>
    public void Init(Mode hudMode)
    {
        mode = hudMode;
        NGUITools.SetActive(homeGroup, hudMode == Mode.Home);
        NGUITools.SetActive(dungeonGroup, hudMode == Mode.Dungeon);
        remotePlayerMenu.Visible = false;
    }

    /// <summary>Colours the ability buttons by the range to the current targets.</summary>
    public void UpdateAbilityBar()
    {
        abilityBar.UpdateButtonIndicators(autoTargetActor, activeTargetActor);
    }

    public void OnActiveTargetActorChanged(Actor actor)
    {
        activeTargetActor = actor;
    }

    public void OnAutoTargetActorChanged(Actor actor)
    {
        autoTargetActor = actor;
    }

    /// <summary>
    /// Prepares the popup of a remote player whose stats were just requested; it opens when they
    /// arrive. The guild names decide which of its buttons are enabled. The guild id is taken as
    /// object because PlayerState passes either the (string) id or a null int?.
    /// </summary>
    public void PrepRemotePlayerPopup(string localGuildName, string remoteGuildName, object remoteGuildId)
    {
        RemotePlayerData = null;
        waitingForRemotePlayer = true;
        remotePlayerMenu.Init(localGuildName, remoteGuildName, remoteGuildId != null ? remoteGuildId.ToString() : null);
    }

    private void OnRemotePlayerDataReceived(RemotePlayerDataArgs data)
    {
        RemotePlayerData = data;
        if (!waitingForRemotePlayer)
        {
            return;
        }

        waitingForRemotePlayer = false;
        remotePlayerMenu.remotePlayerUserName = data.userName;
        remotePlayerMenu.GuildFull = data.guildFull;
        remotePlayerMenu.RemotePlayerAlreadyInGuild = data.alreadyInGuild;
        if (data.inviteSent)
        {
            remotePlayerMenu.ChangeInviteButtonText(PriroRex.String("UI_INVITE_SENT"), false);
        }
        remotePlayerMenu.Visible = true;
    }

    private void OnInvitePlayerToGuildResponse(ReturnCode returnCode)
    {
        if (returnCode == ReturnCode.Success)
        {
            remotePlayerMenu.ChangeInviteButtonText(PriroRex.String("UI_INVITE_SENT"), false);
        }
        else
        {
            nguiManager.ShowMessageBox(PriroRex.String("UI_INVITE_ERROR_TITLE"), PriroRex.String("UI_ERROR_CODE", returnCode.ToString()), PriroRex.String("UI_OK"), null);
        }
    }

    /// <summary>Tells the player once when a summon has finished.</summary>
    private void OnUserInfoReceived(SerializableUser user)
    {
        bool heroReady = user.CrystalSummons.Any(x => x.ItemId != 0 && x.CompletionTimeStamp <= DateTime.UtcNow);
        if (heroReady && !PlayerViewedHeroReadyMessage)
        {
            PlayerViewedHeroReadyMessage = true;
            Messages.AddMessage(PriroRex.String("UI_HERO_READY"), true, CombatText.Style.Positive);
        }
    }

    public void HideEmoteTray(bool instant)
    {
        if (emoteTray.trayShowing)
        {
            emoteTray.ShowTray(false, instant);
        }
    }

    /// <summary>While disabled, the HUD buttons ignore clicks (set when one of them opens a menu).</summary>
    public void SetInputEnabled(bool enabled)
    {
        inputEnabled = enabled;
    }

    /// <summary>Enables or disables the HUD's buttons and the emote tray (not the ability bar).</summary>
    public void SetHudButtonsActive(bool active)
    {
        foreach (GameObject button in new[] { heroesButton, inboxButton, summonHeroesButton, playButton, homeButton, guildButton, friendsButton, eventInfoButton })
        {
            UIButton uiButton = button.GetComponent<UIButton>();
            if (uiButton != null)
            {
                uiButton.isEnabled = active;
            }
        }
        emoteTray.enabled = active;
    }

    /// <summary>Called by NGUIManager just before an exclusive menu hides the HUD.</summary>
    public void OnExclusiveMenuOpened()
    {
        HideEmoteTray(true);
        remotePlayerMenu.Visible = false;
    }

    /// <summary>Opens the game menu (settings, and leaving the dungeon).</summary>
    public void OnHomeButtonClicked()
    {
        OpenMenu<GameMenuPanel>();
    }

    /// <summary>Opens the map.</summary>
    public void OnEventButtonClicked()
    {
        OpenMenu<MapPanel>();
    }

    public void OnHeroesButtonClicked()
    {
        HeroDeckTeamPanel panel = OpenMenu<HeroDeckTeamPanel>();
        if (panel != null)
        {
            panel.OnChangeStateToLoadout();
        }
    }

    public void OnInboxButtonClicked()
    {
        OpenMenu<InboxPanel>();
    }

    public void OnSummonHeroesButtonClicked()
    {
        OpenMenu<SummonHeroesPanel>();
    }

    /// <summary>Opens the player's guild; a player with none finds a guild or creates one.</summary>
    public void OnGuildButtonClicked()
    {
        MyItem avatar = GameController.Instance.CurrentAvatar;
        if (avatar.GuildName.HasBeenSet && !string.IsNullOrEmpty(avatar.GuildName.Value))
        {
            GuildPanel guild = OpenMenu<GuildPanel>();
            if (guild != null)
            {
                guild.OnOpen(avatar.GuildName.Value, null, "HUD");
            }
            return;
        }

        SearchGuildsPanel search = OpenMenu<SearchGuildsPanel>();
        if (search != null)
        {
            search.OnOpen();
            search.AllowCreateGuild = true;
        }
    }

    /// <summary>Opens the player's friends (from Facebook and Game Center).</summary>
    public void OnFriendsButtonClicked()
    {
        SocialFriendsPanel panel = OpenMenu<SocialFriendsPanel>();
        if (panel != null)
        {
            panel.OnOpen();
        }
    }

    /// <summary>Opens the running event's information (its help leads to the time left and the prizes).</summary>
    public void OnEventInfoButtonClicked()
    {
        OpenMenu<EventSpecificInfoPanel>();
    }

    public void OnAttack()
    {
        HideEmoteTray(false);
    }

    /// <summary>Pops up the crystal's icon for a moment when a summoning crystal drops.</summary>
    public void DoSummoningCrystalAcquiredFlourish(InventoryItemDefinition crystal)
    {
        GameObject flourish = crystalFlourish.gameObject;
        crystalFlourish.spriteName = Util.GetSpriteNameForItemDef(crystal);
        flourish.transform.localScale = Vector3.one;
        NGUITools.SetActive(flourish, true);
        TweenScale.Begin(flourish, crystalFlourishTime, Vector3.one * 1.5f);

        CancelInvoke("EndSummoningCrystalFlourish");
        Invoke("EndSummoningCrystalFlourish", crystalFlourishTime);
    }

    private void EndSummoningCrystalFlourish()
    {
        NGUITools.SetActive(crystalFlourish.gameObject, false);
    }

    /// <summary>Pushes an exclusive menu unless HUD input is disabled; input stays off until the HUD shows again.</summary>
    private T OpenMenu<T>() where T : NGPanel
    {
        if (!inputEnabled)
        {
            return null;
        }

        SetInputEnabled(false);
        return nguiManager.PushMenu<T>(true);
    }
}
