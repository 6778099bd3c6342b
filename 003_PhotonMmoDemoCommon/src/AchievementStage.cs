using System;
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class AchievementStage
    {
        private string _stageDescription;
        private List<AchievementRewardItem> _stageItemRewards;
        private List<int> _stageHeroRewards;
        private int _stageBypassCostInRubies;
        private AchievementGoalType _goalType;
        private int _goalAmount;
        /// <summary>
        /// Only meaningful for goal types that need a target; 0 means no condition.
        /// </summary>
        private int _goalCondition; //Sets type of goal condition needed to meet

        /// <summary>
        /// A new stage has no goal type, no rewards and no bypass cost, which is 0 by default.
        /// </summary>
        public AchievementStage()
        {
            StageDescription = "";
            // Lists start empty rather than null so callers can enumerate rewards without null
            // checks.
            StageItemRewards = new List<AchievementRewardItem>();
            StageHeroRewards = new List<int>();
            GoalType = AchievementGoalType.None;
            // Defaults to 1 so a stage with no explicit amount completes after a single unit of
            // progress, not immediately at zero.
            GoalAmount = 1;
            GoalCondition = 0;
        }
        /// <summary>
        /// Gets/Sets description of what needs to be completed in stage to receive rewards
        /// </summary>
        public string StageDescription { get { return _stageDescription; } set { _stageDescription = value; } }
        /// <summary>
        /// Gets/Sets item rewards to be received for stage completion
        /// </summary>
        public List<AchievementRewardItem> StageItemRewards { get { return _stageItemRewards; } set { _stageItemRewards = value; } }
        /// <summary>
        /// Gets/Sets Hero rewards to be received for stage completion
        /// </summary>
        public List<int> StageHeroRewards { get { return _stageHeroRewards; } set { _stageHeroRewards = value; } }
        /// <summary>
        /// Gets/Sets amount of Rubies required if stage can be bypassed
        /// </summary>
        public int StageBypassCostInRubies { get { return _stageBypassCostInRubies; } set { _stageBypassCostInRubies = value; } }
        /// <summary>
        ///  Gets/Sets goal type for Stage
        /// </summary>
        public AchievementGoalType GoalType { get { return _goalType; } set { _goalType = value; } }
        /// <summary>
        /// Gets/Sets goal amount for Achievement progress
        /// </summary>
        public int GoalAmount { get { return _goalAmount; } set { _goalAmount = value; } }
        /// <summary>
        /// Gets/Sets optional goal condition for Achievement progress... (Ex. to be used for GoalType Card Needed to specify what card)
        /// </summary>
        public int GoalCondition { get { return _goalCondition; } set { _goalCondition = value; } }
    }
}
