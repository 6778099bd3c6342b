/*
 * Collects the two EventRewardBundle subclasses as Type objects in one static array.
 */
using System;

namespace Photon.MmoDemo.Common
{
    public static class EventRewardHelper
    {
        public static Type[] EventRewardTypes = new []
        {
            typeof(EventTierRewardBundle),
            typeof(EventLeaderboardRewardBundle)
        };
    }
}
