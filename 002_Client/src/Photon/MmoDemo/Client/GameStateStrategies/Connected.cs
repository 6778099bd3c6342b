/*
 * Routes a Game's traffic while it is in the Connected state. Events, operation responses and peer
 * status changes arrive here and go either to SharedGameLogicStrategy handlers or to
 * game.ServerEvents callbacks. Successful responses are dispatched by operation code. Successful
 * codes not listed, and failures other than the recognised authentication codes, end at
 * game.OnUnexpectedOperationError. Each update pumps the peer with Service, and each send goes
 * straight to OpCustom. The class holds no fields, so the one static Instance can serve every
 * Game.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.MmoDemo.Common;
using Debug = UnityEngine.Debug;

namespace Photon.MmoDemo.Client.GameStateStrategies
{
    public class Connected : IGameLogicStrategy
    {
        public static readonly IGameLogicStrategy Instance = new Connected();

        public GameState State { get { return GameState.Connected; } }

        public void OnEventReceive(Game game, EventData eventData)
        {
            switch ((EventCode)eventData.Code)
            {
                // Inventory events are accepted and ignored in this state, so they do not reach
                // the unexpected-event handler.
                case EventCode.InventoryAction:
                    break;

                case EventCode.DebugServerMessage:
                    SharedGameLogicStrategy.HandleEventDebugServerMessage(game, eventData.Parameters);
                    break;

                case EventCode.AchievementData:
                    SharedGameLogicStrategy.HandleAchievementData(game, eventData.Parameters);
                    break;

                // Any event code not listed above, including values outside the EventCode enum, is
                // passed to the game as unexpected.
                default:
                    game.OnUnexpectedEventReceive(eventData);
                    break;
            }
        }

        public void OnOperationReturn(Game game, OperationResponse response)
        {
            var opCode = (OperationCode)response.OperationCode;
            var returnCode = (ReturnCode)response.ReturnCode;

            // Only Ok responses are dispatched to handlers. Each handled case returns, so an Ok
            // response with an unlisted code falls through to the failure switch below.
            if (returnCode == ReturnCode.Ok)
            {
                switch (opCode)
                {
                    case OperationCode.Authenticate:
                        this.HandleOperationResponseAuthenticate(opCode, game, response.Parameters);
                        return;
                    case OperationCode.WorldLoaded:
                        SharedGameLogicStrategy.OnResponseWorldLoaded(opCode, game, response.Parameters);
                        return;
                    case OperationCode.GetStartingWorld:
                        this.HandleOperationResponseGetStartingWorld(opCode, game, response.Parameters);
                        return;
                    case OperationCode.GetServerVersion:
                        this.HandleOperationResponseGetServerVersion(opCode, game, response.Parameters);
                        return;

                    case OperationCode.GetRpgStats:
                        SharedGameLogicStrategy.HandleOperationResponseGetRpgStats(opCode, game, response.Parameters);
                        return;

                    // Ping replies carry nothing to process; returning here keeps them from being
                    // reported as unexpected.
                    case OperationCode.Ping:
                        return;
                }
            }

            // Only Authenticate failures get specific handling. Every other non-Ok response, and
            // every Ok response left over from the switch above, goes straight to the
            // unexpected-error report at the end.
            switch (opCode)
            {
                case OperationCode.Authenticate:
                    switch (returnCode)
                    {
                        case ReturnCode.AlreadyBanned:
                            game.ServerEvents.OnUserBanned();
                            return;

                        case ReturnCode.InvalidVersion:
                            game.ServerEvents.OnInvalidApiVersion();
                            return;

                        case ReturnCode.UserAlreadyConnected:
                            game.ServerEvents.OnUserAlreadyConnected();
                            return;

                        case ReturnCode.MaintenienceWork:
                        case ReturnCode.ServicesDown:
                        case ReturnCode.AuthenticationException:
                            game.ServerEvents.OnServicesDownReceived();
                            return;

                        // An unrecognised authentication failure closes the connection and then
                        // breaks out, so it is also reported as an unexpected operation error.
                        default:
                            game.Disconnect();
                            break;
                    }
                    break;
            }

            game.OnUnexpectedOperationError(response);
        }

        private void HandleOperationResponseGetStartingWorld(OperationCode opCode, Game game, Dictionary<byte, object> returnValues)
        {
            SharedGameLogicStrategy.DoLoadWorldWithParameters(game, returnValues);
        }

        private void HandleOperationResponseAuthenticate(OperationCode opCode, Game game, Dictionary<byte, object> returnValues)
        {
            // The response must carry User, LCN, Token and eventStartedSinceLastTimeInTown. A
            // missing key throws from the dictionary indexer, and a value of the wrong type throws
            // from the cast. Listeners receive OnGetUser before OnGetAuthenticate.
            var serializableUser = new SerializableUser((Dictionary<object, object>)returnValues[(byte)ParameterCode.User], Debug.LogError);
            game.ServerEvents.OnGetUser(serializableUser);
            game.ServerEvents.OnGetAuthenticate(
                serializableUser.UserID,
                serializableUser.UserName,
                (string)returnValues[(byte)ParameterCode.LCN],
                (string)returnValues[(byte)ParameterCode.Token]);

            // This flag is read only after both user callbacks have fired.
            game.ServerEvents.OnEventStartedSinceLastTimeInTown((bool)returnValues[(byte)ParameterCode.eventStartedSinceLastTimeInTown]);
        }

        private void HandleOperationResponseGetServerVersion(OperationCode opCode, Game game, Dictionary<byte, object> returnValues)
        {
            game.ServerEvents.OnGetServerVersion((string)returnValues[(byte)ParameterCode.ServerVersion]);
        }

        public void OnPeerStatusCallback(Game game, StatusCode returnCode)
        {
            // Every status reported while connected is logged as an error; only the disconnect
            // codes and an exception, which closes the connection, end the session.
            switch (returnCode)
            {
                case StatusCode.TimeoutDisconnect:
                case StatusCode.DisconnectByServer:
                case StatusCode.DisconnectByServerUserLimit:
                case StatusCode.DisconnectByServerLogic:
                case StatusCode.Disconnect:
                case StatusCode.Exception:
                    game.DebugReturn(DebugLevel.ERROR, "Connected.OnPeerStatusCallback(): " + returnCode);
                    game.SetDisconnected(returnCode);
                    break;
                default:
                    game.DebugReturn(DebugLevel.ERROR, "Connected.OnPeerStatusCallback(): " + returnCode);
                    break;
            }
        }

        public void OnUpdatePeer(Game game)
        {
            // Service is called on every update, so incoming events and responses are only
            // delivered through the callbacks above while the game keeps calling OnUpdatePeer.
            game.Peer.Service();
        }

        public void SendOperation(Game game, OperationCode operationCode, Dictionary<byte, object> parameter, bool sendReliable, byte channelId)
        {
            // The operation code is narrowed to a byte for the wire. The reliability flag and
            // channel are forwarded unchanged.
            game.Peer.OpCustom((byte)operationCode, parameter, sendReliable, channelId);
        }
    }
}
