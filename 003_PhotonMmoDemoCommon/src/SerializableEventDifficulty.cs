using System.Collections.Generic;
using System.Linq;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// One difficulty of the current event: its blocks in map order and, for each block, how many
    /// of its runs the player has completed (TowerPoints[i] belongs to BlockDefs[i]). Every key is
    /// required.
    /// </summary>
    public class SerializableEventDifficulty
    {
        public SerializableEventDifficulty()
        {
            BlockDefs = new List<EventBlockDefinition>();
            TowerPoints = new List<int>();
        }

        public SerializableEventDifficulty(Dictionary<object, object> serializedDifficulty)
        {
            Difficulty = (EventDifficulty)(int)serializedDifficulty[SerializationKeys.Difficulty];
            BlockDefs = ((Dictionary<object, object>[])serializedDifficulty[SerializationKeys.BlockDefs]).Select(x => new EventBlockDefinition(x)).ToList();
            TowerPoints = ((int[])serializedDifficulty[SerializationKeys.TowerPoints]).ToList();
        }

        public EventDifficulty Difficulty { get; set; }

        public List<EventBlockDefinition> BlockDefs { get; set; }

        public List<int> TowerPoints { get; set; }

        public Dictionary<object, object> Serialize()
        {
            return new Dictionary<object, object>
            {
                { SerializationKeys.Difficulty, (int)Difficulty },
                { SerializationKeys.BlockDefs, BlockDefs.Select(x => x.Serialize()).ToArray() },
                { SerializationKeys.TowerPoints, TowerPoints.ToArray() }
            };
        }

        private static class SerializationKeys
        {
            public const string Difficulty = "Difficulty";
            public const string BlockDefs = "BlockDefs";
            public const string TowerPoints = "TowerPoints";
        }
    }
}
