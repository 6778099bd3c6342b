/*
 * Holds tunable server-side balance values and turns them into NPC combat attributes, per-player
 * NPC bonuses and a new player's starting inventory. SetNPCAttributes clamps the hit count, then
 * PopulateNpcAttributesTable derives health and damage from the NPC's deck power through
 * ClampRounded, converts attack delays to milliseconds and zero-fills every other attribute before
 * movement and idle AI values are copied onto the definition. The bonus getters turn a player
 * count into a list index clamped to the list's bounds. Starting inventory pairs item ids with
 * quantities by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class ServerRpgStats : IDefinition
    {
        /// <summary>
        /// Collections start empty, so the per-player bonus lists must be filled before any bonus
        /// getter is called, since GetClampedListValue throws on an empty list.
        /// </summary>
        public ServerRpgStats()
        {
            Id = 0;
            Name = "";
            BasePlayerHealthPerRarity = new HeroRaritySerializableDictionary();
            NPCHealthBonusPerPlayer = new List<float>();
            NPCDamageBonusPerPlayer = new List<float>();
            NPCAttackDelayBonusPerPlayer = new List<float>();
            NewPlayerInventoryItemIds = new List<int>();
            NewPlayerInventoryItemQuantities = new List<int>();
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public HeroRaritySerializableDictionary BasePlayerHealthPerRarity { get; set; }

        public float HealthToDamageMultiplierEnemy { get; set; }
        public int StartingDungeonDeckPower { get; set; }
        public float HealthOrbRestorePercentageAmount { get; set; }

        public float EnemyDamageMultiplierMin { get; set; }
        public float EnemyDamageMultiplierMax { get; set; }

        public float EnemyAttackDelaySecondsMin { get; set; }
        public float EnemyAttackDelaySecondsMax { get; set; }

        public float AggroRange { get; set; }

        public float RunSpeed { get; set; }
        public float WalkSpeed { get; set; }

        public float EnemyMaxIdleWanderRange { get; set; }

        public float EnemyMinIdleWaitTime { get; set; }
        public float EnemyMaxIdleWaitTime { get; set; }

        public int DayResetHour { get; set; }
        public int DayResetMinute { get; set; }

        public int SoftCurrencyLimit { get; set; }

        public int StartingHeroListSize { get; set; }

        public int StartingPremiumCurrency { get; set; }

        public int StartingSoftCurrency { get; set; }

        public float DeckAffinityDamageReductionRatio { get; set; }

        /// <summary>
        /// The NPC health bonus for each player, where the index 0 corresponds to (total players in the dungeon - 1).
        /// </summary>
        public List<float> NPCHealthBonusPerPlayer { get; set; }

        /// <summary>
        /// The NPC damage bonus for each player, where the index 0 corresponds to (total players in the dungeon - 1).
        /// </summary>
        public List<float> NPCDamageBonusPerPlayer { get; set; }

        /// <summary>
        /// The NPC attack speed bonus for each player, where the index 0 corresponds to (total players in the dungeon - 1).
        /// </summary>
        public List<float> NPCAttackDelayBonusPerPlayer { get; set; }

        public List<int> NewPlayerInventoryItemIds { get; set; }
        public List<int> NewPlayerInventoryItemQuantities { get; set; }

        public float GetNpcHealthBonusForPlayerCount(int count)
        {
            // A count of 1 maps to index 0. With three entries, a count of 5 gives index 4, which
            // is clamped to the last entry, and a count of 0 gives -1, which is clamped to the
            // first.
            int index = count - 1;
            return GetClampedListValue<float>(NPCHealthBonusPerPlayer, index);
        }

        public float GetNpcDamageBonusForPlayerCount(int count)
        {
            int index = count - 1;
            return GetClampedListValue(NPCDamageBonusPerPlayer, index);
        }

        public float GetNpcAttackSpeedBonusForPlayerCount(int count)
        {
            int index = count - 1;
            return GetClampedListValue(NPCAttackDelayBonusPerPlayer, index);
        }

        /// <summary>
        /// Out-of-range indices never throw: anything past the end returns the last element and
        /// anything negative returns the first. Only an empty list is an error.
        /// </summary>
        private static T GetClampedListValue<T>(List<T> list, int index)
        {
            if (list.Count == 0)
                throw new InvalidOperationException("list has no elements in it");

            if (index >= list.Count)
            {
                index = list.Count - 1;
            }

            if (index < 0)
            {
                index = 0;
            }

            return list[index];
        }

        public void SetNPCAttributes(NpcDefinition def, int numHitsToDie, StaticRPGStats staticRpgStats)
        {
            // Health is deck power times the hit count, so a zero or negative count is raised to
            // one hit.
            if (numHitsToDie < 1)
                numHitsToDie = 1;

            // Writes into the definition's existing attribute table, so def.Attributes must
            // already exist.
            PopulateNpcAttributesTable(def.Attributes, def.DeckPower, numHitsToDie, staticRpgStats);

            def.AggroRange = AggroRange;
            def.RunSpeed = RunSpeed;
            def.WalkSpeed = WalkSpeed;

            def.AIParams[AIParameter.MaxIdleWanderRange] = EnemyMaxIdleWanderRange;

            def.AIParams[AIParameter.MinIdleWait] = EnemyMinIdleWaitTime;
            def.AIParams[AIParameter.MaxIdleWait] = EnemyMaxIdleWaitTime;
        }

        public void PopulateNpcAttributesTable(AttributeSerializableDictionary attributes, int deckPower,
            int numHitsToDie, StaticRPGStats staticRpgStats)
        {
            // For example, deck power 100 with a player multiplier of 0.5 and 4 hits gives 200
            // health.
            attributes[Attribute.Health] = GetEnemyHPBase(deckPower, numHitsToDie, staticRpgStats);
            attributes[Attribute.AttackPower] = 0;
            attributes[Attribute.Evade] = 0;
            attributes[Attribute.CriticalHit] = 0;
            // The base is already rounded before the multiplier is applied and then rounded again.
            // For example, deck power 100 with HealthToDamageMultiplierEnemy 0.25 gives a base of
            // 25, and a minimum multiplier of 0.8 gives 20.
            attributes[Attribute.MinBaseDamage] = ClampRounded(EnemyDamageMultiplierMin * GetEnemyDamageBase(deckPower));
            attributes[Attribute.MaxBaseDamage] = ClampRounded(EnemyDamageMultiplierMax * GetEnemyDamageBase(deckPower));
            // Seconds become whole milliseconds by truncation, so 1.25 becomes 1250. These values
            // are not clamped like the damage values.
            attributes[Attribute.MinAttackDelay] = (int) (EnemyAttackDelaySecondsMin*1000f);
            attributes[Attribute.MaxAttackDelay] = (int) (EnemyAttackDelaySecondsMax*1000f);

            // Fill anything else in with 0
            foreach (Attribute a in Enum.GetValues(typeof (Attribute)))
            {
                // Only missing keys are filled, so values set above and any entries already in the
                // table are kept.
                if (!attributes.ContainsKey(a))
                {
                    attributes[a] = 0;
                }
            }
        }

        private float GetEnemyDamageBase(int deckPower)
        {
            return ClampRounded(deckPower*HealthToDamageMultiplierEnemy);
        }

        private int GetEnemyHPBase(int deckPower, int numHitsToDie, StaticRPGStats staticRpgStats)
        {
            return ClampRounded(deckPower*staticRpgStats.HealthToDamageMultiplierPlayer*numHitsToDie);
        }

        /// <summary>
        /// Converts a float to an int and clamps it to the range [1, 1,000,000].
        /// </summary>
        private static int ClampRounded(float num)
        {
            // Math.Round defaults to round-half-to-even, so 2.5 becomes 2 and 3.5 becomes 4.
            // Results below 1 become 1.
            return Math.Min(Math.Max((int)Math.Round(num), 1), 1000000);
        }

        /// <summary>
        /// Generates the player's starting inventory based on the defined rules.
        /// </summary>
        public Dictionary<int, int> GetNewPlayerStartingInventoryDict()
        {
            Dictionary<int, int> dict = new Dictionary<int, int>();
            for (int i = 0; i < NewPlayerInventoryItemIds.Count; ++i)
            {
                int id = NewPlayerInventoryItemIds[i];
                // ElementAtOrDefault yields 0 when the quantity list is shorter than the id list,
                // so a missing or zero quantity counts as 1.
                int numQty = NewPlayerInventoryItemQuantities.ElementAtOrDefault(i);
                if (numQty == 0)
                    numQty = 1;

                // Repeated ids add up: ids [5, 5] with quantities [2] give item 5 a total of 3.
                if (dict.ContainsKey(id))
                {
                    dict[id] += numQty;
                }
                else
                {
                    dict.Add(id, numQty);
                }
            }

            return dict;
        }
    }
}
