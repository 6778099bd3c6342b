using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Common;

namespace Photon.MmoDemo.Client
{
    /// <summary>
    /// What the WorldGoalsComplete event reports at the end of a dungeon: the event points the run
    /// earned, the player's totals and ranks before and after, and the reward bundles reached.
    /// </summary>
    public class WorldGoalsCompleteData
    {
        public readonly int playerEventPointsTotal;
        public readonly int playerPreviousEventPointsTotal;
        public readonly int baseEventPointsAwarded;
        public readonly int startingEventRank;
        public readonly int endingEventRank;
        public readonly int previousEventRewardsTier;
        public readonly List<SerializableEventRewardBundle> receivedRewardBundles;

        /// <summary>
        /// The points and ranks are required; without reward bundles the list is empty.
        /// </summary>
        public WorldGoalsCompleteData(Dictionary<byte, object> eventParams)
        {
            playerEventPointsTotal = (int)eventParams[(byte)ParameterCode.PlayerEventPointTotal];
            playerPreviousEventPointsTotal = (int)eventParams[(byte)ParameterCode.PlayerPreviousEventPointTotal];
            baseEventPointsAwarded = (int)eventParams[(byte)ParameterCode.EventPointsAwarded];
            startingEventRank = (int)eventParams[(byte)ParameterCode.StartingEventRank];
            endingEventRank = (int)eventParams[(byte)ParameterCode.EndingEventRank];
            previousEventRewardsTier = (int)eventParams[(byte)ParameterCode.PreviousEventRewardsTier];
            object bundles;
            eventParams.TryGetValue((byte)ParameterCode.ReceivedEventReward, out bundles);
            receivedRewardBundles = ((bundles as Dictionary<object, object>[]) ?? new Dictionary<object, object>[0])
                .Select(x => new SerializableEventRewardBundle(x)).ToList();
        }
    }
}
