using System.Collections.Generic;

namespace Photon.MmoDemo.Client
{
    /// <summary>
    /// One goal of the current world and the player's progress on it (Current of Target). Name is
    /// the goal's definition name, which tutorials switch on.
    /// </summary>
    public class WorldGoalInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int Current { get; set; }

        public int Target { get; set; }

        /// <summary>
        /// Every key is required.
        /// </summary>
        public static WorldGoalInfo Deserialize(Dictionary<object, object> serializedGoal)
        {
            return new WorldGoalInfo
            {
                Id = (int)serializedGoal[SerializationKeys.Id],
                Name = (string)serializedGoal[SerializationKeys.Name],
                Current = (int)serializedGoal[SerializationKeys.Current],
                Target = (int)serializedGoal[SerializationKeys.Target]
            };
        }

        private static class SerializationKeys
        {
            public const string Id = "Id";
            public const string Name = "Name";
            public const string Current = "Current";
            public const string Target = "Target";
        }
    }
}
