// Replaces the Photon LoadBalancing library's operation codes: the master server's operation the client sends.
namespace LoadBalancing.Common.Operations
{
    /// <summary>
    /// Operations of the master server. The value is kept apart from every Photon.MmoDemo.Common.OperationCode
    /// value and from 55, the code the master answers with when it has no server.
    /// </summary>
    public enum OperationCode : byte
    {
        /// <summary>
        /// Parameters 1 (client API version) and 2 (client secret); the reply holds the game server's
        /// host under key 1.
        /// </summary>
        ClientFindServer = 255
    }
}
