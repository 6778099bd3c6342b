/*
 * Converts one leaderboard row to and from its wire dictionary. The constructor reads exactly the
 * four keys that Serialize writes.
 */
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// One player's row of the event leaderboard. Every key is required.
    /// </summary>
    public class SerializableLeaderboardItem
    {
        public SerializableLeaderboardItem()
        {
        }

        /// <summary>
        /// A missing key, or an EventPoints value not boxed as int, throws, so a partial row is
        /// never built.
        /// </summary>
        public SerializableLeaderboardItem(Dictionary<object, object> serializedItem)
        {
            // The property is UserID but its wire key is "UserId"; the key constant, not the
            // property name, decides what is sent.
            UserID = (string)serializedItem[SerializationKeys.UserId];
            UserName = (string)serializedItem[SerializationKeys.UserName];
            GuildName = (string)serializedItem[SerializationKeys.GuildName];
            EventPoints = (int)serializedItem[SerializationKeys.EventPoints];
        }

        public string UserID { get; set; }

        public string UserName { get; set; }

        public string GuildName { get; set; }

        public int EventPoints { get; set; }

        public Dictionary<object, object> Serialize()
        {
            return new Dictionary<object, object>
            {
                { SerializationKeys.UserId, UserID },
                { SerializationKeys.UserName, UserName },
                { SerializationKeys.GuildName, GuildName },
                { SerializationKeys.EventPoints, EventPoints }
            };
        }

        /// <summary>
        /// Renaming a constant changes the wire format in both directions at once.
        /// </summary>
        private static class SerializationKeys
        {
            public const string UserId = "UserId";
            public const string UserName = "UserName";
            public const string GuildName = "GuildName";
            public const string EventPoints = "EventPoints";
        }
    }
}
