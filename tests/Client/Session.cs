using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using GameServerStandIn;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using Xunit;

namespace Tests.Client
{
    /// <summary>
    /// A Game as GameController makes it, with the game server stand-in to join: its master server on
    /// a free port, its game server on 5055, where the master sends clients (gamePort 0 leaves 5055 free).
    /// </summary>
    public sealed class Session : IDisposable
    {
        public const string Secret = "secret-1";

        public readonly Server Server;
        public readonly Game Game;
        public readonly Recorder Listener;
        private readonly ConcurrentQueue<string> serverLog = new ConcurrentQueue<string>();

        public Session(GameData data = null, int gamePort = Server.DefaultGamePort)
        {
            this.Server = new Server(data) { Log = this.serverLog.Enqueue };
            this.Server.Start(0, gamePort);
            Recorder actors;
            this.Game = new Game(Recorder.Create<IGameListener>(out this.Listener), Recorder.Create<IActorCollection>(out actors),
                new Settings { ApplicationName = "MmoDemo", LoadbalanceApplicationName = "Master" });
            this.Game.ClientApiVersion = 70;
            this.Game.ClientSecret = Secret;
            this.Game.ServerEvents.UserInfoReceived += u => this.User = u;
        }

        // The user the server sent last.
        public SerializableUser User { get; private set; }

        // Starts connecting to the master server, as GameController.ConnectToServer does.
        public void BeginConnect()
        {
            this.Game.Initialize();
            this.Game.ConnectToInstance("127.0.0.1:" + this.Server.MasterPort);
        }

        // Connects and logs in, as GameListener does on Connected.
        public void Authenticate()
        {
            this.Game.ServerEvents.Connected += () => Operations.Authenticate(Secret, "", Platform.Android);
            this.BeginConnect();
            this.Until(() => this.User != null);
        }

        /// <summary>
        /// Logs in and enters the starting world as GameListener and GameController do: GetStartingWorld,
        /// LoadWorld, WorldLoaded.
        /// </summary>
        public void EnterWorld()
        {
            this.Listener.OnCall = (name, args) =>
            {
                if (name == "LoadWorld")
                {
                    this.Game.SetConnectedState();
                    Operations.WorldLoaded();
                }
            };
            this.Authenticate();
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
                Assert.True(clock.ElapsedMilliseconds < 5000, "timed out; client: " + string.Join(" | ", this.Listener.Calls) + "; server: " + string.Join(" | ", this.serverLog));
                this.Game.Update();
                Thread.Sleep(1);
            }
        }

        public void Dispose()
        {
            this.Game.Disconnect();
            this.Server.Stop();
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
}
