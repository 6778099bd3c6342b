/*
 * Carries one achievement's progress and the details of its current stage as a flat, string-keyed
 * dictionary. ToDictionary builds that dictionary from a progress record plus the matching
 * definition and stage. FromDictionary rebuilds an unchangeable object from it. Both go through
 * the private SerializationKeys constants, so a key renamed in one place breaks the other.
 * CreateEmpty gives a placeholder with id 0 and only the type set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Photon.MmoDemo.Common
{
    public sealed class ClientAchievementData
    {
        public ClientAchievementData() { }

        /// <summary>
        /// Every property has a private setter, so values are set only by the factory methods below
        /// through object initializers.
        /// </summary>
        public int achievementId { get; private set; }
        public int stageIndex { get; private set; }
        public int trackedAmount { get; private set; }
        public AchievementType achType { get; private set; }
        public bool complete { get; private set; }
        public int iconId { get; private set; }
        public int numStages { get; private set; }
        public string stageDescription { get; private set; }
        public int stageRewardHeroId { get; private set; }
        public int stageRewardItemId { get; private set; }
        public int stageRewardItemQuantity { get; private set; }
        public AchievementGoalType stageGoalType { get; private set; }
        public int stageBypassCost { get; private set; }
        public int stageGoalCondition { get; private set; }
        public int stageGoalAmount { get; private set; }

        /// <summary>
        /// Every field except achType keeps its default: stageIndex, trackedAmount and numStages
        /// are 0, complete is false and stageDescription is null.
        /// </summary>
        public static ClientAchievementData CreateEmpty(AchievementType achievementType)
        {
            return new ClientAchievementData()
            {
                achievementId = 0,
                achType = achievementType
            };
        }

        /// <summary>
        /// Each value is unboxed with its exact stored type: integers as int, complete as bool and
        /// the description as string. Both enums are unboxed as byte first, matching how
        /// ToDictionary boxes them. A value boxed as any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static ClientAchievementData FromDictionary(Dictionary<Object, Object> serializedData)
        {
            // IconId is the only key checked up front; any other missing key throws
            // KeyNotFoundException from the indexer instead of this message.
            if (!serializedData.ContainsKey(SerializationKeys.IconId))
            {
                throw new InvalidOperationException("could not get all achievement data from dictionary data set from the server -- you must be connected to an old server version");
            }

            return new ClientAchievementData()
            {
                achievementId = (int)serializedData[SerializationKeys.AchievementId],
                stageIndex = (int)serializedData[SerializationKeys.StageIndex],
                trackedAmount = (int)serializedData[SerializationKeys.TrackedAmount],
                achType = (AchievementType)(byte)serializedData[SerializationKeys.AchType],
                complete = (bool)serializedData[SerializationKeys.Complete],
                iconId = (int)serializedData[SerializationKeys.IconId],
                numStages = (int)serializedData[SerializationKeys.NumStages],
                stageDescription = (string)serializedData[SerializationKeys.DescriptionLocKey],
                stageRewardHeroId = (int)serializedData[SerializationKeys.StageRewardHeroId],
                stageRewardItemId = (int)serializedData[SerializationKeys.StageRewardItemId],
                stageRewardItemQuantity = (int)serializedData[SerializationKeys.StageRewardItemQuantity],
                stageBypassCost = (int)serializedData[SerializationKeys.StageBypassCost],
                stageGoalType = (AchievementGoalType)(byte)serializedData[SerializationKeys.StageGoalType],
                stageGoalCondition = (int)serializedData[SerializationKeys.StageGoalCondition],
                stageGoalAmount = (int)serializedData[SerializationKeys.StageGoalAmount]
            };
        }

        /// <summary>
        /// Builds the dictionary that FromDictionary reads. It combines the progress fields of
        /// serializedData with the achievement's icon and stage count and the current stage's
        /// description, reward, cost and goal.
        /// </summary>
        public static Dictionary<Object, Object> ToDictionary(SerializableAchievementData serializedData, IEnumerable<AchievementDefinition> allAchievements)
        {
            // Finds the definition by id; if several share the id, the first in enumeration order
            // wins, and finding none throws below.
            var achievementDefinition = allAchievements.FirstOrDefault(x => x.Id == serializedData.achievementId);

            if (achievementDefinition == null)
            {
                throw new InvalidOperationException("achievement " + serializedData.achievementId + " not found in the server achievement list in Serialize()");
            }

            // stageIndex must lie in [0, Stages.Count); for a three-stage achievement, index 3 or
            // -1 throws, while 0, 1 or 2 pass.
            if (serializedData.stageIndex >= achievementDefinition.Stages.Count || serializedData.stageIndex < 0)
            {
                throw new InvalidOperationException("achievement " + achievementDefinition.Name + " (id: " + serializedData.achievementId + ") has " + achievementDefinition.Stages.Count +
                                                    " stages but we think we're on stage " + serializedData.stageIndex + "?");
            }
            
            var definition = achievementDefinition.Stages[serializedData.stageIndex];
            // Only the first hero reward and the first item reward of the stage are sent; a stage
            // with no such reward sends 0 for the id and for the quantity.
            return new Dictionary<Object, Object>
            {
                { SerializationKeys.TrackedAmount, serializedData.trackedAmount },
                { SerializationKeys.Complete, serializedData.complete },
                { SerializationKeys.AchievementId, serializedData.achievementId },
                { SerializationKeys.StageIndex, serializedData.stageIndex },
                { SerializationKeys.AchType, (byte)serializedData.achType },
                { SerializationKeys.NumStages, achievementDefinition.Stages.Count },
                { SerializationKeys.IconId, achievementDefinition.IconId },
                { SerializationKeys.DescriptionLocKey, definition.StageDescription },
                { SerializationKeys.StageRewardHeroId, definition.StageHeroRewards.Count > 0 ? definition.StageHeroRewards[0] : 0 },
                { SerializationKeys.StageRewardItemId, definition.StageItemRewards.Count > 0 ? definition.StageItemRewards[0].ItemId : 0 },
                { SerializationKeys.StageRewardItemQuantity, definition.StageItemRewards.Count > 0 ? definition.StageItemRewards[0].Quantity : 0 },
                { SerializationKeys.StageBypassCost, definition.StageBypassCostInRubies },
                { SerializationKeys.StageGoalType, (byte)definition.GoalType },
                { SerializationKeys.StageGoalCondition, definition.GoalCondition },
                { SerializationKeys.StageGoalAmount, definition.GoalAmount }
            };
        }

        /// <summary>
        /// Names shared by both directions; the dictionaries use these strings as keys, so changing
        /// a value changes the format the reading side must match.
        /// </summary>
        private class SerializationKeys
        {
            public const string AchievementId = "achievementId";
            public const string StageIndex = "stageIndex";
            public const string TrackedAmount = "trackedAmount";
            public const string AchType = "achType";
            public const string Complete = "complete";
            public const string NumStages = "numStages";
            public const string IconId = "iconId";
            public const string DescriptionLocKey = "desc";
            public const string StageRewardHeroId = "HeroId";
            public const string StageRewardItemId = "ItemId";
            public const string StageRewardItemQuantity = "ItemQuantity";
            public const string StageBypassCost = "bypassCost";
            public const string StageGoalType = "goalType";
            public const string StageGoalCondition = "goalCondition";
            public const string StageGoalAmount = "StageGoalAmount";
        }
    }
}
