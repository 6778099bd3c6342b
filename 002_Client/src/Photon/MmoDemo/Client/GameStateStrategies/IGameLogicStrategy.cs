/*
 * Contract for one client connection state. It reports its GameState, takes the Game instance with
 * each received event, operation response, peer status and update tick, and sends operations.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.MmoDemo.Common;

namespace Photon.MmoDemo.Client.GameStateStrategies
{
    public interface IGameLogicStrategy
    {
        GameState State { get; }
        void OnEventReceive(Game gameLogic, EventData eventData);
        void OnOperationReturn(Game gameLogic, OperationResponse operationResponse);
        void OnPeerStatusCallback(Game gameLogic, StatusCode returnCode);
        void OnUpdatePeer(Game gameLogic);        
        void SendOperation(Game game, OperationCode operationCode, Dictionary<byte, object> parameter, bool sendReliable, byte channelId);
    }
}
