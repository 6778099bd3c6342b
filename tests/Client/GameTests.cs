using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ExitGames.Client.Photon;
using GameServerStandIn;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using Xunit;

namespace Tests.Client
{
    /// <summary>
    /// The network client's jobs, run from Game through the Photon replacement to the game server
    /// stand-in and back into ServerEvents. One collection: the tests take the game-server port.
    /// </summary>
    [Collection("Game server port 5055")]
    public class GameTests
    {
        [Fact]
        public void ConnectingGoesThroughTheMasterServerToTheGameServer()
        {
            using (var s = new Session())
            {
                var raised = new List<string>();
                // The handler records Game.State at the moment the event fires, so the assertion
                // also shows that the state is LoadBalancer during Loadbalance and Connected
                // during Connected.
                s.Game.ServerEvents.Loadbalance += () => raised.Add("Loadbalance " + s.Game.State);
                s.Game.ServerEvents.Connected += () =>
                {
                    raised.Add("Connected " + s.Game.State);
                    // The version request is sent from inside the Connected handler, so it goes to
                    // the game server only after the master server has handed the client over.
                    Operations.GetServerVersion();
                };
                s.Game.ServerEvents.ServerVersionReceived += v => raised.Add("Version " + v);

                s.BeginConnect();
                // Three entries means all three events have fired; the list keeps them in the
                // order they fired.
                s.Until(() => raised.Count == 3);

                Assert.Equal(new[] { "Loadbalance LoadBalancer", "Connected Connected", "Version 1.0-stand-in" }, raised);
            }
        }

        [Fact]
        public void AuthenticatingRaisesTheUser()
        {
            using (var s = new Session())
            {
                SerializableUser user = null;
                string[] authenticated = null;
                // Logs in as soon as the game server connection is up, the same way
                // Session.Authenticate does.
                s.Game.ServerEvents.Connected += () => Operations.Authenticate(Session.Secret, "", Platform.Android);
                s.Game.ServerEvents.UserInfoReceived += u => user = u;
                s.Game.ServerEvents.Authenticated += (id, name, lcn, token) => authenticated = new[] { id, name, lcn, token };

                s.BeginConnect();
                s.Until(() => authenticated != null);

                // The first Authenticated argument must be the same id as the user that was sent,
                // and the fourth (the token) must not be empty.
                Assert.Equal(user.UserID, authenticated[0]);
                Assert.NotEmpty(authenticated[3]);
                Assert.Equal(20, user.MaxHeroListSize);
                // Looks up the hero instance in the Leader slot of the first deck; its definition
                // must be the first hero in the server's GameData.
                var leader = user.Decks[0].GetInstanceIdForSlot(DeckSlot.Leader);
                Assert.Equal(s.Server.Data.Heroes[0].Id, user.GetHeroByInstanceId(leader).HeroDefinitionId);
            }
        }

        [Fact]
        public void EnteringTheStartingWorldMakesTheAvatar()
        {
            using (var s = new Session())
            {
                WorldData world = null;
                bool? startingWorld = null;
                s.Game.WorldDataSet += w => world = w;
                s.Game.ServerEvents.WorldEntered += b => startingWorld = b;

                s.EnterWorld();

                Assert.Equal(WorldType.Dungeon, world.Type);
                Assert.True(startingWorld);
                Assert.True(s.Game.IsTutorialDungeon);
                Assert.Contains("OnNewAvatarSet", s.Listener.Calls);
                // A new float[3] is all zeros, so the avatar is expected to start at the origin.
                Assert.Equal(new float[3], s.Game.Avatar.Position);
                // The rotation {0,0,0,1} is the identity quaternion; a move to (6,0,6) is
                // accepted, while an x of 5000 makes MoveAbsolute return false.
                Assert.True(s.Game.Avatar.MoveAbsolute(new float[] { 6, 0, 6 }, new float[] { 0, 0, 0, 1 }, new float[3]));
                Assert.False(s.Game.Avatar.MoveAbsolute(new float[] { 5000, 0, 6 }, new float[] { 0, 0, 0, 1 }, new float[3]));
            }
        }

        [Fact]
        public void SearchingGuildsRaisesTheGuildList()
        {
            using (var s = new Session())
            {
                // The guild is put straight into the server store before login, so the search has
                // something to find.
                s.Server.Store.Guilds["g1"] = NewGuild("g1", "Owls");
                List<SerializableGuild> guilds = null;
                s.Game.ServerEvents.GuildListReceived += (list, openOnly) => guilds = list;
                s.EnterWorld();

                // The fragment "ow" is expected to match "Owls".
                Operations.SearchGuilds("ow");
                s.Until(() => guilds != null);

                Assert.Equal(new[] { "g1 Owls" }, guilds.Select(g => g.Id + " " + g.Name));
            }
        }

        [Fact]
        public void UpdatingADeckRaisesDeckUpdateAndADeckOfUnknownHeroesIsUnexpected()
        {
            using (var s = new Session())
            {
                int index = -1;
                SerializableDeck updated = null;
                var unexpected = new List<string>();
                s.Game.ServerEvents.DeckUpdate += (i, d) => { index = i; updated = d; };
                s.Game.ServerEvents.UnassignedHandlerError += unexpected.Add;
                s.EnterWorld();
                // Session.User is set from UserInfoReceived during login, so the first hero comes
                // from the user that was sent last.
                string hero = s.User.Heroes[0].HeroInstanceId;
                var deck = new SerializableDeck(new Dictionary<object, object>());

                // Starts from an empty deck and puts one known hero in Supporter2, then asks to
                // store it as deck 1.
                deck.SetHero(DeckSlot.Supporter2, hero);
                Operations.SendDeckUpdate(1, deck);
                s.Until(() => updated != null);
                // The same deck object is reused with an unknown hero as Leader; this second
                // update is expected to fail, and the failure arrives through
                // UnassignedHandlerError.
                deck.SetHero(DeckSlot.Leader, "no-such-hero");
                Operations.SendDeckUpdate(1, deck);
                s.Until(() => unexpected.Count == 1);

                // The failed update raises no DeckUpdate, so index and updated still hold the
                // values from the first, successful update.
                Assert.Equal(1, index);
                Assert.Equal(DeckSlot.Supporter2, updated.GetSlotForHeroInstanceId(hero));
                Assert.Contains(ReturnCode.DeckUpdateFailed.ToString(), unexpected[0]);
            }
        }

        [Fact]
        public void RenamingThePlayerToATakenNameIsRejectedWithASuggestion()
        {
            using (var s = new Session())
            {
                // Creates a second user record in the store and names it Bob, so that name is
                // taken.
                s.Server.Store.GetOrCreate("other", s.Server.Data).User.UserName = "Bob";
                var raised = new List<string>();
                s.Game.ServerEvents.PendingPlayerNameAccepted += () => raised.Add("Accepted");
                // Records the return code and whether the suggested name starts with the taken
                // name; the suggestion itself is not fixed.
                s.Game.ServerEvents.PendingPlayerNameRejected += (suggested, code) => raised.Add(code + " " + suggested.StartsWith("Bob"));
                s.EnterWorld();

                // Both requests are sent before waiting; the replies are expected back in the
                // order the requests were sent.
                Operations.ChangePlayerName("Ann");
                Operations.ChangePlayerName("Bob");
                s.Until(() => raised.Count == 2);

                Assert.Equal(new[] { "Accepted", ReturnCode.AlreadyInUse + " True" }, raised);
            }
        }

        [Fact]
        public void CreatingAGuildWhoseNameIsUsedFailsAndAFreeNameMakesIt()
        {
            using (var s = new Session())
            {
                s.Server.Store.Guilds["g1"] = NewGuild("g1", "Owls");
                var raised = new List<string>();
                var events = s.Game.ServerEvents;
                events.GuildCreated += g => raised.Add("Created " + g.Name);
                events.GuildOperationComplete += c => raised.Add("Complete " + c);
                // Any reply that reaches no named handler adds "Unexpected", and that would break
                // the expected list.
                events.UnassignedHandlerError += m => raised.Add("Unexpected");
                s.EnterWorld();

                // "Owls" already exists and must fail with GuildAlreadyExists; "Hawks" must raise
                // GuildCreated first and then a Success completion.
                Operations.CreateGuild("Owls", 1, "", Guild.Privacy.Public);
                Operations.CreateGuild("Hawks", 1, "", Guild.Privacy.Public);
                s.Until(() => raised.Count == 3);

                Assert.Equal(new[] { "Complete " + ReturnCode.GuildAlreadyExists, "Created Hawks", "Complete " + ReturnCode.Success }, raised);
            }
        }

        [Fact]
        public void BuyingAPremiumPackFailsWithoutEnoughCurrency()
        {
            // A starting premium balance of zero makes the first purchase fail for lack of
            // currency.
            var data = new GameData();
            data.Rpg.StartingPremiumCurrency = 0;
            using (var s = new Session(data))
            {
                var raised = new List<string>();
                var events = s.Game.ServerEvents;
                events.PremiumPackPurchaseSuccess += () => raised.Add("Success");
                events.PremiumPackPurchaseFailure += c => raised.Add("Failure " + c);
                events.UnassignedHandlerError += m => raised.Add("Unexpected");
                s.EnterWorld();

                // All three requests are sent before waiting; the assertion fixes the order of the
                // four events they raise.
                Operations.InitiatePremiumPackPurchase(1);
                Operations.InitiatePremiumPackPurchase(2, true);
                Operations.InitiatePremiumPackPurchase(1, true);
                s.Until(() => raised.Count == 4);

                Assert.Equal(new[] { "Failure " + ReturnCode.NotEnoughPremiumCurrency, "Failure " + ReturnCode.InsufficientBalance, "Unexpected", "Success" }, raised);
            }
        }

        [Fact]
        public void FailedGuildAndHeroRepliesRaiseTheirFailureEvents()
        {
            using (var s = new Session())
            {
                var raised = new List<string>();
                var events = s.Game.ServerEvents;
                events.GuildAdminLeaveFailed += () => raised.Add("GuildAdminLeaveFailed");
                events.GuildJoinFailed += () => raised.Add("GuildJoinFailed");
                events.GuildReceivedFailed += () => raised.Add("GuildReceivedFailed");
                events.SellHeroError += c => raised.Add("SellHeroError " + c);
                events.UnassignedHandlerError += m => raised.Add("Unexpected");
                s.EnterWorld();
                // The player is the only admin of a guild with another member.
                var other = s.Server.Store.GetOrCreate("other", s.Server.Data);
                var guild = NewGuild("g1", "Owls");
                guild.Members[s.User.UserID] = Guild.MemberStatus.Admin;
                guild.Members[other.User.UserID] = Guild.MemberStatus.Member;
                s.Server.Store.ById[s.User.UserID].GuildId = other.GuildId = "g1";
                s.Server.Store.Guilds["g1"] = guild;

                // Leaving as the only admin while another member remains is expected to fail;
                // "Hawks" is no guild, so joining it and fetching it both fail.
                Operations.LeaveGuild();
                Operations.JoinGuild("Hawks");
                Operations.GetGuild("Hawks", "");
                // Selling an unknown hero instance is expected to be refused with BadParameter.
                Operations.SellHeroes("no-such-hero");
                s.Until(() => raised.Count == 4);

                Assert.Equal(new[] { "GuildAdminLeaveFailed", "GuildJoinFailed", "GuildReceivedFailed", "SellHeroError " + ReturnCode.BadParameter }, raised);
            }
        }

        [Fact]
        public void RefusedConnectionsRaiseDisconnected()
        {
            using (var s = new Session(gamePort: 0))
            {
                var raised = new List<string>();
                s.Game.ServerEvents.Loadbalance += () => raised.Add("Loadbalance");
                s.Game.ServerEvents.Disconnected += c => raised.Add("Disconnected " + c);

                // No master server, then a master that sends the client to a game port no one listens on.
                var closed = new TcpListener(IPAddress.Loopback, 0);
                closed.Start();
                closed.Stop();
                s.Game.Initialize();
                // A refused master connection is expected to give Loadbalance followed by
                // Disconnected with Disconnect.
                s.Game.ConnectToInstance("127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port);
                s.Until(() => raised.Count == 2);
                // The real master server answers and sends the client on to 5055, where the
                // refused connection gives ExceptionOnConnect.
                s.BeginConnect();
                s.Until(() => raised.Count == 4);

                Assert.Equal(new[] { "Loadbalance", "Disconnected Disconnect", "Loadbalance", "Disconnected ExceptionOnConnect" }, raised);
                Assert.Equal(GameState.Disconnected, s.Game.State);
            }
        }

        [Fact]
        public void DroppedConnectionsRaiseLoadbalanceDisconnectedOrDisconnected()
        {
            using (var s = new Session())
            {
                var raised = new List<string>();
                // The argument is cast to StatusCode so that its name is printed instead of a
                // number.
                s.Game.ServerEvents.LoadbalanceDisconnected += c => raised.Add("LoadbalanceDisconnected " + (StatusCode)c + " " + s.Game.State);
                s.Game.ServerEvents.Disconnected += c => raised.Add("Disconnected " + c + " " + s.Game.State);

                // A master server of the test's own drops the client unanswered, then the game server goes.
                var master = new TcpListener(IPAddress.Loopback, 0);
                master.Start();
                s.Game.Initialize();
                s.Game.ConnectToInstance("127.0.0.1:" + ((IPEndPoint)master.LocalEndpoint).Port);
                using (var client = master.AcceptTcpClient())
                {
                    Protocol.ReadFrame(client.GetStream());
                    Protocol.ReadFrame(client.GetStream());
                }

                master.Stop();
                // Losing the master server is expected to raise LoadbalanceDisconnected with
                // DisconnectByServer and leave the state at Disconnected.
                s.Until(() => raised.Count == 1);
                s.Authenticate();
                s.Server.Stop();
                s.Until(() => raised.Count == 2);

                Assert.Equal(new[] { "LoadbalanceDisconnected DisconnectByServer Disconnected", "Disconnected DisconnectByServer Disconnected" }, raised);
            }
        }

        [Fact]
        public void APeerNoticeKeepsTheSessionWhileConnectedAndInTheWorld()
        {
            // A queue warning, as the Photon library reports one under load; the stand-in raises none.
            var queueWarning = (StatusCode)1033;
            using (var s = new Session())
            {
                List<SerializableGuild> guilds = null;
                s.Game.ServerEvents.GuildListReceived += (list, openOnly) => guilds = list;
                // Reports the warning once while connected and once after entering the world.
                s.Game.ServerEvents.Connected += () => s.Game.OnStatusChanged(queueWarning);
                s.EnterWorld();
                s.Game.OnStatusChanged(queueWarning);
                // A later request is still answered and the state stays WorldEntered, so the
                // warning did not end the session.
                Operations.SearchGuilds("ow");
                s.Until(() => guilds != null);

                Assert.Equal(GameState.WorldEntered, s.Game.State);
            }
        }

        [Fact]
        public void RefusedAuthenticationRaisesItsEventOrDisconnects()
        {
            // Each request takes the next code from the queue; a third request would make Dequeue
            // throw inside Serve, which catches the exception and stops serving.
            var refusals = new Queue<ReturnCode>(new[] { ReturnCode.AlreadyBanned, ReturnCode.ErrorRequestNoAccess });
            using (var s = new Session(gamePort: 0))
            using (new LoopbackGameServer(r => refusals.Dequeue()))
            {
                var raised = new List<string>();
                s.Game.ServerEvents.UserBanned += () => raised.Add("UserBanned");
                s.Game.ServerEvents.UnassignedHandlerError += m => raised.Add("Unexpected");
                s.Game.ServerEvents.Disconnected += c => raised.Add("Disconnected " + c);

                s.BeginConnect();
                // Waits for the game server connection without logging in automatically, so each
                // Authenticate below gets exactly one queued refusal.
                s.Until(() => s.Game.State == GameState.Connected);
                // AlreadyBanned is expected to raise UserBanned.
                Operations.Authenticate(Session.Secret, "", Platform.Android);
                s.Until(() => raised.Count == 1);
                // ErrorRequestNoAccess has no named event; the test expects an Unexpected entry
                // followed by a disconnect.
                Operations.Authenticate(Session.Secret, "", Platform.Android);
                s.Until(() => raised.Count == 3);

                Assert.Equal(new[] { "UserBanned", "Unexpected", "Disconnected Disconnect" }, raised);
            }
        }

        /// <summary>
        /// Builds a guild record with an empty description and no members; callers add members
        /// where a test needs them.
        /// </summary>
        private static GuildRecord NewGuild(string id, string name)
        {
            return new GuildRecord { Info = new SerializableGuild { Id = id, Name = name, Description = "" } };
        }
    }
}
