/*
 * Describes one hero type: identity and names, scale, attributes, equipment, appearance, tags,
 * spell and rune ids, rarity and star rating, with defaults set in the constructor. GetMaxLevel is
 * its only behaviour. It maps the hero's Rarity to a level cap through a table held by a
 * StaticRPGStats instance, and it throws rather than guessing a value when that table or its entry
 * is missing.
 */
using System;
using System.Collections.Generic;
using ExitGames.Common.Util;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public class HeroDefinition : IDefinition, ILocalizedDefinition, ITaggable
    {
        /// <summary>
        /// Collections start empty and Scale at (1, 1, 1), so a new hero starts at unit size.
        /// Rarity is Common, AffinityType is None and NumRuneSlots is 0.
        /// </summary>
        public HeroDefinition()
        {
            Id = 0;
            Name = "";
            DisplayName = "";
            Scale = new SerializableVector3(1.0f, 1.0f, 1.0f);
            Attributes = new AttributeSerializableDictionary();
            Equippables = new EquippableSerializableDictionary();
            Appearance = new CharacterAppearance();
            Tags = new List<string>();
            RunSpeed = 5.0f;
            AudioSet = 0;
            Immunities = new List<ActionEffectType>();
            AttributeModifierIds = new List<int>();
            AffinityType = Affinity.None;
            WeaponAnimType = Weapon.AnimType.Default;
            Rarity = HeroRarity.Common;
            Rating = HeroStarRating.OneStar;
            Spells = new List<int>();
            PassiveSpells = new List<int>();
            NumRuneSlots = 0;
            ProducibleRuneIds = new List<int>();
            EquippableRuneIds = new List<int>();
            EventAttributes = new EventAttributeModifiers();
            FlavorEmote = EmoteAnimation.Cheer;
            DisplayBio = string.Empty;
            SpellPowerTier = 0;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public SerializableVector3 Scale { get; set; }

        public AttributeSerializableDictionary Attributes { get; set; }

        public EquippableSerializableDictionary Equippables { get; set; }

        public CharacterAppearance Appearance { get; set; }

        public List<string> Tags { get; set; }

        public float RunSpeed { get; set; }

        public int AudioSet { get; set; }

        public List<ActionEffectType> Immunities { get; set; }

        public List<int> AttributeModifierIds { get; set; }

        public Affinity AffinityType { get; set; }

        public Weapon.AnimType WeaponAnimType { get; set; }

        public HeroRarity Rarity { get; set; }

        public HeroStarRating Rating { get; set; }

        public List<int> Spells { get; set; }

        public List<int> PassiveSpells { get; set; }

        public int NumRuneSlots { get; set; }

        public List<int> ProducibleRuneIds { get; set; }

        public List<int> EquippableRuneIds { get; set; }

        public EventAttributeModifiers EventAttributes { get; set; }

        public EmoteAnimation FlavorEmote { get; set; }

        public string DisplayBio { get; set; }

        public int SpellPowerTier { get; set; }

        public int GetMaxLevel(StaticRPGStats stats)
        {
            // Both checks run before the lookup, so a null stats gives ArgumentNullException and a
            // null table gives InvalidOperationException instead of a NullReferenceException.
            if (stats == null) throw new ArgumentNullException("stats");

            if (stats.MaxLevelPerRarity == null) throw new InvalidOperationException("stats.MaxLevelPerRarity == null");

            int maxLevel = 0;
            // For example, if the table maps Common to 30, a default hero returns 30. With no
            // entry for the hero's rarity there is no fallback to 0, and the call throws with the
            // rarity in the message.
            if (stats.MaxLevelPerRarity.TryGetValue(Rarity, out maxLevel))
            {
                return maxLevel;
            }
            else
            {
                throw new InvalidOperationException("stats.MaxLevelPerRarity didn't contain key for rarity " + this.Rarity);
            }
        }
    }
}
