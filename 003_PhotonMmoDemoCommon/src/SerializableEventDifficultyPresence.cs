/*
 * Carries guild-mate presence for one event difficulty to and from the wire dictionary. The
 * constructor reads exactly the three keys that Serialize writes, with the difficulty as an int
 * and both lists as int arrays.
 */
using System.Collections.Generic;
using System.Linq;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Where the player's guild mates are in one event difficulty: PlayerCounts[i] players in the
    /// block BlockIds[i]. Every key is required.
    /// </summary>
    public class SerializableEventDifficultyPresence
    {
        public SerializableEventDifficultyPresence()
        {
            BlockIds = new List<int>();
            PlayerCounts = new List<int>();
        }

        /// <summary>
        /// A missing key throws KeyNotFoundException, and a value of another type throws
        /// InvalidCastException. The lengths of the two arrays are not compared.
        /// </summary>
        public SerializableEventDifficultyPresence(Dictionary<object, object> serializedPresence)
        {
            Difficulty = (EventDifficulty)(int)serializedPresence[SerializationKeys.Difficulty];
            BlockIds = ((int[])serializedPresence[SerializationKeys.BlockIds]).ToList();
            PlayerCounts = ((int[])serializedPresence[SerializationKeys.PlayerCounts]).ToList();
        }

        public EventDifficulty Difficulty { get; set; }

        public List<int> BlockIds { get; set; }

        public List<int> PlayerCounts { get; set; }

        /// <summary>
        /// ToArray copies the lists, so later edits to this object leave a dictionary that was
        /// already serialized unchanged.
        /// </summary>
        public Dictionary<object, object> Serialize()
        {
            return new Dictionary<object, object>
            {
                { SerializationKeys.Difficulty, (int)Difficulty },
                { SerializationKeys.BlockIds, BlockIds.ToArray() },
                { SerializationKeys.PlayerCounts, PlayerCounts.ToArray() }
            };
        }

        private static class SerializationKeys
        {
            public const string Difficulty = "Difficulty";
            public const string BlockIds = "BlockIds";
            public const string PlayerCounts = "PlayerCounts";
        }
    }
}
