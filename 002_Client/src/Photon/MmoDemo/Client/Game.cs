using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.MmoDemo.Client.GameStateStrategies;
using Photon.MmoDemo.Common;

namespace Photon.MmoDemo.Client
{
    /// <summary>
    /// The client's connection to the game: it owns the Photon peer, listens to it, and hands what
    /// the peer reports to the strategy of the current GameState. A session goes LoadBalancer (on
    /// the master server, asking for a game server), WaitForConnect (connecting to that game
    /// server, which Game handles itself), Connected (logged in, loading a world), WorldEntered,
    /// and Disconnected when it ends.
    /// </summary>
    /// <remarks>
    /// Use: new Game(listener, actors, settings); Initialize(); ConnectToInstance(master address);
    /// then Update() every frame, which services the peer.
    /// </remarks>
    public class Game : IPhotonPeerListener
    {
        private readonly Settings settings;
        private readonly Dictionary<byte, InterestArea> cameras = new Dictionary<byte, InterestArea>();
        private IGameLogicStrategy strategy = GameStateStrategies.Disconnected.Instance;
        private bool worldEnteredSinceConnect;

        /// <summary>
        /// The new Game becomes the one Operations sends through.
        /// </summary>
        public Game(IGameListener listener, IActorCollection actors, Settings settings)
        {
            this.Listener = listener;
            this.Actors = actors;
            this.settings = settings;
            this.ServerEvents = new ServerEvents();
            this.ServerEvents.WorldLoaded += this.OnWorldLoaded;
            this.State = GameState.Disconnected;
            Operations.Game = this;
        }

        /// <summary>
        /// Raised by SetStateWorldEntered with the world entered, before the WorldEntered event.
        /// </summary>
        public event System.Action<WorldData> WorldDataSet;

        public GameState State { get; private set; }

        public ServerEvents ServerEvents { get; private set; }

        public IGameListener Listener { get; private set; }

        public IActorCollection Actors { get; private set; }

        /// <summary>
        /// Null until Initialize.
        /// </summary>
        public PhotonPeer Peer { get; private set; }

        /// <summary>
        /// The player's avatar, made when a world is loaded; null before.
        /// </summary>
        public MyItem Avatar { get; private set; }

        /// <summary>
        /// The world entered last; null before the first.
        /// </summary>
        public WorldData WorldData { get; private set; }

        /// <summary>
        /// True in the tutorial dungeon: the one dungeon entered through no event block (every
        /// other dungeon is entered through a block of an event).
        /// </summary>
        public bool IsTutorialDungeon
        {
            get { return this.WorldData != null && this.WorldData.Type == WorldType.Dungeon && this.WorldData.BlockId == 0; }
        }

        /// <summary>
        /// Sent to the master server and with Authenticate.
        /// </summary>
        public int ClientApiVersion { get; set; }

        /// <summary>
        /// The player's credential, sent to the master server.
        /// </summary>
        public string ClientSecret { get; set; }

        /// <summary>
        /// Makes the peer on the first call; every call forgets the previous world's items and
        /// interest areas. The state stays as it is. The peer is kept from one connection to the
        /// next: connecting it again drops what the previous connection left unread.
        /// </summary>
        public void Initialize()
        {
            if (this.Peer == null)
            {
                this.Peer = new PhotonPeer(this, ConnectionProtocol.Udp);
            }

            this.ClearCache();
        }

        /// <summary>
        /// Connects to "host:port" (after Initialize): to the game server when the master server
        /// has just named it (state LoadBalancer), otherwise to the master server. The outcome
        /// comes through Update, as a refused address does.
        /// </summary>
        public void ConnectToInstance(string serverAddress)
        {
            string applicationName;
            if (this.State == GameState.LoadBalancer)
            {
                // WaitForConnect has no strategy of its own: Connected's services the peer, and
                // OnStatusChanged takes the connect.
                this.SetState(GameState.WaitForConnect, Connected.Instance);
                applicationName = this.settings.ApplicationName;
            }
            else
            {
                this.SetState(GameState.LoadBalancer, LoadBalancerStrategy.Instance);
                this.ServerEvents.OnLoadbalance();
                applicationName = this.settings.LoadbalanceApplicationName;
            }

            if (!this.Peer.Connect(serverAddress, applicationName))
            {
                this.OnStatusChanged(StatusCode.ExceptionOnConnect);
            }
        }

        /// <summary>
        /// Ends the connection; the strategy of the state hears of it through Update.
        /// </summary>
        public void Disconnect()
        {
            if (this.Peer != null)
            {
                this.Peer.Disconnect();
            }
        }

        /// <summary>
        /// Services the peer (sends what is queued, hands on what came), as the current state does it.
        /// </summary>
        public void Update()
        {
            this.strategy.OnUpdatePeer(this);
        }

        public void SendOperation(OperationCode operationCode, Dictionary<byte, object> parameter, bool sendReliable, byte channelId)
        {
            this.strategy.SendOperation(this, operationCode, parameter, sendReliable, channelId);
        }

        /// <summary>
        /// Logged in and out of any world: a world is being loaded.
        /// </summary>
        public void SetConnectedState()
        {
            this.SetState(GameState.Connected, Connected.Instance);
        }

        public void SetStateWorldEntered(WorldData worldData)
        {
            bool startingWorld = !this.worldEnteredSinceConnect;
            this.worldEnteredSinceConnect = true;
            this.WorldData = worldData;
            if (this.Avatar != null)
            {
                this.Avatar.SetPositions(worldData.SpawnPosition, worldData.SpawnRotation, new float[3], this.Peer.ServerTimeInMilliSeconds);
            }

            this.SetState(GameState.WorldEntered, WorldEntered.Instance);
            var worldDataSet = this.WorldDataSet;
            if (worldDataSet != null)
            {
                worldDataSet(worldData);
            }

            this.ServerEvents.OnWorldEntered(startingWorld);
        }

        /// <summary>
        /// The server took the avatar out of the world; still logged in.
        /// </summary>
        public void SetWorldExited()
        {
            this.SetConnectedState();
        }

        /// <summary>
        /// The game-server session ended: closes the peer and raises Disconnected.
        /// </summary>
        public void SetDisconnected(StatusCode statusCode)
        {
            this.SetState(GameState.Disconnected, GameStateStrategies.Disconnected.Instance);
            this.Disconnect();
            this.ServerEvents.OnDisconnect(statusCode);
        }

        /// <summary>
        /// The master-server connection ended or failed: raises LoadbalanceDisconnected.
        /// </summary>
        public void SetLoadbalanceDisconnected(StatusCode statusCode)
        {
            this.SetState(GameState.Disconnected, GameStateStrategies.Disconnected.Instance);
            this.ServerEvents.OnLoadbalanceDisconnected(statusCode);
        }

        public void OnUnexpectedOperationError(OperationResponse operationResponse)
        {
            this.ServerEvents.OnUnassignedHandlerError("Unexpected reply to operation " + operationResponse.OperationCode + " (" + (OperationCode)operationResponse.OperationCode
                + ") in state " + this.State + ": return code " + operationResponse.ReturnCode + " (" + (ReturnCode)operationResponse.ReturnCode + ") " + operationResponse.DebugMessage);
        }

        public void OnUnexpectedEventReceive(EventData eventData)
        {
            this.ServerEvents.OnUnassignedHandlerError("Unexpected event " + eventData.Code + " (" + (EventCode)eventData.Code + ") in state " + this.State);
        }

        public void OnUnexpectedPhotonReturn(OperationResponse operationResponse)
        {
            this.ServerEvents.OnUnassignedHandlerError("Unexpected reply to operation " + operationResponse.OperationCode + " in state " + this.State + ": return code " + operationResponse.ReturnCode);
        }

        /// <summary>
        /// Forgets the items of the world left and the interest areas that showed them.
        /// </summary>
        public void ClearCache()
        {
            this.Actors.Clear();
            this.cameras.Clear();
        }

        /// <summary>
        /// The interest area with that id, once the server attached it.
        /// </summary>
        public bool TryGetCamera(byte cameraId, out InterestArea interestArea)
        {
            return this.cameras.TryGetValue(cameraId, out interestArea);
        }

        /// <summary>
        /// The server attached the client's interest area (id 0: attach requests name none) to
        /// the item.
        /// </summary>
        public void OnCameraAttached(int itemId, byte itemType)
        {
            InterestArea camera;
            if (!this.cameras.TryGetValue(0, out camera))
            {
                camera = new InterestArea(0);
                this.cameras.Add(0, camera);
            }

            camera.AttachedItemId = itemId;
            camera.AttachedItemType = itemType;
        }

        public void OnCameraDetached()
        {
            InterestArea camera;
            if (this.cameras.TryGetValue(0, out camera))
            {
                camera.AttachedItemId = null;
            }
        }

        public void DebugReturn(DebugLevel level, string message)
        {
            switch (level)
            {
                case DebugLevel.ERROR:
                    this.Listener.LogError(message);
                    break;
                case DebugLevel.WARNING:
                    this.Listener.LogWarning(message);
                    break;
                case DebugLevel.INFO:
                    this.Listener.LogInfo(message);
                    break;
                default:
                    this.Listener.LogDebug(message);
                    break;
            }
        }

        public void OnOperationResponse(OperationResponse operationResponse)
        {
            this.strategy.OnOperationReturn(this, operationResponse);
        }

        public void OnEvent(EventData eventData)
        {
            this.strategy.OnEventReceive(this, eventData);
        }

        /// <summary>
        /// The game-server connect is Game's own: no strategy waits for it. A master connection
        /// that ends in any other way than its strategy handles (a refusal, say) still ends the
        /// LoadBalancer state, so the next ConnectToInstance goes to the master server again.
        /// </summary>
        public void OnStatusChanged(StatusCode statusCode)
        {
            if (this.State == GameState.WaitForConnect)
            {
                if (statusCode == StatusCode.Connect)
                {
                    this.worldEnteredSinceConnect = false;
                    this.SetConnectedState();
                    this.ServerEvents.OnConnected();
                }
                else
                {
                    this.SetDisconnected(statusCode);
                }

                return;
            }

            this.strategy.OnPeerStatusCallback(this, statusCode);
            if (this.State == GameState.LoadBalancer && statusCode != StatusCode.Connect)
            {
                this.SetState(GameState.Disconnected, GameStateStrategies.Disconnected.Instance);
            }
        }

        /// <summary>
        /// The avatar of the world loaded: the player's own item, under the id the server gave it.
        /// </summary>
        private void OnWorldLoaded(WorldLoadedEventArgs args)
        {
            this.Avatar = new MyItem(args.entityId, (byte)ItemType.Avatar, this);
            this.Actors.AddItem(this.Avatar);
            this.Listener.OnNewAvatarSet();
        }

        private void SetState(GameState state, IGameLogicStrategy newStrategy)
        {
            this.State = state;
            this.strategy = newStrategy;
        }
    }
}
