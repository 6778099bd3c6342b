/*
 * Converts a guild summary to and from the flat dictionary used on the wire, with one key per
 * property and the privacy enum carried as its int value. The dictionary constructor reads exactly
 * what Serialize writes.
 */
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// A guild as listed and shown to players. Ranking is zero-based; a negative ranking means
    /// unranked. Every key is required.
    /// </summary>
    public class SerializableGuild
    {
        public SerializableGuild()
        {
        }

        /// <summary>
        /// Direct indexing and casts mean a missing key throws KeyNotFoundException and a value
        /// boxed as another type throws InvalidCastException. A dictionary that lacks any of the
        /// eight keys fails the whole guild.
        /// </summary>
        public SerializableGuild(Dictionary<object, object> serializedGuild)
        {
            Id = (string)serializedGuild[SerializationKeys.Id];
            Name = (string)serializedGuild[SerializationKeys.Name];
            Description = (string)serializedGuild[SerializationKeys.Description];
            // Unboxes to int first, so the sender must put an int here, as Serialize does.
            Privacy = (Guild.Privacy)(int)serializedGuild[SerializationKeys.Privacy];
            IconId = (int)serializedGuild[SerializationKeys.IconId];
            MemberCount = (int)serializedGuild[SerializationKeys.MemberCount];
            Ranking = (int)serializedGuild[SerializationKeys.Ranking];
            EventPoints = (int)serializedGuild[SerializationKeys.EventPoints];
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Guild.Privacy Privacy { get; set; }

        public int IconId { get; set; }

        public int MemberCount { get; set; }

        public int Ranking { get; set; }

        public int EventPoints { get; set; }

        public Dictionary<object, object> Serialize()
        {
            // Id, Name and Description may be null; they are written as null values and read back
            // as null by the string casts.
            return new Dictionary<object, object>
            {
                { SerializationKeys.Id, Id },
                { SerializationKeys.Name, Name },
                { SerializationKeys.Description, Description },
                { SerializationKeys.Privacy, (int)Privacy },
                { SerializationKeys.IconId, IconId },
                { SerializationKeys.MemberCount, MemberCount },
                { SerializationKeys.Ranking, Ranking },
                { SerializationKeys.EventPoints, EventPoints }
            };
        }

        /// <summary>
        /// Changing one of these strings changes the wire format for the reader and the writer at
        /// once.
        /// </summary>
        private static class SerializationKeys
        {
            public const string Id = "Id";
            public const string Name = "Name";
            public const string Description = "Description";
            public const string Privacy = "Privacy";
            public const string IconId = "IconId";
            public const string MemberCount = "MemberCount";
            public const string Ranking = "Ranking";
            public const string EventPoints = "EventPoints";
        }
    }
}
