using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ExitGames.Client.Photon;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using Xunit;

namespace Tests.Client
{
    /// <summary>
    /// The network client's jobs, run from Game through the Photon replacement to loopback servers
    /// and back into ServerEvents. One class: every test takes the game-server port.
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
                s.Game.ServerEvents.Loadbalance += () => raised.Add("Loadbalance");
                s.Game.ServerEvents.Connected += () => raised.Add("Connected");

                s.Connect();
                s.Until(() => s.GameServer.ApplicationName != null);

                Assert.Equal(new[] { "Loadbalance", "Connected" }, raised);
                var find = Assert.Single(s.Master.Requests);
                Assert.Equal((byte)LoadBalancing.Common.Operations.OperationCode.ClientFindServer, find.OperationCode);
                Assert.Equal(Session.ApiVersion, find.Parameters[1]);
                Assert.Equal(Session.Secret, find.Parameters[2]);
                Assert.Equal("Master", s.Master.ApplicationName);
                Assert.Equal("MmoDemo", s.GameServer.ApplicationName);
            }
        }

        [Fact]
        public void AuthenticatingRaisesTheUser()
        {
            using (var s = new Session())
            {
                s.GameServer.Reply = r => LoopbackServer.Answer(r, ReturnCode.Ok, new Dictionary<byte, object>
                {
                    { (byte)ParameterCode.User, Session.User().Serialize() },
                    { (byte)ParameterCode.LCN, "lcn" },
                    { (byte)ParameterCode.Token, "token" },
                    { (byte)ParameterCode.eventStartedSinceLastTimeInTown, true }
                });
                SerializableUser user = null;
                string[] authenticated = null;
                s.Game.ServerEvents.Connected += () => Operations.Authenticate(Session.Secret, "", Platform.Android);
                s.Game.ServerEvents.UserInfoReceived += u => user = u;
                s.Game.ServerEvents.Authenticated += (id, name, lcn, token) => authenticated = new[] { id, name, lcn, token };

                s.Connect();
                s.Until(() => authenticated != null);

                var request = Assert.Single(s.GameServer.Requests);
                Assert.Equal((byte)OperationCode.Authenticate, request.OperationCode);
                Assert.Equal(Session.ApiVersion, request.Parameters[(byte)ParameterCode.ApiVersion]);
                Assert.Equal(Session.Secret, request.Parameters[(byte)ParameterCode.PlayerCredentialSecret]);
                Assert.Equal(new[] { "u1", "Ann", "lcn", "token" }, authenticated);
                Assert.Equal(4, user.GetHeroByInstanceId("h1").HeroDefinitionId);
                Assert.Equal(20, user.MaxHeroListSize);
            }
        }

        [Fact]
        public void EnteringAWorldMakesTheAvatar()
        {
            using (var s = new Session())
            {
                WorldData world = null;
                bool? startingWorld = null;
                s.Game.WorldDataSet += w => world = w;
                s.Game.ServerEvents.WorldEntered += b => startingWorld = b;

                s.EnterWorld();

                Assert.Equal(3, world.WorldId);
                Assert.True(startingWorld);
                Assert.False(s.Game.IsTutorialDungeon);
                Assert.Equal(77, s.Game.Avatar.Id);
                Assert.Equal(new float[] { 5, 0, 5 }, s.Game.Avatar.Position);
                Assert.Contains("OnNewAvatarSet", s.Listener.Calls);
                Assert.True(s.Game.Avatar.MoveAbsolute(new float[] { 6, 0, 6 }, new float[] { 1, 0, 0, 0 }, new float[3]));
                Assert.False(s.Game.Avatar.MoveAbsolute(new float[] { -1, 0, 6 }, new float[] { 1, 0, 0, 0 }, new float[3]));
            }
        }

        [Fact]
        public void SearchingGuildsRaisesTheGuildList()
        {
            using (var s = new Session())
            {
                s.EnterWorld();
                var guild = new SerializableGuild { Id = "g1", Name = "Owls", Description = "", Privacy = Guild.Privacy.Private, IconId = 2, MemberCount = 5, Ranking = -1, EventPoints = 40 };
                s.GameServer.Reply = r => LoopbackServer.Answer(r, ReturnCode.Ok, new Dictionary<byte, object>
                {
                    { (byte)ParameterCode.GuildListData, new[] { guild.Serialize() } },
                    { (byte)ParameterCode.OpenGuildList, false }
                });
                List<SerializableGuild> guilds = null;
                s.Game.ServerEvents.GuildListReceived += (list, openOnly) => guilds = list;

                Operations.SearchGuilds("Ow");
                s.Until(() => guilds != null);

                Assert.Equal("Ow", s.GameServer.Requests.Last().Parameters[(byte)ParameterCode.Text]);
                Assert.Equal("Owls", Assert.Single(guilds).Name);
                Assert.Equal(Guild.Privacy.Private, guilds[0].Privacy);
                Assert.Equal(40, guilds[0].EventPoints);
            }
        }

        [Fact]
        public void UpdatingADeckRaisesTheDeck()
        {
            using (var s = new Session())
            {
                s.EnterWorld();
                s.GameServer.Reply = r => LoopbackServer.Answer(r, ReturnCode.Ok, new Dictionary<byte, object>
                {
                    { (byte)ParameterCode.HeroDeckIndex, r.Parameters[(byte)ParameterCode.DeckIndex] },
                    { (byte)ParameterCode.UserHeroDeck, r.Parameters[(byte)ParameterCode.Deck] }
                });
                var deck = new SerializableDeck(new Dictionary<object, object>());
                deck.SetHero(DeckSlot.Leader, "h1");
                deck.SetHero(DeckSlot.Supporter2, "h2");
                int index = -1;
                SerializableDeck updated = null;
                s.Game.ServerEvents.DeckUpdate += (i, d) => { index = i; updated = d; };

                Operations.SendDeckUpdate(2, deck);
                s.Until(() => updated != null);

                Assert.Equal(2, index);
                Assert.Equal("h1", updated.GetInstanceIdForSlot(DeckSlot.Active));
                Assert.Equal(DeckSlot.Supporter2, updated.GetSlotForHeroInstanceId("h2"));
                Assert.Equal(DeckSlot.PASSIVE_ABILITY, updated.GetSlotForHeroInstanceId("h3"));
            }
        }

        [Fact]
        public void ARefusedMasterConnectionRaisesDisconnectedAndALaterConnectGoesToTheMaster()
        {
            using (var s = new Session())
            {
                var closed = new TcpListener(IPAddress.Loopback, 0);
                closed.Start();
                int port = ((IPEndPoint)closed.LocalEndpoint).Port;
                closed.Stop();
                StatusCode? status = null;
                s.Game.ServerEvents.Disconnected += c => status = c;

                s.Game.Initialize();
                s.Game.ConnectToInstance("127.0.0.1:" + port);
                s.Until(() => status != null);

                Assert.Equal(StatusCode.Disconnect, status);
                Assert.Equal(GameState.Disconnected, s.Game.State);
                s.Connect();
                Assert.Single(s.Master.Requests);
            }
        }

        [Fact]
        public void ADroppedMasterConnectionRaisesLoadbalanceDisconnected()
        {
            using (var s = new Session())
            {
                s.Master.Reply = r =>
                {
                    s.Master.Drop();
                    return null;
                };
                int? reason = null;
                s.Game.ServerEvents.LoadbalanceDisconnected += c => reason = c;

                s.Game.Initialize();
                s.Game.ConnectToInstance("127.0.0.1:" + s.Master.Port);
                s.Until(() => reason != null);

                Assert.Equal((int)StatusCode.DisconnectByServer, reason);
                Assert.Equal(GameState.Disconnected, s.Game.State);
            }
        }

        [Fact]
        public void ADroppedGameServerConnectionRaisesDisconnected()
        {
            using (var s = new Session())
            {
                s.Connect();
                s.Until(() => s.GameServer.ApplicationName != null);
                StatusCode? status = null;
                s.Game.ServerEvents.Disconnected += c => status = c;

                s.GameServer.Drop();
                s.Until(() => status != null);

                Assert.Equal(StatusCode.DisconnectByServer, status);
                Assert.Equal(GameState.Disconnected, s.Game.State);
            }
        }

        [Fact]
        public void RefusedAuthenticationRaisesItsEventOrDisconnects()
        {
            using (var s = new Session())
            {
                var refusals = new Queue<ReturnCode>(new[] { ReturnCode.AlreadyBanned, ReturnCode.ErrorRequestNoAccess });
                s.GameServer.Reply = r => LoopbackServer.Answer(r, refusals.Dequeue());
                var raised = new List<string>();
                s.Game.ServerEvents.UserBanned += () => raised.Add("UserBanned");
                s.Game.ServerEvents.UnassignedHandlerError += m => raised.Add("Unassigned");
                s.Game.ServerEvents.Disconnected += c => raised.Add("Disconnected " + c);

                s.Connect();
                Operations.Authenticate(Session.Secret, "", Platform.Android);
                s.Until(() => raised.Count == 1);
                Operations.Authenticate(Session.Secret, "", Platform.Android);
                s.Until(() => raised.Count == 3);

                Assert.Equal(new[] { "UserBanned", "Unassigned", "Disconnected Disconnect" }, raised);
            }
        }

        [Fact]
        public void FailedRepliesRaiseTheFailureEvents()
        {
            using (var s = new Session())
            {
                s.EnterWorld();
                var codes = new Dictionary<OperationCode, ReturnCode>
                {
                    { OperationCode.SearchGuilds, ReturnCode.DbOperationFailed },
                    { OperationCode.JoinGuild, ReturnCode.ErrorRequestNoAccess },
                    { OperationCode.LeaveGuild, ReturnCode.GuildAdminCannotLeave },
                    { OperationCode.SellHeroes, ReturnCode.ErrorHeroLocked },
                    { OperationCode.GetGuild, ReturnCode.ErrorUserNotFound }
                };
                s.GameServer.Reply = r => LoopbackServer.Answer(r, codes[(OperationCode)r.OperationCode]);
                var raised = new List<string>();
                var events = s.Game.ServerEvents;
                events.GuildListReceivedFailed += () => raised.Add("GuildListReceivedFailed");
                events.GuildJoinFailed += () => raised.Add("GuildJoinFailed");
                events.GuildAdminLeaveFailed += () => raised.Add("GuildAdminLeaveFailed");
                events.SellHeroError += c => raised.Add("SellHeroError " + c);
                events.GuildReceivedFailed += () => raised.Add("GuildReceivedFailed");
                events.UnassignedHandlerError += m => raised.Add("Unassigned");

                Operations.SearchGuilds("x");
                Operations.JoinGuild("Owls");
                Operations.LeaveGuild();
                Operations.SellHeroes("h1");
                Operations.GetGuild("Owls", "g1");
                s.Until(() => raised.Count == 6);

                Assert.Equal(new[] { "GuildListReceivedFailed", "GuildJoinFailed", "GuildAdminLeaveFailed", "SellHeroError " + ReturnCode.ErrorHeroLocked, "GuildReceivedFailed", "Unassigned" }, raised);
            }
        }
    }
}
