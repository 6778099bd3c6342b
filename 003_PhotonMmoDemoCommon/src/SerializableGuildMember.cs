/*
 * Converts one guild roster entry to and from its wire dictionary. The dictionary constructor
 * reads the six keys that Serialize writes, with the member status sent as an int.
 */
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// One member of a guild's roster. Id is the member's user id; EventRank is zero-based and
    /// negative when unranked. Every key is required.
    /// </summary>
    public class SerializableGuildMember
    {
        public SerializableGuildMember()
        {
        }

        /// <summary>
        /// Every key is indexed directly, so a missing one throws KeyNotFoundException and the
        /// member is not built.
        /// </summary>
        public SerializableGuildMember(Dictionary<object, object> serializedMember)
        {
            Id = (string)serializedMember[SerializationKeys.Id];
            Name = (string)serializedMember[SerializationKeys.Name];
            Status = (Guild.MemberStatus)(int)serializedMember[SerializationKeys.Status];
            EventRank = (int)serializedMember[SerializationKeys.EventRank];
            EventPoints = (int)serializedMember[SerializationKeys.EventPoints];
            // IsOnline must arrive as a boxed bool; an int such as 1 throws InvalidCastException
            // when it is unboxed.
            IsOnline = (bool)serializedMember[SerializationKeys.IsOnline];
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public Guild.MemberStatus Status { get; set; }

        public int EventRank { get; set; }

        public int EventPoints { get; set; }

        public bool IsOnline { get; set; }

        /// <summary>
        /// Status is written as its int value, so the constructor's unboxing to int matches on the
        /// way back.
        /// </summary>
        public Dictionary<object, object> Serialize()
        {
            return new Dictionary<object, object>
            {
                { SerializationKeys.Id, Id },
                { SerializationKeys.Name, Name },
                { SerializationKeys.Status, (int)Status },
                { SerializationKeys.EventRank, EventRank },
                { SerializationKeys.EventPoints, EventPoints },
                { SerializationKeys.IsOnline, IsOnline }
            };
        }

        /// <summary>
        /// Both directions share these keys, so each property round-trips under one name.
        /// </summary>
        private static class SerializationKeys
        {
            public const string Id = "Id";
            public const string Name = "Name";
            public const string Status = "Status";
            public const string EventRank = "EventRank";
            public const string EventPoints = "EventPoints";
            public const string IsOnline = "IsOnline";
        }
    }
}
