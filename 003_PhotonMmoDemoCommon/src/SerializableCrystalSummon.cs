using System;
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// One summoning slot of a user: the crystal summoning in it (0 for none) and when it completes
    /// (UTC, sent as ticks).
    /// </summary>
    public class SerializableCrystalSummon
    {
        public SerializableCrystalSummon()
        {
        }

        public SerializableCrystalSummon(Dictionary<object, object> serializedSummon)
        {
            ItemId = (int)serializedSummon[SerializationKeys.ItemId];
            CompletionTimeStamp = new DateTime((long)serializedSummon[SerializationKeys.CompletionTicks], DateTimeKind.Utc);
        }

        public int ItemId { get; set; }

        public DateTime CompletionTimeStamp { get; set; }

        public Dictionary<object, object> Serialize()
        {
            return new Dictionary<object, object>
            {
                { SerializationKeys.ItemId, ItemId },
                { SerializationKeys.CompletionTicks, CompletionTimeStamp.Ticks }
            };
        }

        private static class SerializationKeys
        {
            public const string ItemId = "ItemId";
            public const string CompletionTicks = "CompletionTicks";
        }
    }
}
