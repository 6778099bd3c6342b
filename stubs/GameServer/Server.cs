// Stands in for the game's servers: the master server that hands out a game server, and the game server (127.0.0.1 only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;
using Photon.MmoDemo.Common;

namespace GameServerStandIn
{
    /// <summary>
    /// Listens on 127.0.0.1 at the master port and the game port and serves each connection on its own
    /// thread with the Photon replacement's protocol. The master answers ClientFindServer with
    /// 127.0.0.1; the game server answers operations through Handlers. Requests are handled one at a
    /// time (one lock over the store), as is the ticker that runs the worlds' enemies, so handlers need
    /// no locking of their own.
    /// </summary>
    public sealed class Server
    {
        public const int DefaultMasterPort = 29372;
        public const int DefaultGamePort = 5055;

        internal readonly object Sync = new object();
        internal readonly Dictionary<string, Session> Online = new Dictionary<string, Session>();
        internal readonly World Town;
        // The event's one end: its duration from when the stand-in starts.
        internal readonly DateTime EventEnd;
        private readonly List<TcpListener> listeners = new List<TcpListener>();
        private readonly List<Session> sessions = new List<Session>();
        private int nextAvatarId = 1000;
        private Timer ticker;

        public Server(GameData data = null)
        {
            Data = data ?? new GameData();
            Store = new Store();
            Log = Console.WriteLine;
            Town = new World { Scene = Data.TownScene, InstanceId = "town", Type = WorldType.Town, WorldId = 1 };
            EventEnd = DateTime.UtcNow.AddMinutes(Data.Event.Duration);
        }

        public GameData Data { get; private set; }

        public Store Store { get; private set; }

        /// <summary>
        /// Where connections, logins and handler errors are reported (the console by default).
        /// </summary>
        public Action<string> Log { get; set; }

        /// <summary>
        /// There is no store to check a purchase receipt with, so every purchase is refused as unpaid unless a test
        /// sets this.
        /// </summary>
        public bool AcceptsPurchaseReceipts { get; set; }

        /// <summary>
        /// The ports bound by Start (useful when 0 asked for any free port).
        /// </summary>
        public int MasterPort { get; private set; }

        public int GamePort { get; private set; }

        public void Start(int masterPort = DefaultMasterPort, int gamePort = DefaultGamePort)
        {
            MasterPort = Listen(masterPort, true);
            GamePort = Listen(gamePort, false);
            ticker = new Timer(x => Tick(), null, TickMilliseconds, TickMilliseconds);
            Log("Game server stand-in: master on 127.0.0.1:" + MasterPort + ", game server on 127.0.0.1:" + GamePort);
        }

        /// <summary>
        /// Stops listening and closes every connection; the store is kept.
        /// </summary>
        public void Stop()
        {
            List<Session> open;
            lock (Sync)
            {
                listeners.ForEach(x => x.Stop());
                listeners.Clear();
                if (ticker != null)
                {
                    ticker.Dispose();
                    ticker = null;
                }

                open = new List<Session>(sessions);
            }

            open.ForEach(x => x.Close());
        }

        // How often the worlds' enemies move and hit back.
        internal const int TickMilliseconds = 100;

        internal int NewAvatarId()
        {
            return ++nextAvatarId;
        }

        // Runs the worlds' enemies under the store's lock, like a request.
        private void Tick()
        {
            lock (Sync)
            {
                try
                {
                    Handlers.Tick(this);
                }
                catch (Exception e)
                {
                    Log("World tick failed: " + e);
                }
            }
        }

        private int Listen(int port, bool master)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            listeners.Add(listener);
            new Thread(() => Accept(listener, master)) { IsBackground = true, Name = (master ? "master " : "game ") + port }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private void Accept(TcpListener listener, bool master)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    var session = new Session(this, client, master);
                    lock (Sync)
                    {
                        sessions.Add(session);
                    }

                    new Thread(session.Run) { IsBackground = true, Name = "session " + client.Client.RemoteEndPoint }.Start();
                }
            }
            catch (SocketException)
            {
                // Stop closed the listener.
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
                // Stop came between two accepts: the listener is no longer listening.
            }
        }

        internal void Ended(Session session)
        {
            lock (Sync)
            {
                sessions.Remove(session);
                Handlers.LeaveWorld(session);
                Session online;
                if (session.Record != null && Online.TryGetValue(session.Record.User.UserID, out online) && online == session)
                {
                    Online.Remove(session.Record.User.UserID);
                }
            }
        }
    }

    /// <summary>
    /// One client connection: reads frames, answers pings with the server clock, and answers each
    /// request with a response carrying the request's code. Events a handler queues with After go out
    /// after that response.
    /// </summary>
    internal sealed class Session
    {
        private readonly Server server;
        private readonly TcpClient client;
        private readonly Stream stream;
        private readonly bool master;
        private readonly object writeLock = new object();
        private readonly List<byte[]> later = new List<byte[]>();

        public Session(Server server, TcpClient client, bool master)
        {
            this.server = server;
            this.client = client;
            this.master = master;
            stream = client.GetStream();
        }

        public Server Server
        {
            get { return server; }
        }

        public GameData Data
        {
            get { return server.Data; }
        }

        public Store Store
        {
            get { return server.Store; }
        }

        // The logged-in user; null before Authenticate.
        public UserRecord Record;

        public int AvatarId;

        // The world the avatar is in (after WorldLoaded), and the one the client was told to load next.
        public World World;

        public World Pending;

        public float[] Position = new float[3];

        public int Revision = 1;

        // The avatar in its world: its health, the item it targets, the throwable it carries (a model id,
        // 0 for none) and when each of its spells is ready again.
        public int Health;

        public int MaxHealth;

        public bool Dead;

        public Npc Target;

        public int CarriedModel;

        public readonly Dictionary<int, DateTime> Cooldowns = new Dictionary<int, DateTime>();

        // AchievementComplete events held while the client loads its next world.
        public readonly List<Dictionary<byte, object>> Completions = new List<Dictionary<byte, object>>();

        // Set by a handler to close the connection once its reply is sent.
        public bool DisconnectAfterReply;

        public void Run()
        {
            try
            {
                byte[] message;
                while ((message = Protocol.ReadFrame(stream)) != null)
                {
                    switch (Protocol.KindOf(message))
                    {
                        case Protocol.PingMessage:
                            Send(Protocol.EncodePong(Protocol.DecodePing(message), Environment.TickCount));
                            break;

                        case Protocol.RequestMessage:
                            Handle(Protocol.DecodeRequest(message));
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is SocketException || e is ObjectDisposedException))
                {
                    server.Log("Connection dropped: " + e.Message);
                }
            }
            finally
            {
                Close();
                server.Ended(this);
            }
        }

        public void Close()
        {
            client.Close();
        }

        // Sends an event to this client now.
        public void Event(EventCode code, Dictionary<byte, object> parameters)
        {
            Send(Protocol.EncodeEvent(new EventData { Code = (byte)code, Parameters = parameters }));
        }

        // Sends an event to this client after the response to the request being handled.
        public void After(EventCode code, Dictionary<byte, object> parameters)
        {
            later.Add(Protocol.EncodeEvent(new EventData { Code = (byte)code, Parameters = parameters }));
        }

        // Sends, after the response to the request being handled, a response to another operation that the
        // client did not ask for (as InterestAreaAttached).
        public void AfterResponse(OperationCode code, Dictionary<byte, object> parameters)
        {
            later.Add(Protocol.EncodeResponse(new OperationResponse { OperationCode = (byte)code, Parameters = parameters }));
        }

        private void Send(byte[] message)
        {
            try
            {
                lock (writeLock)
                {
                    Protocol.WriteFrame(stream, message);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                Close();
            }
        }

        private void Handle(OperationRequest request)
        {
            OperationResponse response;
            var parameters = request.Parameters ?? new Dictionary<byte, object>();
            lock (server.Sync)
            {
                later.Clear();
                try
                {
                    response = master ? Handlers.Master(request.OperationCode) : Handlers.Handle(this, request.OperationCode, parameters);
                }
                catch (Exception e)
                {
                    server.Log("Operation " + request.OperationCode + " (" + (OperationCode)request.OperationCode + ") failed: " + e);
                    later.Clear();
                    response = Handlers.Fail(ReturnCode.Fatal);
                    response.DebugMessage = e.Message;
                }

                if (response != null)
                {
                    response.OperationCode = request.OperationCode;
                    response.Parameters = response.Parameters ?? new Dictionary<byte, object>();
                    Send(Protocol.EncodeResponse(response));
                }

                later.ForEach(Send);
                later.Clear();
            }

            if (DisconnectAfterReply)
            {
                Close();
            }
        }
    }
}
