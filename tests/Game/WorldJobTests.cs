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
    /// Jobs 9, 13, 14, 25, 28, 31 and 37, driven in the world through the game's own handlers as the player drives them.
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
                // Subscribed after InTown, so only the event block's entry sets the flag.
                h.Game.ServerEvents.WorldEntered += first => entered = true;

                // With the arguments 1 and 22, the checks below expect block 22 at Medium
                // difficulty in the dungeon scene.
                Assert.True(DebugConsole.Instance.RunCommand("enterEventBlock 1 22"));
                h.RunUntil(() => entered);

                Assert.Equal(h.Server.Data.DungeonScene, h.Levels.Last());
                Assert.Equal(22, h.Game.WorldData.BlockId);
                Assert.Equal(EventDifficulty.Medium, h.Game.WorldData.EventDifficulty);

                // The view distance of the interest area the server attached (camera 0).
                Assert.True(DebugConsole.Instance.RunCommand("setViewDistance 30"));
                // Camera 0 is the interest area whose enter distance the command must change to
                // 30.
                InterestArea camera;
                Assert.True(h.Game.TryGetCamera(0, out camera));
                Assert.Equal(30f, camera.ViewDistanceEnter);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void TheGameMenuShowsBothVersions()
        {
            using (var h = new GameHarness())
            {
                InTown(h);
                UICamera.Click(Get<GameObject>(h.Controller.UIManager.HUD, "homeButton"));
                var menu = Assert.IsType<GameMenuPanel>(h.TopPanel);
                h.Run(2);
                // The menu shows the client's version and the server's.
                Assert.EndsWith(" v" + typeof(GameController).Assembly.GetName().Version.ToString(3) + " / 1.0-stand-in", Get<UILabel>(menu, "labelVersion").text);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void AnEmoteCompletesTheDailyQuestWhoseRewardIsClaimedInTown()
        {
            using (var h = new GameHarness())
            {
                UserRecord record = InTown(h);
                AchievementController achievements = h.Controller.AchievementController;
                // The achievements reach the client only after entering town, so the test waits
                // until the list exists.
                h.RunUntil(() => achievements.ClientAchievements != null);
                ClientAchievementData daily = achievements.ClientAchievements.Single(x => x.achType == AchievementType.Daily);
                Assert.False(daily.complete);
                int held = record.Inventory[daily.stageRewardItemId];

                // Cheer is the emote that completes the daily quest.
                EmoteWindow(h).GetComponentsInChildren<EmoteButton>().Single(x => x.emoteDef.Name == "Cheer").OnClicked();
                // The list is queried again on each check, rather than through daily, whose
                // complete flag was read as false.
                h.RunUntil(() => achievements.ClientAchievements.Single(x => x.achType == AchievementType.Daily).complete);
                // The town's quests are opened from the event's help.
                OpenEventHelp(h).OnQuestssClicked(); // as the prefab wires the button

                var panel = Assert.IsType<AchievementsPanel>(h.TopPanel);
                var slot = Get<AchievementPanelSlot>(panel, "dailySlot");
                Assert.Equal(PriroRex.String(daily.stageDescription, "1", "1"), Get<UILabel>(slot, "title").text);
                Assert.True(Get<UIButton>(slot, "claimRewardButton").gameObject.activeSelf);
                // The other three slots are filled, each with a nonzero achievement id.
                Assert.All(new[] { "repeatSlot1", "repeatSlot2", "eventSlot" }, name => Assert.NotEqual(0, Get<AchievementPanelSlot>(panel, name).AchievementId));
                panel.OnClaimDaily(); // as the prefab wires the button
                // The claim has finished once the purchased-items popup is on top and the slot
                // shows its completed cover.
                h.RunUntil(() => h.TopPanel is ItemsPurchasedPopup && Get<GameObject>(slot, "completedCover").activeSelf);
                // For example, with 5 held and a quantity of 3, the record must now hold 8.
                Assert.Equal(held + daily.stageRewardItemQuantity, record.Inventory[daily.stageRewardItemId]);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void TheHudsEventInfoLeadsToThePrizesOfTheEventsRewardTiersAndTheTimeLeftShows()
        {
            using (var h = new GameHarness())
            {
                InTown(h);
                NGUIManager ui = h.Controller.UIManager;
                UICamera.Click(ui.HUD.eventInfoButton);
                var info = Assert.IsType<EventSpecificInfoPanel>(h.TopPanel);
                // The event data's rows are built after the panel opens, so the test waits for the
                // first one.
                h.RunUntil(() => info.GetComponentsInChildren<EventSpecificInfoData>().Any());
                Assert.Equal(PriroRex.String(h.Server.Data.Event.EventInfoBundles[0].textLocKey), Get<UILabel>(info.GetComponentInChildren<EventSpecificInfoData>(), "summary").text);
                info.OnHelpButtonClicked();
                var help = Assert.IsType<EventInfoHelpPanel>(h.TopPanel);
                var label = Get<UILabel>(help.GetComponentInChildren<EventTimeLeftDisplay>(), "TimeLabel");
                // Waits until the label shows the server's time left, which begins with "06d 23h".
                h.RunUntil(() => label.text.StartsWith("06d 23h", StringComparison.Ordinal));
                // Asked again once the time left has ticked down, the event's one end gives less time left.
                string first = label.text;
                h.RunUntil(() => label.text != first);
                bool asked = false;
                // Set before the request, so the reply cannot be missed.
                h.Game.ServerEvents.CurrentEventTowerDataReceived += (difficulties, waves, end) => asked = true;
                Operations.GetCurrentEventTowerData();
                h.RunUntil(() => asked);
                // With zero-padded fields of the same width, an ordinal comparison orders the
                // texts as durations, so less time left compares lower.
                Assert.True(string.CompareOrdinal(label.text, first) < 0, label.text + " after " + first);

                help.OnPrizesClicked();
                var panel = Assert.IsType<EventPrizesPanel>(h.TopPanel);
                h.RunUntil(() => panel.GetComponentsInChildren<EventPrizesGroup>().Any());

                var group = panel.GetComponentsInChildren<EventPrizesGroup>().Single();
                // The event has a single reward tier: a threshold of 100 points, shown as "100",
                // with one reward item of id 2 and one entry in the item grid.
                Assert.Equal(100, ((EventTierRewardBundle)group.CachedRewardBundle).EventPointThreshold);
                Assert.Equal("100", Get<UILabel>(group, "eventPointTitle").text);
                Assert.Equal(2, group.CachedRewardBundle.RewardItems.Single().ItemId);
                Assert.Equal(1, Get<UIGrid>(group, "itemList").transform.childCount);
                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void JoiningAnOpenGuildThenLeavingItGoesBackToTheSearchAndAPrivateGuildIsJoinedByInvite()
        {
            using (var h = new GameHarness())
            {
                GuildRecord guild = null;
                // The guild is created before the player enters town, founded with the record
                // stored under "knight", so the player is not a member.
                UserRecord record = InTown(h, r =>
                {
                    r.User.UserName = "Me";
                    guild = NewGuild(h.Server.Store, "Knights", h.Server.Store.GetOrCreate("knight", h.Server.Data));
                });
                var panel = OpenGuild(h, "Knights", 1);
                // Join is shown because the player is not in this guild.
                Assert.True(Get<UIButton>(panel, "joinGuildButton").gameObject.activeSelf);

                panel.OnJoinGuildButtonClicked();
                h.RunUntil(() => h.MessageText != null);
                Assert.Equal(PriroRex.String("JOINEDGUILD_DESCRIPTION_SUCCESSFUL"), h.MessageText);
                // The join's wait ends with its reply, so no false connection failure follows it.
                Assert.False(h.Controller.UIManager.WaitSpinnerIsActive);
                // Dismisses the success message, which reopens the guild panel.
                ClickBoxButton("buttonOne");
                // The panel opens again on the player's own guild: two members, and Leave in place of Join.
                h.RunUntil(() => panel.GetComponentsInChildren<GuildMemberListItem>().Length == 2);
                Assert.Equal(guild.Info.Id, record.GuildId);
                Assert.True(Get<UIButton>(panel, "leaveGuildButton").gameObject.activeSelf);
                Assert.False(Get<UIButton>(panel, "joinGuildButton").gameObject.activeSelf);

                panel.OnLeaveGuildButtonClicked();
                // Confirms the leave in the message box.
                ClickBoxButton("buttonOne");
                h.RunUntil(() => h.TopPanel is SearchGuildsPanel);
                Assert.Null(record.GuildId);
                // Only the founding knight remains.
                Assert.Single(guild.Members);

                // A private guild: the request shows pending when the guild is opened again, until its admin's invite.
                using (var other = new OtherPlayer(h, "Rival"))
                {
                    // Rival's record was created by OtherPlayer, so it can found the private
                    // guild.
                    GuildRecord dragons = NewGuild(h.Server.Store, "Dragons", h.Server.Store.FindByName("Rival"));
                    dragons.Info.Privacy = Guild.Privacy.Private;
                    panel = OpenGuild(h, "Dragons", 1);
                    panel.OnJoinGuildButtonClicked();
                    // A private guild answers the join with a request rather than a membership.
                    h.RunUntil(() => h.MessageText == PriroRex.String("UI_JOIN_GUILD_REQUEST_SENT"));
                    ClickBoxButton("buttonOne");
                    panel.OnBackButtonClicked();
                    // Opening it again shows the request as pending.
                    panel = OpenGuild(h, "Dragons", 1);
                    Assert.Equal(PriroRex.String("UI_JOIN_GUILD_REQUEST_PENDING"), Get<UILabel>(panel, "joinLabel").text);

                    // The other client must be in the world before it can send the invite.
                    h.RunUntil(other.InWorld);
                    other.Invite("Me", dragons.Info.Id);
                    // Each check also steps the other client, which must keep running while the
                    // invite is handled.
                    h.RunUntil(() => other.InWorld() && record.GuildInvites.Contains(dragons.Info.Id));
                    panel.OnBackButtonClicked();
                    panel = OpenGuild(h, "Dragons", 1);
                    // Once invited, the player can join the private guild directly.
                    Assert.True(Get<UIButton>(panel, "joinGuildButton").isEnabled);
                    panel.OnJoinGuildButtonClicked();
                    h.RunUntil(() => h.MessageText == PriroRex.String("JOINEDGUILD_DESCRIPTION_SUCCESSFUL"));
                    Assert.Equal(dragons.Info.Id, record.GuildId);

                    // The admin's guild chat tells of the join, then of the leave.
                    ClickBoxButton("buttonOne");
                    h.RunUntil(() => Get<UIButton>(panel, "leaveGuildButton").gameObject.activeSelf);
                    panel.OnLeaveGuildButtonClicked();
                    ClickBoxButton("buttonOne");
                    // Each check steps the other client; GuildLines grows by one for each chat
                    // message it receives.
                    h.RunUntil(() => other.InWorld() && other.GuildLines.Count == 2);
                    Assert.Equal(new[] { PriroRex.String("GuildMessage_Join", "Me"), PriroRex.String("GuildMessage_Leave", "Me") }, other.GuildLines);
                }

                h.AssertNoExceptions();
            }
        }

        [Fact]
        public void AnAdminPromotesThenKicksAMemberAndTheRosterRefreshesEachTime()
        {
            using (var h = new GameHarness())
            {
                GuildRecord guild = null;
                UserRecord knight = null;
                // The player founds Knights with their own record, and the knight is added as a
                // plain member, both in its own GuildId and in the guild's member map.
                InTown(h, r =>
                {
                    r.User.UserName = "Me";
                    guild = NewGuild(h.Server.Store, "Knights", r);
                    knight = h.Server.Store.GetOrCreate("knight", h.Server.Data);
                    knight.User.UserName = "Knight";
                    knight.GuildId = guild.Info.Id;
                    guild.Members[knight.User.UserID] = Photon.MmoDemo.Common.Guild.MemberStatus.Member;
                });
                var panel = OpenGuild(h, "Knights", 2);
                int refreshed = 0;
                // Counts the guild rosters the client receives, so each action's refresh can be
                // awaited in turn.
                h.Game.ServerEvents.GuildReceived += (received, members, outstanding) => refreshed++;
                // The row is found again on each call, so every use sees the list as last shown.
                Func<GuildMemberListItem> row = () => panel.GetComponentsInChildren<GuildMemberListItem>().Single(x => x.guildMember.Name == "Knight");

                // Promote, and then confirm in the message box.
                row().OnPromoteButtonClicked();
                ClickBoxButton("buttonOne");
                h.RunUntil(() => refreshed == 1);
                // The server's member map and the refreshed row both show the knight as admin.
                Assert.Equal(Photon.MmoDemo.Common.Guild.MemberStatus.Admin, guild.Members[knight.User.UserID]);
                Assert.Equal(Photon.MmoDemo.Common.Guild.MemberStatus.Admin, row().guildMember.Status);

                row().OnKickButtonClicked();
                ClickBoxButton("buttonOne");
                // The kick's refresh is the second one, and it leaves only the player's row.
                h.RunUntil(() => refreshed == 2 && panel.GetComponentsInChildren<GuildMemberListItem>().Length == 1);
                Assert.Null(knight.GuildId);
                // No message box is left after the kick.
                Assert.Null(h.MessageText);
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
                    // The player founds Dragons and a squire is added as a member, so the player
                    // is the only admin of a guild that has other members.
                    guild = NewGuild(h.Server.Store, "Dragons", r);
                    guild.Members[h.Server.Store.GetOrCreate("squire", h.Server.Data).User.UserID] = Guild.MemberStatus.Member;
                });
                var panel = OpenGuild(h, "Dragons", 2);
                Assert.True(Get<UIButton>(panel, "leaveGuildButton").gameObject.activeSelf);

                panel.OnLeaveGuildButtonClicked();
                ClickBoxButton("buttonOne");
                // The server refuses the leave with this message.
                h.RunUntil(() => h.MessageText == PriroRex.String("ADMINLEAVE_DESCRIPTION_FAILED_FULL"));
                Assert.Equal(guild.Info.Id, record.GuildId);
                Assert.Equal(2, guild.Members.Count);
                // Membership, member count and the open panel all stay as they were.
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
                    // Only the OnEmote call is captured: the first argument is the item that
                    // emoted, the second the emote's id.
                    other.Listener.OnCall += (call, args) =>
                    {
                        if (call == "OnEmote")
                        {
                            source = (Item)args[0];
                            emote = (int)args[1];
                        }
                    };
                    // The other client must be in town before the emote, or it would not receive
                    // it.
                    h.RunUntil(other.InWorld);
                    EmoteWindow(h).GetComponentsInChildren<EmoteButton>().Single(x => x.emoteDef.Name == "Cheer").OnClicked();
                    // Each check steps the other client so that the emote can reach it.
                    h.RunUntil(() => other.InWorld() && emote != 0);

                    // Cheer arrives at the other client as emote 1, sent from the player's avatar.
                    Assert.Equal(1, emote);
                    Assert.Equal(h.Game.Avatar.Id, source.Id);
                    h.AssertNoExceptions();
                }
            }
        }

        [Fact]
        public void AGuildMatesChatLineShowsInTheWindowWithoutTheNextSend()
        {
            using (var h = new GameHarness())
            {
                GuildRecord guild = null;
                InTown(h, r => guild = NewGuild(h.Server.Store, "Knights", r));
                using (var other = new OtherPlayer(h, "Rival"))
                {
                    UserRecord rival = h.Server.Store.FindByName("Rival");
                    // Rival joins the player's guild by a change to the server records made after
                    // logging in.
                    rival.GuildId = guild.Info.Id;
                    guild.Members[rival.User.UserID] = Photon.MmoDemo.Common.Guild.MemberStatus.Member;
                    h.RunUntil(other.InWorld);
                    // The HUD's chat window.
                    var chat = h.Controller.UIManager.HUD.GetComponentInChildren<ChatMessageWindow>();

                    other.Say("hello from a mate");
                    var table = Get<UITable>(chat, "scrollTable");
                    // The line must appear while the player sends nothing; the check matches the
                    // text after whatever the window puts before it, and steps the other client
                    // each time.
                    h.RunUntil(() => other.InWorld() && table.GetComponentsInChildren<UILabel>().Any(x => x.text.EndsWith(" hello from a mate", StringComparison.Ordinal)));
                    h.AssertNoExceptions();
                }
            }
        }

        [Fact]
        public void ASecondPlayerInTheStageShowsInThePartyPanel()
        {
            using (var h = new GameHarness())
            {
                // Puts the player in a dungeon stage.
                DungeonJobTests.InStage(h);
                using (var other = new OtherPlayer(h, "Rival"))
                {
                    h.RunUntil(other.InWorld);
                    // The other client enters the same event difficulty and block as the player.
                    other.EnterEvent(h.Game.WorldData.EventDifficulty, h.Game.WorldData.BlockId);
                    var party = h.Controller.UIManager.HUD.GetComponentInChildren<PartyPanel>();
                    // The other client's step result is ignored here; only the party panel's row
                    // decides the wait.
                    h.RunUntil(() => { other.InWorld(); return party.GetComponentsInChildren<PartyPanelItem>().Length > 0; });

                    // Exactly one row: the other player, not the player.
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
                    // Steps the other client until a remote player's actor has its name text set,
                    // and keeps that actor.
                    h.RunUntil(() => other.InWorld() && (rival = UnityEngine.Object.FindObjectsOfType(typeof(Actor)).Cast<Actor>().FirstOrDefault(x => x.IsRemotePlayer && x.Item.Text.HasBeenSet)) != null);
                    Assert.Equal("Rival", rival.Item.Text.Value);
                    SerializableHero leader = h.Server.Store.FindByName("Rival").Leader;
                    // Changed on the server before the click, so the inspection must read these
                    // values.
                    leader.HeroExperience = 200;
                    leader.HeroEvolution = 1;

                    // Called as a tap on the actor would call it.
                    h.Controller.PlayerComponent.PlayerState.OnActorClicked(rival);
                    HUD hud = h.Controller.UIManager.HUD;
                    h.RunUntil(() => other.InWorld() && hud.remotePlayerMenu.Visible);
                    Assert.Equal("Rival", Get<UILabel>(hud.remotePlayerMenu, "userName").text);
                    Assert.Equal(h.Server.Data.Heroes[0].Id, hud.RemotePlayerData.heroId);
                    // The leader's attack and health as its hero card shows them at level 3, evolved once.
                    Assert.Equal(new[] { 18f, 180f }, new[] { hud.RemotePlayerData.attack, hud.RemotePlayerData.health });

                    // Viewing the stats opens the hero card panel.
                    hud.remotePlayerMenu.OnViewStatsClicked();
                    Assert.IsType<HeroCardPanel>(h.TopPanel);
                    h.AssertNoExceptions();
                }
            }
        }

        /// <summary>
        /// Opens the guild's panel by the HUD's guild button: the player's own guild at once, another by its name in the
        /// guild search; waits for its members.
        /// </summary>
        private static GuildPanel OpenGuild(GameHarness h, string name, int members)
        {
            // A search panel already on top is reused; otherwise the HUD's guild button opens the
            // panel.
            if (!(h.TopPanel is SearchGuildsPanel))
            {
                UICamera.Click(h.Controller.UIManager.HUD.guildButton);
            }
            // When the button opens the player's own guild directly, this cast gives null and the
            // search is skipped.
            var search = h.TopPanel as SearchGuildsPanel;
            if (search != null)
            {
                Get<UIInput>(search, "filterInput").value = name;
                search.OnSearchGuilds(); // as the prefab wires the button
                // Re-queried on every check, because the rows are built after the search reply
                // arrives.
                Func<GuildListItem> found = () => search.GetComponentsInChildren<GuildListItem>().FirstOrDefault(x => x.GuildData.Name == name);
                h.RunUntil(() => found() != null);
                found().OnClicked(); // as the prefab wires the row
            }
            var panel = Assert.IsType<GuildPanel>(h.TopPanel);
            // Waits for the exact member count, so a stale roster does not end the wait.
            h.RunUntil(() => panel.GetComponentsInChildren<GuildMemberListItem>().Length == members);
            return panel;
        }

        /// <summary>The emote window in the HUD's emote tray, once it has made its buttons.</summary>
        private static EmoteWindow EmoteWindow(GameHarness h)
        {
            var window = h.Controller.UIManager.HUD.GetComponentInChildren<EmoteWindow>();
            // The buttons are made after the window exists, so the test waits for them.
            h.RunUntil(() => window.GetComponentsInChildren<EmoteButton>().Any());
            return window;
        }

        /// <summary>
        /// A second player's client, bare as the client tests make it, logging into the town (its record says the tutorial
        /// is done); InWorld runs it one step, so a test runs it beside the game's frames. Operations sends through one
        /// Game: this client's operations go out with it swapped in.
        /// </summary>
        private sealed class OtherPlayer : IDisposable
        {
            /// <summary>
            /// Records the calls the game makes on its IGameListener.
            /// </summary>
            public readonly Tests.Client.Recorder Listener;
            /// <summary>The lines its guild chat would show, as the game makes them.</summary>
            public readonly List<string> GuildLines = new List<string>();
            private readonly Photon.MmoDemo.Client.Game game;
            private readonly Photon.MmoDemo.Client.Game main;

            public OtherPlayer(GameHarness h, string name)
            {
                UserRecord record = h.Server.Store.GetOrCreate("secret:" + name, h.Server.Data);
                record.User.UserName = name;
                record.TutorialDungeonDone = true;
                this.main = h.Game;
                // A bare client: a recording listener and an ItemTable that makes no actors.
                this.game = new Photon.MmoDemo.Client.Game(Tests.Client.Recorder.Create<IGameListener>(out this.Listener), new ItemTable(), new Settings { ApplicationName = "MmoDemo", LoadbalanceApplicationName = "Master" });
                // Operations goes on sending for the main game; this client's sends go through
                // Send.
                Operations.Game = this.main;
                this.game.ClientApiVersion = ClientConstants.ClientApiVersion;
                this.game.ClientSecret = name;
                // When raised during InWorld's Update, which runs through Send, this handler and
                // those below reach Operations with this client swapped in.
                this.game.ServerEvents.Connected += () => Operations.Authenticate(name, string.Empty, Platform.Android);
                // After authenticating, the client asks for the starting world.
                this.game.ServerEvents.Authenticated += (id, userName, lcn, token) => Operations.GetStartingWorld(1);
                // Each chat message adds one entry: the guild text that GuildMessage.Create makes
                // of it, or null where that returns null.
                this.game.ServerEvents.ChatMessage += args => this.GuildLines.Add(GuildMessage.Create(args)?.Message);
                this.Listener.OnCall = (call, args) =>
                {
                    // No scene is loaded here; the client marks itself connected and reports the
                    // world loaded, so the server can finish the entry.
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

            /// <summary>Invites the named player into this player's guild, as the inspection panel does.</summary>
            public void Invite(string name, string guildId)
            {
                this.Send(() => Operations.InvitePlayerToGuild(name, "inspection panel", guildId, Guild.Privacy.Private));
            }

            public bool InWorld()
            {
                // One update per call, so every call from a RunUntil condition advances this
                // client by one step.
                this.Send(this.game.Update);
                return this.game.State == GameState.WorldEntered;
            }

            public void Say(string text)
            {
                this.Send(() => Operations.SendChatMessage(text));
            }

            public void Dispose()
            {
                // Disconnects this client only; the main game is left as it is.
                this.game.Disconnect();
            }

            private void Send(Action action)
            {
                Operations.Game = this.game;
                // The finally block puts the main game back even when the action throws, so later
                // operations are not sent for this client.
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
            /// <summary>
            /// Keys hold the item type in the high 32 bits and the id in the low 32; for example,
            /// type 1 with id 5 gives 4294967301.
            /// </summary>
            private readonly Dictionary<long, Item> items = new Dictionary<long, Item>();

            public void Clear()
            {
                this.items.Clear();
            }

            public void AddItem(Item item)
            {
                // The id is cast to uint so that a negative id fills only the low 32 bits and does
                // not overwrite the type bits through sign extension.
                this.items[((long)item.Type << 32) | (uint)item.Id] = item;
            }

            public bool RemoveItem(Item item)
            {
                return this.items.Remove(((long)item.Type << 32) | (uint)item.Id);
            }

            /// <summary>
            /// This client shows no actors, so nothing is made.
            /// </summary>
            public void CreateActor(Item item)
            {
            }

            public bool TryGetItem(byte itemType, int itemid, out Item item)
            {
                return this.items.TryGetValue(((long)itemType << 32) | (uint)itemid, out item);
            }

            public MyItem GetMyItem()
            {
                // Gives the first MyItem stored, or null if there is none.
                return this.items.Values.OfType<MyItem>().FirstOrDefault();
            }
        }

    }
}
