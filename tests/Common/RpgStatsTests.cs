/*
 * Exercises the shared RPG numbers. ServerRpgStats derives NPC attributes, party health bonuses
 * and starting inventories. StaticRPGStats is round-tripped through Serialize and Deserialize,
 * then drives hero levels, health, damage, sell value and affinity bonuses. PlayerStats builds one
 * stats object holding only the values these tests read.
 */
using System;
using System.Collections.Generic;
using Photon.MmoDemo.Common;
using Xunit;
using Attribute = Photon.MmoDemo.Common.Attribute;

namespace Tests.Common
{
    public class RpgStatsTests
    {
        private static StaticRPGStats PlayerStats()
        {
            // Only Rare gets a max level, sell value and affinity bonus here, so the Common lookup
            // further down throws.
            var stats = new StaticRPGStats { HealthToDamageMultiplierPlayer = 0.5f, HealthGrowthPerLevel = 0.1f, SellValuePerLeftoverExperience = 0.5f };
            stats.MaxLevelPerRarity[HeroRarity.Rare] = 40;
            stats.SellValuePerRarity[HeroRarity.Rare] = 300;
            stats.AffinityBonusPerRarity[(int)HeroRarity.Rare] = new AffinityBonuses { Main = 0.2f, Support = 0.1f };
            stats.OpposingAffinities[Affinity.Fire] = Affinity.Earth;
            return stats;
        }

        [Fact]
        public void NpcsScaleWithDeckPowerAndHitsToDie()
        {
            var server = new ServerRpgStats { HealthToDamageMultiplierEnemy = 0.25f, EnemyDamageMultiplierMin = 0.8f, EnemyDamageMultiplierMax = 1.2f, EnemyAttackDelaySecondsMin = 1.25f, EnemyAttackDelaySecondsMax = 2f, AggroRange = 7, EnemyMaxIdleWanderRange = 3 };
            var npc = new NpcDefinition { DeckPower = 100 };

            // With deck power 100, health is 50 when the second argument is 0 and 150 when it is
            // 3. Damage matches 100 × 0.25 = 25 scaled by 0.8 and 1.2, giving 20 and 30. The 1.25
            // s minimum delay is stored as 1250.
            server.SetNPCAttributes(npc, 3, PlayerStats());

            Assert.Equal(150, npc.Attributes[Attribute.Health]);
            Assert.Equal(20, npc.Attributes[Attribute.MinBaseDamage]);
            Assert.Equal(30, npc.Attributes[Attribute.MaxBaseDamage]);
            Assert.Equal(1250, npc.Attributes[Attribute.MinAttackDelay]);
            Assert.Equal(0, npc.Attributes[Attribute.WeaponRange]);
            Assert.Equal(7, npc.AggroRange);
            Assert.Equal(3, npc.AIParams[AIParameter.MaxIdleWanderRange]);

            server.SetNPCAttributes(npc, 0, PlayerStats());
            Assert.Equal(50, npc.Attributes[Attribute.Health]);
        }

        [Fact]
        public void PartySizeBonusesClampToTheList()
        {
            var server = new ServerRpgStats();
            // An empty bonus list is refused with InvalidOperationException rather than
            // defaulting.
            Assert.Throws<InvalidOperationException>(() => server.GetNpcHealthBonusForPlayerCount(1));
            server.NPCHealthBonusPerPlayer.AddRange(new[] { 1f, 1.5f, 2f });

            // Counts clamp to the list: 0 gives the first entry 1, 2 gives 1.5, and 6 gives the
            // last entry 2.
            Assert.Equal(1f, server.GetNpcHealthBonusForPlayerCount(0));
            Assert.Equal(1.5f, server.GetNpcHealthBonusForPlayerCount(2));
            Assert.Equal(2f, server.GetNpcHealthBonusForPlayerCount(6));
        }

        [Fact]
        public void StartingInventoryAddsDuplicatesAndDefaultsQuantityToOne()
        {
            var server = new ServerRpgStats();
            server.NewPlayerInventoryItemIds.AddRange(new[] { 5, 5, 8 });
            server.NewPlayerInventoryItemQuantities.AddRange(new[] { 2 });

            // Quantities pair with ids by position and default to 1. The first 5 gets 2 and the
            // second 5 adds 1, for a total of 3, while 8 gets 1.
            var inventory = server.GetNewPlayerStartingInventoryDict();

            Assert.Equal(3, inventory[5]);
            Assert.Equal(1, inventory[8]);
        }

        [Fact]
        public void PlayerStatsSentByTheServerDriveHeroNumbers()
        {
            var errors = new List<string>();
            // The stats make a full Serialize and Deserialize round trip first, so the asserts
            // read the values as the server would send them, with no errors reported.
            var stats = StaticRPGStats.Deserialize(PlayerStats().Serialize(), errors.Add);
            var hero = new HeroDefinition { Rarity = HeroRarity.Rare, AffinityType = Affinity.Fire };

            Assert.Empty(errors);
            Assert.Equal(40, hero.GetMaxLevel(stats));
            // With 100 base health at level 3 the total is 120, and damage is 120 × 0.5 = 60.
            // Selling a Rare with 20 leftover experience gives 300 + 20 × 0.5 = 310.
            Assert.Equal(120, stats.GetPlayerHPTotal(100, 3));
            Assert.Equal(60f, stats.GetPlayerDamageBase(100, 3));
            Assert.Equal(310, stats.GetSellValue(HeroRarity.Rare, 20));
            Assert.Equal(Affinity.Earth, stats.GetOpposingAffinity(Affinity.Fire));
            // Against the opposing Earth affinity the Rare support bonus of 0.1 applies. Against
            // Water, with the flag false, there is no bonus.
            Assert.Equal(0.1f, stats.CalculateDeckAffinityBonus(Affinity.Fire, HeroRarity.Rare, Affinity.Earth, true));
            Assert.Equal(0f, stats.CalculateDeckAffinityBonus(Affinity.Fire, HeroRarity.Rare, Affinity.Water, false));
            Assert.Throws<InvalidOperationException>(() => new HeroDefinition { Rarity = HeroRarity.Common }.GetMaxLevel(stats));
        }

        [Fact]
        public void MissingStatsAreReportedAndLeftAtDefaults()
        {
            var errors = new List<string>();
            // A table holding only MaxHeroListSize still loads that value. Each missing value is
            // reported through the callback and left at its default, such as an opposing affinity
            // of None.
            var stats = StaticRPGStats.Deserialize(new Dictionary<object, object> { { "MaxHeroListSize", 30 } }, errors.Add);

            Assert.Equal(30, stats.MaxHeroListSize);
            Assert.Contains(errors, e => e.Contains("HealthToDamageMultiplierPlayer"));
            Assert.Equal(Affinity.None, stats.GetOpposingAffinity(Affinity.Fire));
        }
    }
}
