// Replaces the Photon client library (ExitGames.Client.Photon): a peer that talks to its server over TCP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Connects to "host:port" over TCP whatever protocol is asked for, framing and encoding messages with
    /// Protocol. A background thread connects and reads; what it receives waits in a queue until
    /// Service or DispatchIncomingCommands hands it to the Listener on the calling thread. Operations
    /// wait until SendOutgoingCommands or Service. A ping each second measures RoundTripTime and,
    /// when the server answers it, the server's clock.
    /// </summary>
    public class PhotonPeer
    {
        private const int PingInterval = 1000;
        private const int DisconnectTimeout = 10000;

        private readonly object sync = new object();
        private readonly Queue<object> incoming = new Queue<object>();
        private readonly Queue<byte[]> outgoing = new Queue<byte[]>();
        private Connection connection;
        private long bytesIn;
        private long bytesOut;
        private volatile int roundTripTime;
        private volatile int serverTimeOffset;
        private volatile bool hasServerTime;

        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
        {
            Listener = listener;
            DebugOut = DebugLevel.ERROR;
            ChannelCount = 2;
            TrafficStatsIncoming = new TrafficStats();
            TrafficStatsOutgoing = new TrafficStats();
        }

        public IPhotonPeerListener Listener { get; set; }

        /// <summary>
        /// The most verbose level passed on to Listener.DebugReturn.
        /// </summary>
        public DebugLevel DebugOut { get; set; }

        /// <summary>
        /// Kept for the callers; every channel shares the one TCP stream.
        /// </summary>
        public byte ChannelCount { get; set; }

        public PeerStateValue PeerState { get; private set; }

        /// <summary>
        /// Smoothed ping round trip in milliseconds.
        /// </summary>
        public int RoundTripTime
        {
            get { return roundTripTime; }
        }

        /// <summary>
        /// The server's clock in milliseconds, estimated from its last pong; the local clock until one came.
        /// </summary>
        public int ServerTimeInMilliSeconds
        {
            get { return hasServerTime ? unchecked(Environment.TickCount + serverTimeOffset) : Environment.TickCount; }
        }

        public long BytesIn
        {
            get { return Interlocked.Read(ref bytesIn); }
        }

        public long BytesOut
        {
            get { return Interlocked.Read(ref bytesOut); }
        }

        /// <summary>
        /// While set, operations sent and messages received are counted in TrafficStatsOutgoing/Incoming.
        /// </summary>
        public bool TrafficStatsEnabled { get; set; }

        public TrafficStats TrafficStatsIncoming { get; private set; }

        public TrafficStats TrafficStatsOutgoing { get; private set; }

        public void TrafficStatsReset()
        {
            TrafficStatsIncoming = new TrafficStats();
            TrafficStatsOutgoing = new TrafficStats();
        }

        /// <summary>
        /// Starts connecting and returns at once; StatusCode.Connect, ExceptionOnConnect or
        /// TimeoutDisconnect follows through the listener. False when not disconnected or the address
        /// is not "host:port".
        /// </summary>
        public virtual bool Connect(string serverAddress, string applicationName)
        {
            int colon = serverAddress == null ? -1 : serverAddress.LastIndexOf(':');
            int port;
            if (PeerState != PeerStateValue.Disconnected || colon < 1 || !int.TryParse(serverAddress.Substring(colon + 1), out port))
            {
                Debug(DebugLevel.ERROR, "Connect(" + serverAddress + ") refused in state " + PeerState);
                return false;
            }

            string host = serverAddress.Substring(0, colon);
            var c = new Connection { Socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true } };
            lock (sync)
            {
                incoming.Clear();
                outgoing.Clear();
                connection = c;
            }

            hasServerTime = false;
            PeerState = PeerStateValue.Connecting;
            new Thread(() => Run(c, host, port, applicationName)) { IsBackground = true, Name = "PhotonPeer " + serverAddress }.Start();
            return true;
        }

        /// <summary>
        /// Closes the connection; StatusCode.Disconnect follows through the listener.
        /// </summary>
        public virtual void Disconnect()
        {
            Connection c = connection;
            if (c == null || PeerState == PeerStateValue.Disconnected)
            {
                return;
            }

            PeerState = PeerStateValue.Disconnected;
            Close(c, StatusCode.Disconnect, null);
        }

        /// <summary>
        /// Hands everything received to the listener, then sends what is queued.
        /// </summary>
        public virtual void Service()
        {
            while (DispatchIncomingCommands())
            {
            }

            SendOutgoingCommands();
        }

        /// <summary>
        /// Queues an operation; false when the peer is not connected. The parameters are encoded now.
        /// </summary>
        public virtual bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable, byte channelId)
        {
            if (PeerState != PeerStateValue.Connected)
            {
                Debug(DebugLevel.ERROR, "OpCustom(" + customOpCode + ") needs a connection, state is " + PeerState);
                return false;
            }

            byte[] message = Protocol.EncodeRequest(new OperationRequest { OperationCode = customOpCode, Parameters = customOpParameters });
            lock (sync)
            {
                outgoing.Enqueue(message);
            }

            if (TrafficStatsEnabled)
            {
                Interlocked.Increment(ref TrafficStatsOutgoing.totalCommandCount);
            }

            return true;
        }

        /// <summary>
        /// Sends the queued operations and a ping when one is due; reports a timeout when a server that
        /// answers pings has been silent too long. Returns whether anything is left to send (never).
        /// </summary>
        public virtual bool SendOutgoingCommands()
        {
            Connection c = connection;
            if (c == null || PeerState != PeerStateValue.Connected)
            {
                return false;
            }

            int now = Environment.TickCount;
            if (c.PingAnswered && now - c.LastReceive > DisconnectTimeout)
            {
                Close(c, StatusCode.TimeoutDisconnect, null);
                return false;
            }

            if (now - c.LastPing >= PingInterval)
            {
                c.LastPing = now;
                Send(c, Protocol.EncodePing(now));
            }

            byte[][] messages;
            lock (sync)
            {
                messages = outgoing.ToArray();
                outgoing.Clear();
            }

            foreach (byte[] message in messages)
            {
                Send(c, message);
            }

            return false;
        }

        /// <summary>
        /// Hands one received status, response or event to the listener; false when none waits.
        /// </summary>
        public virtual bool DispatchIncomingCommands()
        {
            object item;
            lock (sync)
            {
                if (incoming.Count == 0)
                {
                    return false;
                }

                item = incoming.Dequeue();
            }

            if (item is StatusCode)
            {
                var status = (StatusCode)item;
                PeerState = status == StatusCode.Connect ? PeerStateValue.Connected : PeerStateValue.Disconnected;
                Listener.OnStatusChanged(status);
            }
            else if (item is OperationResponse)
            {
                Listener.OnOperationResponse((OperationResponse)item);
            }
            else if (item is EventData)
            {
                Listener.OnEvent((EventData)item);
            }
            else
            {
                Debug(DebugLevel.ERROR, (string)item);
            }

            return true;
        }

        private void Debug(DebugLevel level, string message)
        {
            if (level <= DebugOut && Listener != null)
            {
                Listener.DebugReturn(level, message);
            }
        }

        /// <summary>
        /// The connection's own thread: connects, introduces the client, then reads until the end.
        /// </summary>
        private void Run(Connection c, string host, int port, string applicationName)
        {
            try
            {
                if (!c.Socket.ConnectAsync(host, port).Wait(DisconnectTimeout))
                {
                    Close(c, StatusCode.TimeoutDisconnect, null);
                    return;
                }

                c.Stream = new NetworkStream(c.Socket, true);
                c.LastReceive = c.LastPing = Environment.TickCount;
                byte[] init = Protocol.EncodeInit(applicationName);
                byte[] ping = Protocol.EncodePing(c.LastPing);
                lock (c)
                {
                    Protocol.WriteFrame(c.Stream, init);
                    Protocol.WriteFrame(c.Stream, ping);
                }

                Interlocked.Add(ref bytesOut, init.Length + ping.Length + 8);
                lock (sync)
                {
                    // Not after a Disconnect that came while connecting: its status is queued already.
                    if (c == connection && c.Closed == 0)
                    {
                        incoming.Enqueue(StatusCode.Connect);
                    }
                }
            }
            catch (Exception e)
            {
                Close(c, StatusCode.ExceptionOnConnect, e);
                return;
            }

            try
            {
                byte[] message;
                while ((message = Protocol.ReadFrame(c.Stream)) != null)
                {
                    Interlocked.Add(ref bytesIn, message.Length + 4);
                    c.LastReceive = Environment.TickCount;
                    Receive(c, message);
                }

                Close(c, StatusCode.DisconnectByServer, null);
            }
            catch (Exception e)
            {
                bool lost = e is IOException || e is SocketException || e is ObjectDisposedException;
                Close(c, lost ? StatusCode.DisconnectByServer : StatusCode.Exception, e);
            }
        }

        private void Receive(Connection c, byte[] message)
        {
            switch (Protocol.KindOf(message))
            {
                case Protocol.PongMessage:
                    int clientTime, serverTime;
                    Protocol.DecodePong(message, out clientTime, out serverTime);
                    int now = Environment.TickCount;
                    int sample = now - clientTime;
                    roundTripTime = c.PingAnswered ? (roundTripTime * 3 + sample) / 4 : sample;
                    serverTimeOffset = unchecked(serverTime + sample / 2 - now);
                    hasServerTime = true;
                    c.PingAnswered = true;
                    return;

                case Protocol.ResponseMessage:
                    Enqueue(c, Protocol.DecodeResponse(message));
                    break;

                case Protocol.EventMessage:
                    Enqueue(c, Protocol.DecodeEvent(message));
                    break;

                default:
                    throw new InvalidDataException("Unexpected message kind " + Protocol.KindOf(message));
            }

            if (TrafficStatsEnabled)
            {
                Interlocked.Increment(ref TrafficStatsIncoming.totalCommandCount);
            }
        }

        private void Send(Connection c, byte[] message)
        {
            try
            {
                lock (c)
                {
                    Protocol.WriteFrame(c.Stream, message);
                }

                Interlocked.Add(ref bytesOut, message.Length + 4);
            }
            catch (Exception e)
            {
                Close(c, StatusCode.DisconnectByServer, e);
            }
        }

        /// <summary>
        /// Queues an item unless a newer Connect has replaced the connection it came from.
        /// </summary>
        private void Enqueue(Connection c, object item)
        {
            lock (sync)
            {
                if (c == connection)
                {
                    incoming.Enqueue(item);
                }
            }
        }

        /// <summary>
        /// Closes a connection once, queueing the status (and the exception's text) for the listener.
        /// </summary>
        private void Close(Connection c, StatusCode status, Exception e)
        {
            if (Interlocked.Exchange(ref c.Closed, 1) != 0)
            {
                return;
            }

            if (e != null)
            {
                Exception cause = e.GetBaseException();
                Enqueue(c, status + ": " + cause.GetType().Name + ": " + cause.Message);
            }

            Enqueue(c, status);
            c.Socket.Dispose();
        }

        private sealed class Connection
        {
            public Socket Socket;
            public NetworkStream Stream;
            public int Closed;
            public volatile int LastReceive;
            public volatile int LastPing;
            public volatile bool PingAnswered;
        }
    }
}
