// Replaces the Photon client library (ExitGames.Client.Photon): the callbacks a PhotonPeer makes.
namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Called on the thread that runs PhotonPeer.Service or DispatchIncomingCommands.
    /// </summary>
    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);

        void OnOperationResponse(OperationResponse operationResponse);

        void OnStatusChanged(StatusCode statusCode);

        void OnEvent(EventData eventData);
    }
}
