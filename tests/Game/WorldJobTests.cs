using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using Host;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;
using Xunit;
using static Tests.Jobs.PanelJobTests;

namespace Tests.Jobs
{
    /// <summary>
    /// Jobs 9, 10, 13, 14, 25, 28, 31 and 37, driven in the world through the game's own handlers as the player drives them.
    /// Where a prefab's layout can't be guessed by the placeholders (row prefabs, lists of parts), the test gives it first.
    /// </summary>
    [Collection("Game server port 5055")]
    public class WorldJobTests
    {
        [Fact]
        public void TheDebugConsoleEntersAnEventBlockAndSetsTheViewDistance()
        {
            using (var h = new GameHarness())
            {
                InTown(h);
                bool entered = false;
                h.Game.ServerEvents.WorldEntered += first => entered = true;

                Assert.True(DebugConsole.Instance.RunCommand("enterEventBlock 1 22"));
                h.RunUntil(() => entered);

                Assert.Equal(h.Server.Data.DungeonScene, h.Levels.Last());
                Assert.Equal(22, h.Game.WorldData.BlockId);
                Assert.Equal(EventDifficulty.Medium, h.Game.WorldData.EventDifficulty);

                // The view distance of the interest area the server attached (camera 0).
                Assert.True(DebugConsole.Instance.RunCommand("setViewDistance 30"));
                InterestArea camera;
                Assert.True(h.Game.TryGetCamera(0, out camera));
                Assert.Equal(30f, camera.ViewDistanceEnter);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void TheGameMenusAchievementsShowTheServersEmptyDailyAsDone()
        {
            using (var h = new GameHarness())
            {
                h.EnterWorld();
                h.RunUntil(() => h.Controller.AchievementController.ClientAchievements != null);
                h.Controller.UIManager.HUD.OnHomeButtonClicked();
                Assert.IsType<GameMenuPanel>(h.TopPanel).gameObject.SendMessage("OnAchievementsButtonPressed");

                var panel = Assert.IsType<AchievementsPanel>(h.TopPanel);
                var daily = Get<AchievementPanelSlot>(panel, "dailySlot");
                Assert.True(Get<GameObject>(daily, "completedCover").activeSelf);
                Assert.False(Get<UIButton>(daily, "claimRewardButton").gameObject.activeSelf);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void EventInfoLeadsToThePrizesOfTheEventsRewardTiersAndTheTimeLeftShows()
        {
            using (var h = new GameHarness())
            {
                InTown(h);
                NGUIManager ui = h.Controller.UIManager;
                Set(PanelPrefab<EventPrizesPanel>(ui).GetComponent<EventPrizesPanel>(), "rewardsGroupPrefab", Placeholders.Prefab("RewardsGroup", typeof(EventPrizesGroup)));
                Set(PanelPrefab<EventSpecificInfoPanel>(ui).GetComponent<EventSpecificInfoPanel>(), "eventInfoDataPrefab", Placeholders.Prefab("InfoRow", typeof(EventSpecificInfoData)));
                // The help panel's time-left display; its text key is not in the served language file, so the key is formatted.
                var timeLeft = AddChild<EventTimeLeftDisplay>(PanelPrefab<EventInfoHelpPanel>(ui), "TimeLeft");
                timeLeft.TimeLeftLocTag = "{0}d {1}h";

                var info = ui.PushMenu<EventSpecificInfoPanel>(true);
                h.RunUntil(() => info.GetComponentsInChildren<EventSpecificInfoData>().Any());
                Assert.Equal(PriroRex.String(h.Server.Data.Event.EventInfoBundles[0].textLocKey), Get<UILabel>(info.GetComponentInChildren<EventSpecificInfoData>(), "summary").text);
                info.OnHelpButtonClicked();
                var help = Assert.IsType<EventInfoHelpPanel>(h.TopPanel);
                var label = Get<UILabel>(help.GetComponentInChildren<EventTimeLeftDisplay>(), "TimeLabel");
                h.RunUntil(() => label.text == "06d 23h");

                help.OnPrizesClicked();
                var panel = Assert.IsType<EventPrizesPanel>(h.TopPanel);
                h.RunUntil(() => panel.GetComponentsInChildren<EventPrizesGroup>().Any());

                var group = panel.GetComponentsInChildren<EventPrizesGroup>().Single();
                Assert.Equal(100, ((EventTierRewardBundle)group.CachedRewardBundle).EventPointThreshold);
                Assert.Equal("100", Get<UILabel>(group, "eventPointTitle").text);
                Assert.Equal(2, group.CachedRewardBundle.RewardItems.Single().ItemId);
                Assert.Equal(1, Get<UIGrid>(group, "itemList").transform.childCount);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void TheMapsFirstStageEntersItsDungeon()
        {
            using (var h = new GameHarness())
            {
                InTown(h);
                NGUIManager ui = h.Controller.UIManager;
                // The map prefab's layout: the stage panel, the difficulty buttons and a point per node of each difficulty.
                var prefab = PanelPrefab<MapPanel>(ui).GetComponent<MapPanel>();
                Set(prefab, "mapNodeSelectPanelPrefab", Placeholders.Prefab("NodePanel", typeof(MapNodeSelectedPanel)));
                var buttons = Get<List<MapDifficultyData>>(prefab, "difficultyButtons");
                var roots = Get<List<MapNodePlacementRoot>>(prefab, "mapNodePlacementRoots");
                foreach (EventDifficulty difficulty in Enum.GetValues(typeof(EventDifficulty)))
                {
                    buttons.Add(new MapDifficultyData { difficulty = difficulty, button = AddChild<UIButton>(prefab.gameObject, "Button"), highlightSprite = AddChild<UISprite>(prefab.gameObject, "Highlight") });
                    GameObject root = Placeholders.NewObject("Points", prefab.gameObject);
                    for (int i = 0; i < h.Server.Data.Event.BlockDefinitions.Where(x => x.BlockDifficulty == difficulty).Sum(x => x.NumRequiredTimesToRun); i++)
                    {
                        Placeholders.NewObject("pt_" + i, root);
                    }

                    roots.Add(new MapNodePlacementRoot { difficulty = difficulty, root = root.transform });
                }

                // NGUI's parts of the prefabs: the scroll view's panel, the node button's sprite.
                AddIfMissing<UIPanel>(Get<UIScrollView>(prefab, "scrollView").gameObject);
                AddIfMissing<UISprite>(Get<UIButton>(Get<GameObject>(prefab, "mapNodePrefab").GetComponent<MapNode>(), "button").gameObject);

                bool entered = false;
                h.Game.ServerEvents.WorldEntered += first => entered = true;
                ui.HUD.OnEventButtonClicked();
                var map = Assert.IsType<MapPanel>(h.TopPanel);
                h.RunUntil(() => map.GetComponentsInChildren<MapNode>().Any());
                // The map opens on the easy stages, the first one open.
                int block = h.Server.Data.Event.BlockDefinitions.First(x => x.BlockDifficulty == EventDifficulty.Easy).BlockId;
                MapNode first = map.GetComponentsInChildren<MapNode>().Single(x => x.state == ClientConstants.EventNodeState.Unlocked);
                Assert.Equal(block, first.blockId);

                first.OnNodeClicked();
                var stage = map.GetComponentsInChildren<MapNodeSelectedPanel>(true).Single();
                h.RunUntil(() => stage.Visible && stage.gameObject.activeInHierarchy);
                stage.PlayButtonClicked();
                h.RunUntil(() => entered);

                Assert.Equal(h.Server.Data.DungeonScene, h.Levels.Last());
                Assert.Equal(WorldType.Dungeon, h.Game.WorldData.Type);
                Assert.Equal(block, h.Game.WorldData.BlockId);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void JoiningAnOpenGuildThenLeavingItGoesBackToTheSearch()
        {
            using (var h = new GameHarness())
            {
                GuildRecord guild = null;
                UserRecord record = InTown(h, r => guild = NewGuild(h.Server.Store, "Knights", h.Server.Store.GetOrCreate("knight", h.Server.Data)));
                var panel = OpenGuild(h, "Knights", 1);
                Assert.True(Get<UIButton>(panel, "joinGuildButton").gameObject.activeSelf);

                panel.OnJoinGuildButtonClicked();
                h.RunUntil(() => h.MessageText != null);
                Assert.Equal(PriroRex.String("JOINEDGUILD_DESCRIPTION_SUCCESSFUL"), h.MessageText);
                ClickBoxButton("buttonOne");
                // The panel opens again on the player's own guild: two members, and Leave in place of Join.
                h.RunUntil(() => panel.GetComponentsInChildren<GuildMemberListItem>().Length == 2);
                Assert.Equal(guild.Info.Id, record.GuildId);
                Assert.True(Get<UIButton>(panel, "leaveGuildButton").gameObject.activeSelf);
                Assert.False(Get<UIButton>(panel, "joinGuildButton").gameObject.activeSelf);

                panel.OnLeaveGuildButtonClicked();
                ClickBoxButton("buttonOne");
                h.RunUntil(() => h.TopPanel is SearchGuildsPanel);
                Assert.Null(record.GuildId);
                Assert.Single(guild.Members);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void TheOnlyAdminCannotLeaveAGuildWithMembers()
        {
            using (var h = new GameHarness())
            {
                GuildRecord guild = null;
                UserRecord record = InTown(h, r =>
                {
                    guild = NewGuild(h.Server.Store, "Dragons", r);
                    guild.Members[h.Server.Store.GetOrCreate("squire", h.Server.Data).User.UserID] = Guild.MemberStatus.Member;
                });
                var panel = OpenGuild(h, "Dragons", 2);
                Assert.True(Get<UIButton>(panel, "leaveGuildButton").gameObject.activeSelf);

                panel.OnLeaveGuildButtonClicked();
                ClickBoxButton("buttonOne");
                h.RunUntil(() => h.MessageText == PriroRex.String("ADMINLEAVE_DESCRIPTION_FAILED_FULL"));
                Assert.Equal(guild.Info.Id, record.GuildId);
                Assert.Equal(2, guild.Members.Count);
                Assert.Same(panel, h.TopPanel);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void AnEmoteFromTheWindowReachesAnotherPlayerInTown()
        {
            using (var h = new GameHarness())
            {
                InTown(h);
                using (var other = new OtherPlayer(h, "Rival"))
                {
                    Item source = null;
                    int emote = 0;
                    other.Listener.OnCall += (call, args) =>
                    {
                        if (call == "OnEmote")
                        {
                            source = (Item)args[0];
                            emote = (int)args[1];
                        }
                    };
                    h.RunUntil(other.InWorld);
                    // The HUD's emote window, its buttons made from a prefab holding a label.
                    GameObject go = Placeholders.NewObject("EmoteWindow");
                    var window = go.AddComponent<EmoteWindow>();
                    Set(window, "emoteButtonPrefab", Placeholders.Prefab("EmoteButton", typeof(EmoteButton), typeof(UILabel)));
                    Placeholders.Fill(window);
                    go.transform.parent = h.Controller.UIManager.transform;
                    go.SetActive(true);
                    h.Run(2);

                    window.GetComponentsInChildren<EmoteButton>().Single(x => x.emoteDef.Name == "Cheer").OnClicked();
                    h.RunUntil(() => other.InWorld() && emote != 0);

                    Assert.Equal(1, emote);
                    Assert.Equal(h.Game.Avatar.Id, source.Id);
                    h.AssertNoExceptions();
                }
            }
        }

        [Fact]
        public void ASecondPlayerInTheStageShowsInThePartyPanel()
        {
            using (var h = new GameHarness())
            {
                DungeonJobTests.InStage(h);
                using (var other = new OtherPlayer(h, "Rival"))
                {
                    h.RunUntil(other.InWorld);
                    other.EnterEvent(h.Game.WorldData.EventDifficulty, h.Game.WorldData.BlockId);
                    var party = h.Controller.UIManager.HUD.GetComponentInChildren<PartyPanel>();
                    h.RunUntil(() => { other.InWorld(); return party.GetComponentsInChildren<PartyPanelItem>().Length > 0; });

                    PartyPanelItem member = party.GetComponentsInChildren<PartyPanelItem>().Single();
                    Assert.Equal("Rival", Get<UILabel>(member, "NameLabel").text);
                    h.AssertNoExceptions();
                }
            }
        }

        [Fact]
        public void ClickingAnotherPlayerShowsTheirStatsAndHero()
        {
            using (var h = new GameHarness())
            {
                InTown(h);
                using (var other = new OtherPlayer(h, "Rival"))
                {
                    Actor rival = null;
                    h.RunUntil(() => other.InWorld() && (rival = UnityEngine.Object.FindObjectsOfType(typeof(Actor)).Cast<Actor>().FirstOrDefault(x => x.IsRemotePlayer && x.Item.Text.HasBeenSet)) != null);
                    Assert.Equal("Rival", rival.Item.Text.Value);

                    h.Controller.PlayerComponent.PlayerState.OnActorClicked(rival);
                    HUD hud = h.Controller.UIManager.HUD;
                    h.RunUntil(() => other.InWorld() && hud.remotePlayerMenu.Visible);
                    Assert.Equal("Rival", Get<UILabel>(hud.remotePlayerMenu, "userName").text);
                    Assert.Equal(h.Server.Data.Heroes[0].Id, hud.RemotePlayerData.heroId);

                    hud.remotePlayerMenu.OnViewStatsClicked();
                    Assert.IsType<HeroCardPanel>(h.TopPanel);
                    h.AssertNoExceptions();
                }
            }
        }

        /// <summary>Opens the guild's panel as the HUD does and waits for its members.</summary>
        private static GuildPanel OpenGuild(GameHarness h, string name, int members)
        {
            NGUIManager ui = h.Controller.UIManager;
            Set(PanelPrefab<GuildPanel>(ui).GetComponent<GuildPanel>(), "listItemPrefab", Placeholders.Prefab("MemberItem", typeof(GuildMemberListItem), typeof(UIToggle)));
            var panel = ui.PushMenu<GuildPanel>(true);
            panel.OnOpen(name, null, "HUD");
            h.RunUntil(() => panel.GetComponentsInChildren<GuildMemberListItem>().Length == members);
            return panel;
        }

        /// <summary>A child of a prefab holding the script, its references filled.</summary>
        private static T AddChild<T>(GameObject prefab, string name) where T : Component
        {
            GameObject go = Placeholders.NewObject(name);
            var component = go.AddComponent<T>();
            Placeholders.Fill(component);
            go.transform.parent = prefab.transform;
            PlayerLoop.MakePrefab(go);
            return component;
        }

        private static void AddIfMissing<T>(GameObject go) where T : Component
        {
            if (go.GetComponent<T>() == null)
            {
                go.AddComponent<T>();
            }
        }

        /// <summary>
        /// A second player's client, bare as the client tests make it, logging into the town (its record says the tutorial
        /// is done); InWorld runs it one step, so a test runs it beside the game's frames. Operations sends through one
        /// Game: this client's operations go out with it swapped in.
        /// </summary>
        private sealed class OtherPlayer : IDisposable
        {
            public readonly Tests.Client.Recorder Listener;
            private readonly Photon.MmoDemo.Client.Game game;
            private readonly Photon.MmoDemo.Client.Game main;

            public OtherPlayer(GameHarness h, string name)
            {
                UserRecord record = h.Server.Store.GetOrCreate("secret:" + name, h.Server.Data);
                record.User.UserName = name;
                record.TutorialDungeonDone = true;
                this.main = h.Game;
                this.game = new Photon.MmoDemo.Client.Game(Tests.Client.Recorder.Create<IGameListener>(out this.Listener), new ItemTable(), new Settings { ApplicationName = "MmoDemo", LoadbalanceApplicationName = "Master" });
                Operations.Game = this.main;
                this.game.ClientApiVersion = ClientConstants.ClientApiVersion;
                this.game.ClientSecret = name;
                this.game.ServerEvents.Connected += () => Operations.Authenticate(name, string.Empty, Platform.Android);
                this.game.ServerEvents.Authenticated += (id, userName, lcn, token) => Operations.GetStartingWorld(1);
                this.Listener.OnCall = (call, args) =>
                {
                    if (call == "LoadWorld")
                    {
                        this.game.SetConnectedState();
                        Operations.WorldLoaded();
                    }
                };
                this.Send(() =>
                {
                    this.game.Initialize();
                    this.game.ConnectToInstance("127.0.0.1:" + Server.DefaultMasterPort);
                });
            }

            /// <summary>Enters the event's stage, as the map's play button does.</summary>
            public void EnterEvent(EventDifficulty difficulty, int block)
            {
                this.Send(() => Operations.EnterEvent(difficulty, block, 0));
            }

            public bool InWorld()
            {
                this.Send(this.game.Update);
                return this.game.State == GameState.WorldEntered;
            }

            public void Dispose()
            {
                this.game.Disconnect();
            }

            private void Send(Action action)
            {
                Operations.Game = this.game;
                try
                {
                    action();
                }
                finally
                {
                    Operations.Game = this.main;
                }
            }
        }

        /// <summary>The other client's items by type and id (it shows no actors).</summary>
        private sealed class ItemTable : IActorCollection
        {
            private readonly Dictionary<long, Item> items = new Dictionary<long, Item>();

            public void Clear()
            {
                this.items.Clear();
            }

            public void AddItem(Item item)
            {
                this.items[((long)item.Type << 32) | (uint)item.Id] = item;
            }

            public bool RemoveItem(Item item)
            {
                return this.items.Remove(((long)item.Type << 32) | (uint)item.Id);
            }

            public void CreateActor(Item item)
            {
            }

            public bool TryGetItem(byte itemType, int itemid, out Item item)
            {
                return this.items.TryGetValue(((long)itemType << 32) | (uint)itemid, out item);
            }

            public MyItem GetMyItem()
            {
                return this.items.Values.OfType<MyItem>().FirstOrDefault();
            }
        }

    }
}
