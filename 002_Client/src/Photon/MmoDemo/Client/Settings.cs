namespace Photon.MmoDemo.Client
{
    /// <summary>
    /// Connection settings. The channels are fixed for every connection; the instance values
    /// (UnitySettings fills them) say where and how a Game connects.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Item operations go on their own channel, apart from the peer operations, and moves on
        /// a third that may be sent unreliably.
        /// </summary>
        public static readonly byte OperationChannel = 0;

        public static readonly byte ItemChannel = 1;

        public static readonly byte UnreliableChannel = 2;

        public static readonly byte ChannelCount = 3;

        /// <summary>
        /// "host:port" of the master server.
        /// </summary>
        public string ServerAddress { get; set; }

        /// <summary>
        /// The application asked for on the game server.
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// The application asked for on the master server.
        /// </summary>
        public string LoadbalanceApplicationName { get; set; }

        public bool SendReliable { get; set; }

        /// <summary>
        /// Milliseconds.
        /// </summary>
        public int ServerTimeout { get; set; }
    }
}
