/*
 * Serializable base reward bundle with public lists of reward items and hero ids. The implicit
 * base constructor call from each subclass leaves both lists empty rather than null.
 */
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    [System.Serializable]
    public class EventRewardBundle
    {
        public List<EventRewardItem> RewardItems;
        public List<int> RewardHeroes;

        public EventRewardBundle()
        {
            RewardItems = new List<EventRewardItem>();
            RewardHeroes = new List<int>();
        }
    }
}
