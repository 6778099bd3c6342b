/*
 * Holds the heroAdded flag from one pull and converts it to and from a string-keyed dictionary;
 * the [Obsolete] fields are neither written nor read.
 */
using System;
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Class to store only the singularly player visible data about a hero obtained as the result of a single gacha pull of many
    /// </summary>
    public class CondensedGachaPullResult
    {
        public bool heroAdded = false;

        [Obsolete]
        public bool heroEvolved = false;

        [Obsolete]
        public int timesEvolved = 0;

        [Obsolete]
        public bool heroSold = false;

        [Obsolete]
        public int timesSold = 0;

        public CondensedGachaPullResult()
        {

        }

        public CondensedGachaPullResult(Dictionary<Object, Object> serializedResult)
        {
            Deserialize(serializedResult);
        }

        /// <summary>
        /// Writes heroAdded plus fixed false and 0 under the four other keys, whatever the obsolete
        /// fields hold, so a reader expecting all five keys still finds them.
        /// </summary>
        public Dictionary<Object, Object> Serialize()
        {
            return new Dictionary<Object, Object>
            {
                // for backwards compat with older clients
                {SerializationKeys.HeroAdded, this.heroAdded},
                {SerializationKeys.HeroEvolved, false},
                {SerializationKeys.TimesEvolved, 0},
                {SerializationKeys.HeroSold, false},
                {SerializationKeys.TimesSold, 0},
            };
        }

        /// <summary>
        /// Reads only HeroAdded, which must be present and boxed as bool or the indexer or cast
        /// throws; the obsolete fields keep their current values.
        /// </summary>
        public void Deserialize(Dictionary<Object, Object> serializedResult)
        {
            heroAdded = (bool)serializedResult[SerializationKeys.HeroAdded];
        }

        private class SerializationKeys
        {
            public const string HeroEvolved = "HeroEvolved";
            public const string TimesEvolved = "TimesEvolved";
            public const string HeroAdded = "HeroAdded";
            public const string HeroSold = "HeroSold";
            public const string TimesSold = "TimesSold";
        }
    }
}
