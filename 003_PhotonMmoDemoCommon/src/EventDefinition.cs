/*
 * Plain data holder for one event, with no behaviour of its own. It carries the event's identity
 * and names, environment, stage blocks, reward and info bundles, duration and the id of the
 * following event.
 */
using System;
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public sealed class EventDefinition : 
        IDefinition,
        ILocalizedDefinition
    {
        /// <summary>
        /// Every list starts empty rather than null, so callers can add to or iterate them straight
        /// after construction, and numeric fields start at 0.
        /// </summary>
        public EventDefinition()
        {
            Id = 0;
            Name = "";
            DisplayName = "";
            EnvironmentType = WorldEnvironmentType.Grasslands;
            BlockDefinitions = new List<EventBlockDefinition>();
            RewardBundles = new List<EventRewardBundle>();
            EventInfoBundles = new List<EventInfoBundle>();
            Duration = 0;
            NextEventId = 0;
            MapAssetId = 0;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public WorldEnvironmentType EnvironmentType { get; set; }
        public List<EventBlockDefinition> BlockDefinitions { get; set; }
        public List<EventRewardBundle> RewardBundles { get; set; }
        public List<EventInfoBundle> EventInfoBundles { get; set; }
        public int Duration { get; set; }
        public int NextEventId { get; set; }
        public int MapAssetId { get; set; }
    }
}
