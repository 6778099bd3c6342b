// Replaces the Photon client library (ExitGames.Client.Photon): operation requests, responses and events.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// An operation sent by the client: its code and parameters.
    /// </summary>
    public class OperationRequest
    {
        public byte OperationCode;

        public Dictionary<byte, object> Parameters;
    }

    /// <summary>
    /// The server's reply to an operation; it carries the request's code.
    /// </summary>
    public class OperationResponse
    {
        public byte OperationCode;

        public short ReturnCode;

        public string DebugMessage;

        public Dictionary<byte, object> Parameters;

        /// <summary>
        /// The parameter under the key, or null when it is absent.
        /// </summary>
        public object this[byte parameterCode]
        {
            get
            {
                object value;
                Parameters.TryGetValue(parameterCode, out value);
                return value;
            }
        }
    }

    /// <summary>
    /// An event raised by the server.
    /// </summary>
    public class EventData
    {
        public byte Code;

        public Dictionary<byte, object> Parameters;

        /// <summary>
        /// The parameter under the key, or null when it is absent.
        /// </summary>
        public object this[byte key]
        {
            get
            {
                object value;
                Parameters.TryGetValue(key, out value);
                return value;
            }
        }
    }

    /// <summary>
    /// Counts of messages in one direction, kept while PhotonPeer.TrafficStatsEnabled is set.
    /// </summary>
    public class TrafficStats
    {
        internal int totalCommandCount;

        public int TotalCommandCount
        {
            get { return totalCommandCount; }
        }
    }
}
