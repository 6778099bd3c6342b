using System;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Used for reporting a player's current highest achievement for each achievement they have unlocked.
    /// </summary>
    [Serializable]
    public class CompletedAchievementData
    {
        /// <summary>The id of the achievement which this data was sequenced from</summary>
        public int achievementId;
        /// <summary>The highest stage index this player has completed for this achievement</summary>
        public int stageIndex;
        /// <summary>The number of times this player has repeated this achievement</summary>
        public int timesRepeated;
        /// <summary>Date last completed for daily or weekly</summary>
        public DateTime dateLastCompleted;
    }
}
