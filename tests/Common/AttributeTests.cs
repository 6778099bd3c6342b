/*
 * Checks the attribute modifier rules: how two modifier sets merge, how a set scales an NPC
 * attribute table or a hero, and how attribute names parse. Each test builds its sets through Set,
 * which resets a set to its defaults before overriding one attribute.
 */
using System;
using Photon.MmoDemo.Common;
using Xunit;
using Attribute = Photon.MmoDemo.Common.Attribute;

namespace Tests.Common
{
    public class AttributeTests
    {
        private static AttributeModifierSet Set(Attribute attribute, float modifier)
        {
            var set = new AttributeModifierSet();
            // Resetting first matters, because the combine test below shows that a set never reset
            // to its defaults is refused with InvalidOperationException.
            set.ResetAttributeModifiersToDefault();
            set.AttributeModifiers[attribute] = modifier;
            return set;
        }

        [Fact]
        public void ModifierSetsCombineAdditivelyForPercentagesAndMultiplicativelyForDamageTaken()
        {
            var a = Set(Attribute.Health, 1.2f);
            a.AttributeModifiers[Attribute.IncomingDamageMod] = 0.5f;
            var b = Set(Attribute.Health, 1.3f);
            b.AttributeModifiers[Attribute.IncomingDamageMod] = 0.5f;

            // The result is written into the first set. Percent modifiers add their offsets from
            // 1, so 1.2 and 1.3 give 1 + 0.2 + 0.3 = 1.5. Damage-taken modifiers multiply instead,
            // so 0.5 × 0.5 = 0.25.
            AttributeModifierSet.CombineAttributeSets(a, b);

            Assert.Equal(1.5f, a.AttributeModifiers[Attribute.Health], 4);
            Assert.Equal(0.25f, a.AttributeModifiers[Attribute.IncomingDamageMod], 4);
            Assert.Throws<InvalidOperationException>(() => AttributeModifierSet.CombineAttributeSets(new AttributeModifierSet(), b));
        }

        [Fact]
        public void ApplyingASetChangesOnlyAttributesTheTargetHolds()
        {
            var attributes = new AttributeSerializableDictionary { { Attribute.AttackPower, 100 }, { Attribute.CriticalHit, 5000 }, { Attribute.MinBaseDamage, 1 } };
            var set = Set(Attribute.AttackPower, 1.25f);
            set.AttributeModifiers[Attribute.CriticalHit] = 2f;
            set.AttributeModifiers[Attribute.MinBaseDamage] = 0.1f;

            // Each attribute the table holds is scaled: 100 × 1.25 = 125 and 5000 × 2 = 15000.
            // MinBaseDamage 1 × 0.1 is expected to stay 1 rather than fall to 0. Evade is absent
            // from the table and is not added.
            AttributeModifierSet.ApplyAttributeModifierSetNpc(attributes, set);

            Assert.Equal(125, attributes[Attribute.AttackPower]);
            Assert.Equal(15000, attributes[Attribute.CriticalHit]);
            Assert.Equal(1, attributes[Attribute.MinBaseDamage]);
            Assert.False(attributes.ContainsKey(Attribute.Evade));
        }

        [Fact]
        public void HeroSetsLeaveHealthAlone()
        {
            var hero = new HeroDefinition();
            hero.Attributes[Attribute.Health] = 100;
            hero.Attributes[Attribute.Evade] = 10;

            // A Health modifier of 2 leaves health at 100, while an Evade modifier of 2 doubles
            // Evade from 10 to 20.
            AttributeModifierSet.ApplyAttributeModifierSetHero(hero, Set(Attribute.Health, 2f));
            AttributeModifierSet.ApplyAttributeModifierSetHero(hero, Set(Attribute.Evade, 2f));

            Assert.Equal(100, hero.Attributes[Attribute.Health]);
            Assert.Equal(20, hero.Attributes[Attribute.Evade]);
        }

        [Fact]
        public void AttributeNamesParseExactly()
        {
            Attribute attribute;
            // Parsing is case-sensitive: the exact enum name succeeds and the lowercase spelling
            // fails.
            Assert.True(AttributeHelper.TryGetAttributeForString("AttackPower", out attribute));
            Assert.Equal(Attribute.AttackPower, attribute);
            Assert.False(AttributeHelper.TryGetAttributeForString("attackpower", out attribute));
        }
    }
}
