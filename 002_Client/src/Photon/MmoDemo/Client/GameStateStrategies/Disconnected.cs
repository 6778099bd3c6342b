/*
 * Handles a Game while it is disconnected. Incoming events and operation responses are handed to
 * the game's unexpected-input handlers, outgoing operations are dropped, and status callbacks are
 * only logged as warnings. The class holds no fields, so the one static Instance can serve every
 * Game.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.MmoDemo.Common;

namespace Photon.MmoDemo.Client.GameStateStrategies
{
    public class Disconnected : IGameLogicStrategy
    {
        public static readonly IGameLogicStrategy Instance = new Disconnected();

        public GameState State { get { return GameState.Disconnected; } }

        public void OnEventReceive(Game gameLogic, EventData @event)
        {
            gameLogic.OnUnexpectedEventReceive(@event);
        }

        public void OnOperationReturn(Game gameLogic, OperationResponse operationResponse)
        {
            gameLogic.OnUnexpectedPhotonReturn(operationResponse);
        }

        /// <summary>
        /// Operations requested while disconnected are discarded without error or notice to the
        /// caller.
        /// </summary>
        public void SendOperation(Game game, OperationCode operationCode, Dictionary<byte, object> parameter, bool sendReliable, byte channelId)
        {
        }

        public void OnPeerStatusCallback(Game game, StatusCode returnCode)
        {
            game.DebugReturn(DebugLevel.WARNING, "Disconnected.OnPeerStatusCallback(): " + returnCode);
        }

        /// <summary>
        /// The peer is not serviced in this state, so nothing is received or dispatched here.
        /// </summary>
        public void OnUpdatePeer(Game gameLogic)
        {
        }
    }
}
