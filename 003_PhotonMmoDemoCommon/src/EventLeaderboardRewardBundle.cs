/*
 * Reward bundle for a leaderboard rank band. It adds best and worst rank bounds to the item and
 * hero reward lists inherited from EventRewardBundle.
 */
namespace Photon.MmoDemo.Common
{
    [System.Serializable]
    public sealed class EventLeaderboardRewardBundle : EventRewardBundle
    {
        private int _leaderboardRankBest;
        private int _leaderboardRankWorst;

        public EventLeaderboardRewardBundle()
        {

        }

        /// <summary>
        /// Both bounds stay at 0 because the empty constructor sets neither. Nothing here ties one
        /// bound to the other.
        /// </summary>
        public int LeaderboardRankBest
        {
            get { return _leaderboardRankBest; }
            set { _leaderboardRankBest = value; }
        }

        public int LeaderboardRankWorst
        {
            get { return _leaderboardRankWorst; }
            set { _leaderboardRankWorst = value; }
        }
    }
}
