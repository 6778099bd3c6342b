/*
 * Runs the client's first connection stage against a load-balancing master server. Once the peer
 * connects, it sends a find-server request carrying the client's API version and secret. A
 * successful reply gives an address: the strategy then drops the master connection, resets the
 * game and connects to that instance. Disconnects and failed replies are passed to the game's
 * disconnect handling. One shared stateless instance serves every game.
 */
namespace Photon.MmoDemo.Client.GameStateStrategies
{
    using System.Collections.Generic;

    using ExitGames.Client.Photon;

    using LoadBalancing.Common.Operations;

    public class LoadBalancerStrategy : IGameLogicStrategy
    {
        /// <summary>
        /// Holds no fields, so one shared instance can serve any number of Game objects.
        /// </summary>
        public static readonly IGameLogicStrategy Instance = new LoadBalancerStrategy();

        public GameState State
        {
            get { return GameState.LoadBalancer; }
        }

        /// <summary>
        /// No events are expected at this stage, so every event is reported as unexpected.
        /// </summary>
        public void OnEventReceive(Game game, EventData @event)
        {
            game.OnUnexpectedEventReceive(@event);
        }

        public void OnPeerStatusCallback(Game game, StatusCode returnCode)
        {
            switch (returnCode)
            {
                // Connecting to the master server is what starts the lookup; nothing is sent
                // before this status arrives.
                case StatusCode.Connect:
                    {
                        // Key 1 carries the client API version and key 2 the client secret.
                        var optionContent = new Dictionary<byte, object>
                                                {
                                                    { (byte)1, game.ClientApiVersion },
                                                    { (byte)2, game.ClientSecret }
                                                };

                        this.SendOperation(game, OperationCode.ClientFindServer, optionContent, true, Settings.OperationChannel);
                        // Sends the queued request right away instead of waiting for the next
                        // Service call in OnUpdatePeer.
                        game.Peer.SendOutgoingCommands();
                        break;
                    }

                case StatusCode.Disconnect:
                    {
                        game.SetLoadbalanceDisconnected(returnCode);
                        break;
                    }

                // Disconnects started by the server, and timeouts, are logged as errors but
                // otherwise handled like a plain Disconnect.
                case StatusCode.DisconnectByServerLogic:
                case StatusCode.DisconnectByServer:
                case StatusCode.DisconnectByServerUserLimit:
                case StatusCode.TimeoutDisconnect:
                    {
                        game.DebugReturn(DebugLevel.ERROR, "LoadbalancerStrategy.OnPeerStatusCallback(): " + returnCode);
                        game.SetLoadbalanceDisconnected(returnCode);
                        break;
                    }

                // Any other status, such as an error code, is reported to listeners as a plain
                // Disconnect and logged.
                default:
                    {
                        game.ServerEvents.OnDisconnect(StatusCode.Disconnect);
                        game.DebugReturn(DebugLevel.ERROR, "LoadbalancerStrategy.OnPeerStatusCallback(): " + returnCode);
                        break;
                    }
            }
        }

        public void OnUpdatePeer(Game game)
        {
            game.Peer.Service();
        }

        /// <summary>
        /// Turns a find-server reply into a new connection; it is reached only after
        /// OnOperationReturn has checked for a zero return code.
        /// </summary>
        private static void HandleOperationReturnClientFindServer(Game game, OperationResponse response)
        {
            if (response.OperationCode == 55)
            {
                game.ServerEvents.OnDisconnect((StatusCode)Photon.MmoDemo.Common.GameConstants.DisconnectNoServer);
                game.Listener.LogError("No server returned by Master server.");
                return;
            }

            if (response.Parameters.ContainsKey((byte)1))
            {
                var serverAddress = (string)response.Parameters[(byte)1];

                game.Listener.LogDebug("Server Address from Load Balance = " + serverAddress);

                // The master connection is closed and the game reset before the new connect, so
                // the next connection begins from a reset game.
                game.Peer.Disconnect();
                game.Initialize();
                // The reply holds only a host, so a fixed port is appended before connecting.
                game.ConnectToInstance(serverAddress + ":5055");
            }
            else
            {
                game.Listener.LogError("Didn't find the address key");
            }
        }

        public void OnOperationReturn(Game game, OperationResponse response)
        {
            // Any nonzero return code ends the session before the operation code is checked,
            // whatever operation it belongs to.
            if (response.ReturnCode != 0)
            {
                game.Listener.LogError("Couldn't retrieve a server from the master server");
                game.SetDisconnected(StatusCode.DisconnectByServer);
                return;
            }

            var operationCode = (OperationCode)response.OperationCode;

            switch (operationCode)
            {
                case OperationCode.ClientFindServer:
                    {
                        HandleOperationReturnClientFindServer(game, response);
                        break;
                    }

                default:
                    {
                        game.OnUnexpectedOperationError(response);
                        break;
                    }
            }
        }

        public void SendOperation(Game game, OperationCode operationCode, Dictionary<byte, object> parameter, bool sendReliable, byte channelId)
        {
            game.Peer.OpCustom((byte)operationCode, parameter, sendReliable, channelId);
        }

        public void SendOperation(Game game, Photon.MmoDemo.Common.OperationCode operationCode, Dictionary<byte, object> parameter, bool sendReliable, byte channelId)
        {
        }
    }
}
