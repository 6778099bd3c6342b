using ExitGames.Client.Photon;
using Photon.MmoDemo.Client;

namespace Photon.MmoDemo.Client {

    /// <summary>
    /// The class creates a photon peer that is adjusted with the demo.
    /// </summary>
    public class PhotonPeer : ExitGames.Client.Photon.PhotonPeer {
        
        /// <summary>
        /// Turns on traffic statistics so the peer counts sent and received data; the UDP-only
        /// constructor below leaves them as the base class sets them.
        /// </summary>
        public PhotonPeer (IPhotonPeerListener listener, ConnectionProtocol connectionProtocol) : base(listener, connectionProtocol) {
            TrafficStatsEnabled = true;
            // Must match the channels the server expects, or sends on a higher channel have
            // nowhere to go.
            ChannelCount = Settings.ChannelCount;
        }

        public PhotonPeer (IPhotonPeerListener listener) : base(listener, ConnectionProtocol.Udp) {
            ChannelCount = Settings.ChannelCount;
        }
    }
}
