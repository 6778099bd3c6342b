// Stands in for the game's server: the definitions it answers from (a small built-in set, or tables read from a folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Photon.MmoDemo.Common;
using Attribute = Photon.MmoDemo.Common.Attribute;

namespace GameServerStandIn
{
    /// <summary>
    /// What the stand-in knows of the game's definitions: new-player values, the stats the client
    /// asks for, heroes, levels, crystals, packs, purchases, achievements and the current event. Built-in values by default;
    /// Load replaces each table found as a DefinitionFile XML in a folder.
    /// </summary>
    public sealed class GameData
    {
        public GameData()
        {
            Rpg = new ServerRpgStats
            {
                Id = 1, Name = "Default", StartingSoftCurrency = 1000, StartingPremiumCurrency = 100, StartingHeroListSize = 20, WalkSpeed = 2f, RunSpeed = 5f,
                StartingDungeonDeckPower = 100, HealthToDamageMultiplierEnemy = 0.25f, EnemyDamageMultiplierMin = 0.8f, EnemyDamageMultiplierMax = 1.2f,
                EnemyAttackDelaySecondsMin = 1.5f, EnemyAttackDelaySecondsMax = 2.5f, AggroRange = 8f, DeckAffinityDamageReductionRatio = 0.5f
            };
            Rpg.NPCHealthBonusPerPlayer.AddRange(new[] { 1f, 1.5f, 2f, 2.5f });
            Rpg.NPCDamageBonusPerPlayer.AddRange(new[] { 1f, 1.2f, 1.4f, 1.6f });
            Rpg.NPCAttackDelayBonusPerPlayer.AddRange(new[] { 1f, 0.9f, 0.8f, 0.7f });
            Rpg.NewPlayerInventoryItemIds.AddRange(new[] { 1, 2 });
            Rpg.NewPlayerInventoryItemQuantities.AddRange(new[] { 1, 2 });
            Stats = new StaticRPGStats { HealthToDamageMultiplierPlayer = 0.1f, HealthGrowthPerLevel = 0.1f, MaxHeroListSize = 100, NormalSpeedupSeconds = 1800, ShinySpeedupSeconds = 900, DullSpeedupSeconds = 3600, SellValuePerLeftoverExperience = 0.1f };
            foreach (HeroRarity rarity in Enum.GetValues(typeof(HeroRarity)))
            {
                Stats.MaxLevelPerRarity[rarity] = 10 * (1 + (int)rarity);
                Stats.SellValuePerRarity[rarity] = 100 << (int)rarity;
            }

            Heroes = new List<HeroDefinition>
            {
                new HeroDefinition { Id = 1, Name = "Hero1", AffinityType = Affinity.Fire, Rarity = HeroRarity.Common, Attributes = HeroAttributes(100, 10, 200), Spells = { 2 }, Appearance = new CharacterAppearance { ModelId = 11 } },
                new HeroDefinition { Id = 2, Name = "Hero2", AffinityType = Affinity.Water, Rarity = HeroRarity.Uncommon, Attributes = HeroAttributes(120, 12, 600), Spells = { 3 }, Appearance = new CharacterAppearance { ModelId = 12 } },
                new HeroDefinition { Id = 3, Name = "Hero3", AffinityType = Affinity.Earth, Rarity = HeroRarity.Rare, Attributes = HeroAttributes(150, 15, 800), Spells = { 4 }, Appearance = new CharacterAppearance { ModelId = 13 },
                    EventAttributes = new EventAttributeModifiers { EventId = 1, AttributeModifierSetIds = { 2 } } }
            };
            Evolutions = Heroes.Select(x => new HeroEvolutionDefinition { Id = x.Id, Name = x.Name + "Evolved", AttributeModifierSetId = 1 }).ToList();
            Modifiers = new List<AttributeModifierSet> { ModifierSet(1, "Evolved", 1.5f), ModifierSet(2, "EventBonus", 1.2f) };
            Spells = new List<SpellDefinition>
            {
                new SpellDefinition { Id = 2, Name = "FireStrike", Cooldown = 8000, Range = 3, Effects = { new DirectDamageDef { DamageMultiplier = 2f } } },
                new SpellDefinition { Id = 3, Name = "HealingWave", Type = SpellType.AreaOfEffectUntargeted, Selector = TargetSelector.SelectFriendly, Cooldown = 12000, Radius = 6, Effects = { new DirectHealingDef() } },
                new SpellDefinition { Id = 4, Name = "StoneArrow", Cooldown = 10000, Range = 10, Effects = { new DirectDamageDef { DamageMultiplier = 1.5f } } }
            };
            Items = new List<InventoryItemDefinition>
            {
                new InventoryItemDefinition { Id = 1, Name = "TutorialCrystal", Type = InventoryItemType.TemporaryInventoryItem, Quality = CrystalSummonQuality.Tutorial },
                new InventoryItemDefinition { Id = 2, Name = "DullFireCrystal", DisplayName = "ITEM_DULL_FIRE_CRYSTAL", Type = InventoryItemType.TemporaryInventoryItem, Quality = CrystalSummonQuality.Dull },
                new InventoryItemDefinition { Id = 3, Name = "ShinyWaterCrystal", Type = InventoryItemType.TemporaryInventoryItem, Quality = CrystalSummonQuality.Shiny, AffinityType = Affinity.Water }
            };
            Packs = new List<PremiumPackDefinition>
            {
                new PremiumPackDefinition { Id = 1, Name = "DullFireCrystal", PremiumCurrencyCost = 10, SoftCurrencyCost = 500, Items = { new PremiumItem { ItemId = 2, Quantity = 1 } } },
                new PremiumPackDefinition { Id = 2, Name = "ShinyWaterCrystal", PremiumCurrencyCost = 30, SoftCurrencyCost = 2000, Items = { new PremiumItem { ItemId = 3, Quantity = 1 } } },
                new PremiumPackDefinition { Id = 3, Name = "HeroSlots", PremiumCurrencyCost = 20 },
                new PremiumPackDefinition { Id = 4, Name = "RevivePlayer", PremiumCurrencyCost = 5 },
                new PremiumPackDefinition { Id = 1373457800, Name = "SummonSlot2", PremiumCurrencyCost = 50 },
                new PremiumPackDefinition { Id = 877436470, Name = "SummonSlot3", PremiumCurrencyCost = 100 }
            };
            SummonSlotPackIds = new[] { 0, 1373457800, 877436470 };
            Levels = Enumerable.Range(1, 50).Select(i => new LevelDefinition { Id = i, Level = i, Name = "Level" + i, ExperienceSpan = 100 }).ToList();
            Iaps = new List<IAPDefinition> { new IAPDefinition { Id = 1, Name = "PremiumSmall", AppSpecificCurrencyAmount = 100 } };
            HeroSlotPackId = 3;
            RevivePackId = 4;
            HeroSlotsPerPack = 5;
            ExperiencePerLevelUp = 100;

            Event = new EventDefinition { Id = 1, Name = "Event", DisplayName = "EVENT_NAME", MapAssetId = 1, Duration = 7 * 24 * 60 };
            foreach (EventDifficulty difficulty in Enum.GetValues(typeof(EventDifficulty)))
            {
                for (int i = 1; i <= 3; i++)
                {
                    int id = 10 * ((int)difficulty + 1) + i;
                    Event.BlockDefinitions.Add(new EventBlockDefinition { BlockId = id, Name = "Stage" + id, DisplayName = "Stage" + id, BlockType = EventBlockType.Capture, BlockDifficulty = difficulty, ExpectedDeckPower = 100 * ((int)difficulty + i), WorldIdList = { 100 + id } });
                }
            }

            var tier = new EventTierRewardBundle { EventPointThreshold = 100 };
            tier.RewardItems.Add(new EventRewardItem { ItemId = 2, Quantity = 1 });
            var top = new EventLeaderboardRewardBundle { LeaderboardRankBest = 1, LeaderboardRankWorst = 10 };
            top.RewardHeroes.Add(3);
            Event.RewardBundles.Add(tier);
            Event.RewardBundles.Add(top);
            Event.EventInfoBundles.Add(new EventInfoBundle { iconId = 1, heroId = 3, textLocKey = "EVENT_INFO" });

            // Each achievement counts the operation its Name names.
            Achievements = new List<AchievementDefinition>
            {
                Achievement(1, "ChatEmote", AchievementType.Daily, 0, Stage("ACHIEVEMENT_EMOTE", 1, 2, 1, 5)),
                Achievement(2, "LevelUpHero", AchievementType.Repeat, 0, Stage("ACHIEVEMENT_TRAIN", 1, 2, 1, 10), Stage("ACHIEVEMENT_TRAIN", 3, 3, 1, 20)),
                Achievement(3, "SellHeroes", AchievementType.Pool, 0, Stage("ACHIEVEMENT_SELL", 1, 2, 2, 10)),
                Achievement(4, "EvolveHero", AchievementType.Pool, 0, Stage("ACHIEVEMENT_EVOLVE", 1, 3, 1, 20)),
                Achievement(5, "EnterGameEvent", AchievementType.Event, Event.Id, Stage("ACHIEVEMENT_EVENT", 1, 2, 1, 10), Stage("ACHIEVEMENT_EVENT", 3, 3, 1, 30))
            };
        }

        public ServerRpgStats Rpg { get; set; }

        public StaticRPGStats Stats { get; set; }

        public List<HeroDefinition> Heroes { get; set; }

        // Each hero's evolution, by the hero's Id: the attribute modifier set an evolved hero takes.
        public List<HeroEvolutionDefinition> Evolutions { get; set; }

        public List<AttributeModifierSet> Modifiers { get; set; }

        // The heroes' spells: what InvokeSpell casts.
        public List<SpellDefinition> Spells { get; set; }

        // Summoning crystals among them are what BeginCrystalSummon and the packs hand out.
        public List<InventoryItemDefinition> Items { get; set; }

        public List<PremiumPackDefinition> Packs { get; set; }

        public List<IAPDefinition> Iaps { get; set; }

        // Levels in order; a level's experience starts where the one before it ends.
        public List<LevelDefinition> Levels { get; set; }

        public List<AchievementDefinition> Achievements { get; set; }

        // The pack whose premium cost unlocks each summoning slot, by slot index (slot 0 is open from the start).
        public int[] SummonSlotPackIds { get; set; }

        public EventDefinition Event { get; set; }

        // The pack GetHeroSlotPacks names; buying it adds HeroSlotsPerPack to the user's hero list size.
        public int HeroSlotPackId { get; set; }

        public int HeroSlotsPerPack { get; set; }

        // The pack DeathPanel buys before ReEnterWorldInstance revives the avatar.
        public int RevivePackId { get; set; }

        // Experience a LevelUpHero adds.
        public int ExperiencePerLevelUp { get; set; }

        public string TownScene = "Town";
        public string TutorialScene = "TutorialDungeon";
        public string DungeonScene = "Dungeon";

        // Minutes a crystal of the quality takes to summon (0 for the tutorial crystal).
        public int SummonMinutes(CrystalSummonQuality quality)
        {
            switch (quality)
            {
                case CrystalSummonQuality.Tutorial: return 0;
                case CrystalSummonQuality.Shiny: return 480;
                case CrystalSummonQuality.Normal: return 240;
                default: return 60;
            }
        }

        public HeroDefinition Hero(int id)
        {
            return Heroes.FirstOrDefault(x => x.Id == id);
        }

        public InventoryItemDefinition Item(int id)
        {
            return Items.FirstOrDefault(x => x.Id == id);
        }

        public PremiumPackDefinition Pack(int id)
        {
            return Packs.FirstOrDefault(x => x.Id == id);
        }

        public AchievementDefinition Achievement(int id)
        {
            return Achievements.FirstOrDefault(x => x.Id == id);
        }

        // The experience still needed to finish the level the experience is in (negative past the last level).
        public int LeftoverExperience(int experience)
        {
            int start = 0;
            for (int i = 0; i < Levels.Count; i++)
            {
                if (experience < start + Levels[i].ExperienceSpan || i == Levels.Count - 1)
                {
                    return Levels[i].ExperienceSpan - (experience - start);
                }

                start += Levels[i].ExperienceSpan;
            }

            return 0;
        }

        // The level the experience is in (the last level past the end), as the client reads it.
        public int Level(int experience)
        {
            int end = 0;
            foreach (var level in Levels)
            {
                end += level.ExperienceSpan;
                if (experience < end) return level.Level;
            }

            return Levels.Count == 0 ? 1 : Levels[Levels.Count - 1].Level;
        }

        // The hero's modifier of the attribute as the client combines it: the hero's own sets, the current
        // event's sets when the hero is the event's, then its evolution's set once evolved.
        public float Modifier(HeroDefinition hero, int evolution, Attribute attribute)
        {
            var ids = hero.AttributeModifierIds.ToList();
            if (hero.EventAttributes.EventId == Event.Id) ids.AddRange(hero.EventAttributes.AttributeModifierSetIds);
            var evolved = evolution > 0 ? Evolutions.FirstOrDefault(x => x.Id == hero.Id) : null;
            if (evolved != null) ids.Add(evolved.AttributeModifierSetId);
            float modifier = AttributeHelper.GetModifierDefault(attribute);
            foreach (var set in ids.Select(id => Modifiers.FirstOrDefault(x => x.Id == id)).Where(x => x != null))
            {
                modifier = AttributeHelper.CombineModifiers(attribute, modifier, set.GetModifierForAttribute(attribute));
            }

            return modifier;
        }

        // A hero's attributes as the content gives them: health, attack, attack speed and weapon reach (cm).
        private static AttributeSerializableDictionary HeroAttributes(int hp, int attack, int reach)
        {
            return new AttributeSerializableDictionary { { Attribute.HP, hp }, { Attribute.Attack, attack }, { Attribute.AttackSpeedMilliseconds, 1000 }, { Attribute.WeaponRange, reach } };
        }

        private static AttributeModifierSet ModifierSet(int id, string name, float hpAndAttack)
        {
            var set = new AttributeModifierSet { Id = id, Name = name };
            set.AttributeModifiers.Add(Attribute.HP, hpAndAttack);
            set.AttributeModifiers.Add(Attribute.Attack, hpAndAttack);
            return set;
        }

        private static AchievementDefinition Achievement(int id, string name, AchievementType type, int eventId, params AchievementStage[] stages)
        {
            return new AchievementDefinition { Id = id, Name = name, Type = type, EventId = eventId, IconId = 1, Stages = stages.ToList() };
        }

        private static AchievementStage Stage(string description, int goal, int rewardItemId, int rewardQuantity, int bypassCost)
        {
            var stage = new AchievementStage { StageDescription = description, GoalAmount = goal, StageBypassCostInRubies = bypassCost };
            stage.StageItemRewards.Add(new AchievementRewardItem { ItemId = rewardItemId, Quantity = rewardQuantity });
            return stage;
        }

        public SpellDefinition Spell(int id)
        {
            return Spells.FirstOrDefault(x => x.Id == id);
        }

        // Replaces each table that the folder holds as DefinitionFile XML under its table name:
        // ServerRpgStats.xml, Heroes.xml, HeroEvolution.xml, AttributeModifierSetDefinitions.xml, Levels.xml, Spells.xml,
        // InventoryItems.xml, PremiumPacks.xml, IAPDefinitions.xml, Achievements.xml, Events.xml.
        public void Load(string folder)
        {
            Rpg = Table<ServerRpgStats>(folder, "ServerRpgStats").FirstOrDefault() ?? Rpg;
            Heroes = Table(folder, "Heroes", Heroes);
            Evolutions = Table(folder, "HeroEvolution", Evolutions);
            Modifiers = Table(folder, "AttributeModifierSetDefinitions", Modifiers);
            Levels = Table(folder, "Levels", Levels);
            var spells = Table<SpellDefinition>(folder, "Spells", typeof(WeaponDamageDef), typeof(DirectDamageDef), typeof(DirectHealingDef), typeof(StunDef));
            Spells = spells.Length > 0 ? spells.ToList() : Spells;
            Items = Table(folder, "InventoryItems", Items);
            Packs = Table(folder, "PremiumPacks", Packs);
            Iaps = Table(folder, "IAPDefinitions", Iaps);
            Achievements = Table(folder, "Achievements", Achievements);
            Event = Table<EventDefinition>(folder, "Events", typeof(EventTierRewardBundle), typeof(EventLeaderboardRewardBundle)).FirstOrDefault() ?? Event;
        }

        private static List<T> Table<T>(string folder, string name, List<T> fallback)
        {
            var table = Table<T>(folder, name);
            return table.Length > 0 ? table.ToList() : fallback;
        }

        private static T[] Table<T>(string folder, string name, params Type[] extraTypes)
        {
            var file = DefinitionFile<T>.LoadFromFile(Path.Combine(folder, name + ".xml"), extraTypes);
            return file == null || file.Definitions == null ? new T[0] : file.Definitions;
        }
    }
}
