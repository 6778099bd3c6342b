/*
 * Holds one event stage's settings and converts them to and from a Dictionary<object, object>
 * whose string keys come from the nested SerializationKeys class. Serialize writes enum fields as
 * int and writes the display name under the Name key. Deserialize reads each key back through
 * GetTypedValueOrDefault and casts the ints back to enums, so a missing or wrongly typed entry
 * yields 0, or null for the string, rather than an exception. SoftCurrencyMod and WorldIdList are
 * neither written nor read.
 */
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    [System.Serializable]
    public sealed class EventBlockDefinition
    {
        /// <summary>
        /// These defaults apply only when a block is built in code rather than read from a
        /// dictionary, and WorldIdList starts empty rather than null.
        /// </summary>
        public EventBlockDefinition()
        {
            Name = "Stage";
            DisplayName = "";
            BlockId = 0;
            BlockDifficulty = EventDifficulty.Easy;
            ExpectedDeckPower = 1000;
            EventPointReward = 10;
            SoftCurrencyMod = 1.0f;
            NumRequiredTimesToRun = 5;
            WorldIdList = new List<int>();
            BlockType = EventBlockType.Random;
            BlockAffinity = Affinity.Earth;
            BlockFaction = NpcFaction.Critter;
        }

        /// <summary>
        /// Only Deserialize runs here, so SoftCurrencyMod stays 0 and WorldIdList stays null. Any
        /// key absent from the dictionary leaves its property at 0, null or the enum member with
        /// value 0.
        /// </summary>
        public EventBlockDefinition(Dictionary<object, object> serializedEventBlockDefinition)
        {
            Deserialize(serializedEventBlockDefinition);
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public int BlockId { get; set; }
        public EventDifficulty BlockDifficulty { get; set; }
        public int ExpectedDeckPower { get; set; }
        public int EventPointReward { get; set; }
        public float SoftCurrencyMod { get; set; }
        public int NumRequiredTimesToRun { get; set; }
        public List<int> WorldIdList { get; set; }
        public EventBlockType BlockType { get; set; }
        public Affinity BlockAffinity { get; set; }
        public NpcFaction BlockFaction { get; set; }

        public Dictionary<object, object> Serialize()
        {
            // Name itself is not written: DisplayName goes under the Name key, so after a round
            // trip through Deserialize, Name equals the former DisplayName.
            return new Dictionary<object, object>()
            {
                { SerializationKeys.Name, DisplayName },
                { SerializationKeys.BlockId, BlockId },
                { SerializationKeys.BlockDifficulty, (int)BlockDifficulty },
                { SerializationKeys.EventPointReward, EventPointReward },
                { SerializationKeys.NumRequiredTimesToRun, NumRequiredTimesToRun },
                { SerializationKeys.DeckPower, ExpectedDeckPower },
                { SerializationKeys.BlockType, (int)BlockType },
                { SerializationKeys.BlockAffinity, (int)BlockAffinity },
                { SerializationKeys.BlockFaction, (int)BlockFaction }
            };
        }

        /// <summary>
        /// Returns the entry only if it is already boxed as TValue. A missing key or a value of
        /// another runtime type gives default(TValue), so an entry stored as the long 7 and read
        /// with TValue int yields 0, not 7.
        /// </summary>
        private static TValue GetTypedValueOrDefault<TValue>(IDictionary<object, object> dict, object key)
        {
            object entry;
            if (dict.TryGetValue(key, out entry))
            {
                if (entry is TValue)
                {
                    return (TValue)entry;
                }
                else
                {
                    return default(TValue);
                }
            }
            else
                return default(TValue);
        }

        public void Deserialize(Dictionary<object, object> serializedEventBlockDefinition)
        {
            DisplayName = GetTypedValueOrDefault<string>(serializedEventBlockDefinition, SerializationKeys.Name);
            // Name is copied from the same key because Serialize writes only DisplayName.
            Name = DisplayName;
            BlockId = GetTypedValueOrDefault<int>(serializedEventBlockDefinition, SerializationKeys.BlockId);
            BlockDifficulty = (EventDifficulty)GetTypedValueOrDefault<int>(serializedEventBlockDefinition, SerializationKeys.BlockDifficulty);
            EventPointReward = GetTypedValueOrDefault<int>(serializedEventBlockDefinition, SerializationKeys.EventPointReward);
            NumRequiredTimesToRun = GetTypedValueOrDefault<int>(serializedEventBlockDefinition, SerializationKeys.NumRequiredTimesToRun);
            ExpectedDeckPower = GetTypedValueOrDefault<int>(serializedEventBlockDefinition, SerializationKeys.DeckPower);
            BlockType = (EventBlockType)GetTypedValueOrDefault<int>(serializedEventBlockDefinition, SerializationKeys.BlockType);
            BlockAffinity = (Affinity)GetTypedValueOrDefault<int>(serializedEventBlockDefinition, SerializationKeys.BlockAffinity);
            BlockFaction = (NpcFaction)GetTypedValueOrDefault<int>(serializedEventBlockDefinition, SerializationKeys.BlockFaction);
        }

        private class SerializationKeys
        {
            public const string Name = "Name";
            public const string BlockId = "BlockId";
            public const string BlockDifficulty = "BlockDifficulty";
            /// <summary>
            /// The stored key string is EpReward, not the property name EventPointReward.
            /// </summary>
            public const string EventPointReward = "EpReward";
            public const string NumRequiredTimesToRun = "NumRequiredTimesToRun";
            public const string DeckPower = "DeckPower";
            public const string BlockType = "BlockType";
            public const string BlockAffinity = "BlockAffinity";
            public const string BlockFaction = "BlockFaction";
        }
    }
}
