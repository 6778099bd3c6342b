// Replaces the Photon client library (ExitGames.Client.Photon): the codes a peer reports and is set up with.
namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Connection status reported to IPhotonPeerListener.OnStatusChanged. Disconnect is 1025, the value
    /// the game's panels compare against.
    /// </summary>
    public enum StatusCode
    {
        ExceptionOnConnect = 1023,
        Connect = 1024,
        Disconnect = 1025,
        Exception = 1026,
        TimeoutDisconnect = 1040,
        DisconnectByServer = 1041,
        DisconnectByServerUserLimit = 1042,
        DisconnectByServerLogic = 1043
    }

    /// <summary>
    /// The transport asked for; this peer always talks TCP.
    /// </summary>
    public enum ConnectionProtocol : byte
    {
        Udp = 0
    }

    /// <summary>
    /// Level of a message handed to IPhotonPeerListener.DebugReturn; lower is more severe.
    /// </summary>
    public enum DebugLevel : byte
    {
        ERROR = 1,
        WARNING = 2,
        INFO = 3
    }

    public enum PeerStateValue : byte
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 3
    }
}
