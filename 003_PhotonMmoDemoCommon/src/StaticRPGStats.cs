using System;
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The game-wide numbers the client computes hero stats, affinity bonuses and sell values from. The server sends
    /// them as a dictionary under the keys in SerializationKeys; enum keys travel as ints.
    /// </summary>
    public class StaticRPGStats
    {
        public StaticRPGStats()
        {
            MaxLevelPerRarity = new HeroRaritySerializableDictionary();
            SellValuePerRarity = new HeroRaritySerializableDictionary();
            AffinityBonusPerRarity = new AffinityBonusSerializableDictionary();
            OpposingAffinities = new Dictionary<Affinity, Affinity>();
        }

        /// <summary>
        /// A hero's damage is its health total times this, the same factor ServerRpgStats sizes NPC health with.
        /// </summary>
        public float HealthToDamageMultiplierPlayer { get; set; }

        /// <summary>
        /// The fraction of its base health a hero gains with each level above the first.
        /// </summary>
        public float HealthGrowthPerLevel { get; set; }

        public HeroRaritySerializableDictionary MaxLevelPerRarity { get; set; }

        public int MaxHeroListSize { get; set; }

        public int NormalSpeedupSeconds { get; set; }
        public int ShinySpeedupSeconds { get; set; }
        public int DullSpeedupSeconds { get; set; }

        /// <summary>
        /// Soft currency paid for a sold hero of each rarity.
        /// </summary>
        public HeroRaritySerializableDictionary SellValuePerRarity { get; set; }

        /// <summary>
        /// Soft currency paid for each point of experience the sold hero still needed to finish its level.
        /// </summary>
        public float SellValuePerLeftoverExperience { get; set; }

        /// <summary>
        /// Affinity bonuses keyed by the int value of the hero's rarity.
        /// </summary>
        public AffinityBonusSerializableDictionary AffinityBonusPerRarity { get; set; }

        /// <summary>
        /// The affinity each affinity is strong against.
        /// </summary>
        public Dictionary<Affinity, Affinity> OpposingAffinities { get; set; }

        /// <summary>
        /// The affinity that <paramref name="affinity"/> is strong against, or None when it has none.
        /// </summary>
        public Affinity GetOpposingAffinity(Affinity affinity)
        {
            Affinity opposing;
            return OpposingAffinities.TryGetValue(affinity, out opposing) ? opposing : Affinity.None;
        }

        /// <summary>
        /// The bonus fraction a hero of this affinity and rarity brings as leader (Main) or supporter (Support);
        /// 0 for no affinity or an unlisted rarity.
        /// </summary>
        public float GetHeroAffinityStrength(Affinity affinity, HeroRarity rarity, bool isSupport = false)
        {
            AffinityBonuses bonuses;
            if (affinity == Affinity.None || !AffinityBonusPerRarity.TryGetValue((int)rarity, out bonuses))
            {
                return 0f;
            }
            return isSupport ? bonuses.Support : bonuses.Main;
        }

        /// <summary>
        /// True when a hero of this affinity is strong against <paramref name="against"/> and its rarity has a bonus.
        /// </summary>
        public bool HasBonusesAgainst(Affinity affinity, HeroRarity rarity, Affinity against)
        {
            return against != Affinity.None
                && GetOpposingAffinity(affinity) == against
                && AffinityBonusPerRarity.ContainsKey((int)rarity);
        }

        /// <summary>
        /// What one hero adds to its deck's affinity bonus against <paramref name="opposing"/>; 0 when it has no bonus
        /// against it.
        /// </summary>
        public float CalculateDeckAffinityBonus(Affinity affinity, HeroRarity rarity, Affinity opposing, bool isSupport)
        {
            if (!HasBonusesAgainst(affinity, rarity, opposing))
            {
                return 0f;
            }
            return GetHeroAffinityStrength(affinity, rarity, isSupport);
        }

        /// <summary>
        /// Base health grown by HealthGrowthPerLevel for each level above 1, rounded half up.
        /// Example: 100 at level 3 with a growth of 0.1 gives 120.
        /// </summary>
        public int GetPlayerHPTotal(int baseHealth, int level)
        {
            float total = baseHealth * (1f + HealthGrowthPerLevel * Math.Max(level - 1, 0));
            return (int)Math.Floor(total + 0.5f);
        }

        public float GetPlayerDamageBase(int baseHealth, int level)
        {
            return GetPlayerHPTotal(baseHealth, level) * HealthToDamageMultiplierPlayer;
        }

        /// <summary>
        /// The rarity's sell value plus the leftover experience at SellValuePerLeftoverExperience, rounded half up.
        /// </summary>
        public int GetSellValue(HeroRarity rarity, int leftoverExperience)
        {
            int baseValue;
            SellValuePerRarity.TryGetValue(rarity, out baseValue);
            return baseValue + (int)Math.Floor(Math.Max(leftoverExperience, 0) * SellValuePerLeftoverExperience + 0.5f);
        }

        public Dictionary<object, object> Serialize()
        {
            var bonuses = new Dictionary<object, object>();
            foreach (var pair in AffinityBonusPerRarity)
            {
                bonuses[pair.Key] = new[] { pair.Value.Main, pair.Value.Support };
            }
            var opposing = new Dictionary<object, object>();
            foreach (var pair in OpposingAffinities)
            {
                opposing[(int)pair.Key] = (int)pair.Value;
            }

            return new Dictionary<object, object>
            {
                { SerializationKeys.HealthToDamageMultiplierPlayer, HealthToDamageMultiplierPlayer },
                { SerializationKeys.HealthGrowthPerLevel, HealthGrowthPerLevel },
                { SerializationKeys.MaxLevelPerRarity, SerializeRarityTable(MaxLevelPerRarity) },
                { SerializationKeys.MaxHeroListSize, MaxHeroListSize },
                { SerializationKeys.NormalSpeedupSeconds, NormalSpeedupSeconds },
                { SerializationKeys.ShinySpeedupSeconds, ShinySpeedupSeconds },
                { SerializationKeys.DullSpeedupSeconds, DullSpeedupSeconds },
                { SerializationKeys.SellValuePerRarity, SerializeRarityTable(SellValuePerRarity) },
                { SerializationKeys.SellValuePerLeftoverExperience, SellValuePerLeftoverExperience },
                { SerializationKeys.AffinityBonusPerRarity, bonuses },
                { SerializationKeys.OpposingAffinities, opposing },
            };
        }

        /// <summary>
        /// Reads what Serialize writes. A missing or mistyped key is reported through <paramref name="logError"/> and
        /// leaves that value at its default, so the rest still loads.
        /// </summary>
        public static StaticRPGStats Deserialize(Dictionary<object, object> data, Action<string> logError)
        {
            var stats = new StaticRPGStats();
            if (data == null)
            {
                logError("StaticRPGStats.Deserialize: no data");
                return stats;
            }

            stats.HealthToDamageMultiplierPlayer = Read<float>(data, SerializationKeys.HealthToDamageMultiplierPlayer, logError);
            stats.HealthGrowthPerLevel = Read<float>(data, SerializationKeys.HealthGrowthPerLevel, logError);
            stats.MaxHeroListSize = Read<int>(data, SerializationKeys.MaxHeroListSize, logError);
            stats.NormalSpeedupSeconds = Read<int>(data, SerializationKeys.NormalSpeedupSeconds, logError);
            stats.ShinySpeedupSeconds = Read<int>(data, SerializationKeys.ShinySpeedupSeconds, logError);
            stats.DullSpeedupSeconds = Read<int>(data, SerializationKeys.DullSpeedupSeconds, logError);
            stats.SellValuePerLeftoverExperience = Read<float>(data, SerializationKeys.SellValuePerLeftoverExperience, logError);

            var maxLevels = Read<Dictionary<object, object>>(data, SerializationKeys.MaxLevelPerRarity, logError);
            DeserializeRarityTable(maxLevels, stats.MaxLevelPerRarity);
            var sellValues = Read<Dictionary<object, object>>(data, SerializationKeys.SellValuePerRarity, logError);
            DeserializeRarityTable(sellValues, stats.SellValuePerRarity);

            var bonuses = Read<Dictionary<object, object>>(data, SerializationKeys.AffinityBonusPerRarity, logError);
            if (bonuses != null)
            {
                foreach (var pair in bonuses)
                {
                    var values = (float[])pair.Value;
                    stats.AffinityBonusPerRarity[(int)pair.Key] = new AffinityBonuses { Main = values[0], Support = values[1] };
                }
            }

            var opposing = Read<Dictionary<object, object>>(data, SerializationKeys.OpposingAffinities, logError);
            if (opposing != null)
            {
                foreach (var pair in opposing)
                {
                    stats.OpposingAffinities[(Affinity)(int)pair.Key] = (Affinity)(int)pair.Value;
                }
            }

            return stats;
        }

        private static T Read<T>(Dictionary<object, object> data, string key, Action<string> logError)
        {
            object value;
            if (!data.TryGetValue(key, out value))
            {
                logError("StaticRPGStats: missing key " + key);
                return default(T);
            }
            if (!(value is T))
            {
                logError("StaticRPGStats: key " + key + " is not a " + typeof(T).Name);
                return default(T);
            }
            return (T)value;
        }

        private static Dictionary<object, object> SerializeRarityTable(HeroRaritySerializableDictionary table)
        {
            var result = new Dictionary<object, object>();
            foreach (var pair in table)
            {
                result[(int)pair.Key] = pair.Value;
            }
            return result;
        }

        private static void DeserializeRarityTable(Dictionary<object, object> data, HeroRaritySerializableDictionary table)
        {
            if (data == null)
                return;

            foreach (var pair in data)
            {
                table[(HeroRarity)(int)pair.Key] = (int)pair.Value;
            }
        }

        private static class SerializationKeys
        {
            public const string HealthToDamageMultiplierPlayer = "HealthToDamageMultiplierPlayer";
            public const string HealthGrowthPerLevel = "HealthGrowthPerLevel";
            public const string MaxLevelPerRarity = "MaxLevelPerRarity";
            public const string MaxHeroListSize = "MaxHeroListSize";
            public const string NormalSpeedupSeconds = "NormalSpeedupSeconds";
            public const string ShinySpeedupSeconds = "ShinySpeedupSeconds";
            public const string DullSpeedupSeconds = "DullSpeedupSeconds";
            public const string SellValuePerRarity = "SellValuePerRarity";
            public const string SellValuePerLeftoverExperience = "SellValuePerLeftoverExperience";
            public const string AffinityBonusPerRarity = "AffinityBonusPerRarity";
            public const string OpposingAffinities = "OpposingAffinities";
        }
    }
}
