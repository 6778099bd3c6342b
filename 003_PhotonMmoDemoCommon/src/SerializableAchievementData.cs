using System;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// A player's saved progress in one achievement, which ClientAchievementData.ToDictionary joins with its definition.
    /// </summary>
    [Serializable]
    public class SerializableAchievementData
    {
        public int achievementId;
        public int stageIndex;
        public int trackedAmount;
        public bool complete;
        public AchievementType achType;
    }
}
