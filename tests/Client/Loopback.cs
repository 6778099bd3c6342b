using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using Xunit;

namespace Tests.Client
{
    /// <summary>
    /// A server of the test's own on 127.0.0.1: takes one client, speaks the Photon replacement's
    /// protocol, and answers each request with what Reply returns (no answer for null).
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly TcpListener listener;
        private TcpClient client;

        public LoopbackServer(int port, Func<OperationRequest, OperationResponse> reply)
        {
            this.Reply = reply;
            this.Requests = new List<OperationRequest>();
            this.listener = new TcpListener(IPAddress.Loopback, port);
            // Tests one after another bind the same game-server port.
            this.listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            this.listener.Start();
            Task.Run(this.Serve);
        }

        public Func<OperationRequest, OperationResponse> Reply { get; set; }

        public List<OperationRequest> Requests { get; private set; }

        public string ApplicationName { get; private set; }

        public int Port
        {
            get { return ((IPEndPoint)this.listener.LocalEndpoint).Port; }
        }

        public static OperationResponse Answer(OperationRequest request, ReturnCode code, Dictionary<byte, object> parameters = null)
        {
            return new OperationResponse { OperationCode = request.OperationCode, ReturnCode = (short)code, Parameters = parameters ?? new Dictionary<byte, object>() };
        }

        /// <summary>
        /// Closes the client's connection from the server's side.
        /// </summary>
        public void Drop()
        {
            this.client.Close();
        }

        public void Dispose()
        {
            this.listener.Stop();
            if (this.client != null)
            {
                this.client.Close();
            }
        }

        private void Serve()
        {
            try
            {
                this.client = this.listener.AcceptTcpClient();
                var stream = this.client.GetStream();
                byte[] message;
                while ((message = Protocol.ReadFrame(stream)) != null)
                {
                    if (Protocol.KindOf(message) == Protocol.InitMessage)
                    {
                        this.ApplicationName = Protocol.DecodeInit(message);
                    }
                    else if (Protocol.KindOf(message) == Protocol.RequestMessage)
                    {
                        var request = Protocol.DecodeRequest(message);
                        lock (this.Requests)
                        {
                            this.Requests.Add(request);
                        }

                        var response = this.Reply(request);
                        if (response != null)
                        {
                            Protocol.WriteFrame(stream, Protocol.EncodeResponse(response));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The test ended the connection or the server.
            }
        }
    }

    /// <summary>
    /// Stands in for the game's listener and actor collection: records the calls and answers with
    /// defaults; OnCall lets a test act on one.
    /// </summary>
    public class Recorder : DispatchProxy
    {
        public readonly List<string> Calls = new List<string>();

        public Action<string, object[]> OnCall;

        public static T Create<T>(out Recorder recorder)
        {
            T proxy = DispatchProxy.Create<T, Recorder>();
            recorder = (Recorder)(object)proxy;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            this.Calls.Add(method.Name + (args.Length > 0 ? ": " + args[0] : ""));
            if (this.OnCall != null)
            {
                this.OnCall(method.Name, args);
            }

            return method.ReturnType != typeof(void) && method.ReturnType.IsValueType ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }

    /// <summary>
    /// A Game as GameController makes it, connected through a master server to a game server,
    /// both loopback servers. The game server is at port 5055, where the master sends clients.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public const int ApiVersion = 70;
        public const string Secret = "secret-1";

        public Session()
        {
            this.Game = new Game(Recorder.Create<IGameListener>(out this.Listener), Recorder.Create<IActorCollection>(out this.Actors),
                new Settings { ApplicationName = "MmoDemo", LoadbalanceApplicationName = "Master" });
            this.Game.ClientApiVersion = ApiVersion;
            this.Game.ClientSecret = Secret;
            this.Master = new LoopbackServer(0, r => LoopbackServer.Answer(r, ReturnCode.Ok, new Dictionary<byte, object> { { 1, "127.0.0.1" } }));
            this.GameServer = new LoopbackServer(5055, r => null);
        }

        public readonly Game Game;
        public readonly Recorder Listener;
        public readonly Recorder Actors;
        public readonly LoopbackServer Master;
        public readonly LoopbackServer GameServer;

        public void Connect()
        {
            this.Game.Initialize();
            this.Game.ConnectToInstance("127.0.0.1:" + this.Master.Port);
            this.Until(() => this.Game.State == GameState.Connected);
        }

        /// <summary>
        /// Connects and enters a world as GameListener and GameController do: GetStartingWorld,
        /// LoadWorld, WorldLoaded.
        /// </summary>
        public void EnterWorld()
        {
            this.Connect();
            this.GameServer.Reply = r => (OperationCode)r.OperationCode == OperationCode.GetStartingWorld
                ? LoopbackServer.Answer(r, ReturnCode.Ok, new Dictionary<byte, object> { { 30, "Town" }, { 16, "town-1" }, { 52, new int[0] }, { 53, new int[0] }, { 55, new int[0] } })
                : LoopbackServer.Answer(r, ReturnCode.Ok, WorldLoadedReply());
            this.Listener.OnCall = (name, args) =>
            {
                if (name == "LoadWorld")
                {
                    this.Game.SetConnectedState();
                    Operations.WorldLoaded();
                }
            };
            Operations.GetStartingWorld(1);
            this.Until(() => this.Game.State == GameState.WorldEntered);
        }

        /// <summary>
        /// Runs Game.Update as the frames would, until done holds (at most 5 s).
        /// </summary>
        public void Until(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.ElapsedMilliseconds < 5000, "timed out; calls: " + string.Join(" | ", this.Listener.Calls));
                this.Game.Update();
                Thread.Sleep(2);
            }
        }

        public void Dispose()
        {
            this.Game.Disconnect();
            this.Master.Dispose();
            this.GameServer.Dispose();
        }

        private static Dictionary<byte, object> WorldLoadedReply()
        {
            return new Dictionary<byte, object>
            {
                { (byte)ParameterCode.WorldTopLeft, new float[] { 0, 0, 0 } },
                { (byte)ParameterCode.WorldBottomRight, new float[] { 100, 10, 100 } },
                { (byte)ParameterCode.Position, new float[] { 5, 0, 5 } },
                { (byte)ParameterCode.Rotation, new float[] { 1, 0, 0, 0 } },
                { (byte)ParameterCode.WorldType, (int)WorldType.Town },
                { (byte)ParameterCode.WorldMinExtents, new float[] { 0, 0, 0 } },
                { (byte)ParameterCode.WorldMaxExtents, new float[] { 100, 10, 100 } },
                { (byte)ParameterCode.WorldId, 3 },
                { (byte)ParameterCode.EventDifficulty, 0 },
                { (byte)ParameterCode.BlockId, 0 },
                { (byte)ParameterCode.StageAffinity, 0 },
                { (byte)ParameterCode.ExpectedDeckPower, 0 },
                { 43, User().Serialize() },
                { 11, 77 },
                { 132, 0L },
                { 33, new Dictionary<object, object>[0] },
                { 34, new bool[0] }
            };
        }

        public static SerializableUser User()
        {
            var user = new SerializableUser { UserID = "u1", UserName = "Ann", MaxHeroListSize = 20, SummonSlotsUnlocked = 1 };
            user.Heroes.Add(new SerializableHero { HeroDefinitionId = 4, HeroInstanceId = "h1" });
            return user;
        }
    }
}
