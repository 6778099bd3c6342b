using System;
using System.Linq;

namespace Photon.MmoDemo.Common
{
    public static class AttributeHelper
    {
        /// <summary>
        /// Matching is exact and case-sensitive against enum names.
        /// </summary>
        public static bool TryGetAttributeForString(string str, out Attribute outAttribute)
        {
            foreach(var attribute in Enum.GetValues(typeof(Attribute)))
            {
                if (attribute.ToString().Equals(str))
                {
                    outAttribute = (Attribute)attribute;
                    return true;
                }
            }

            // Health is only a placeholder for the out parameter; the false result is what signals
            // failure.
            outAttribute = Attribute.Health;
            return false;
        }

        public static float GetModifierDefault(Attribute attribute)
        {
            // Every attribute currently defaults to 1.0, the neutral multiplier.
            return 1.0f;
        }

        public static float CombineModifiers (Attribute attribute, float modA, float modB)
        {
            switch(attribute)
            {
                case Attribute.Health:
                case Attribute.AttackPower:
                case Attribute.CriticalHit:
                case Attribute.Evade:
                case Attribute.MinAttackDelay:
                case Attribute.MaxAttackDelay:
                case Attribute.AttackRange:
                    // Additive stacking of percentage bonuses: 1.2 and 1.3 combine to 1.5, not
                    // 1.56.
                    return modA + modB - 1;
                case Attribute.IncomingDamageMod:
                    // Damage taken stacks multiplicatively: 0.5 and 0.5 give 0.25, so reductions
                    // never reach zero from addition.
                    return modA * modB;
                default:
                    return modA * modB;
            }
        }

        public static void ResetModifiersToDefault(SerializableDictionary<Attribute, float> attributes)
        {
            // Reassigning the parameter only affects the local copy; a null argument leaves the
            // caller with nothing.
            if (attributes == null)
                attributes = new SerializableDictionary<Attribute,float>();

            foreach (var attribute in Enum.GetValues(typeof(Attribute)))
            {
                if (!attributes.ContainsKey((Attribute)attribute))
                    attributes.Add((Attribute)attribute, GetModifierDefault((Attribute)attribute));
                else
                    attributes[(Attribute)attribute] = GetModifierDefault((Attribute)attribute);
            }
        }

        private static int RoundToInt(float value)
        {
            // Rounds half up for non-negative values only; -1.7 becomes -1 because the cast
            // truncates toward zero.
            return (int)(value + 0.5f);
        }

        /// <summary>
        /// For all attributes but crit, we apply multiplicatively. Ex, for a +100% move speed
        /// modifier, attributeModifier = 2.0f. (Round to nearest int because yeah.)
        /// 
        /// For crits, we apply additively: +100% adds 10000.
        /// </summary>
        public static int ApplyAttributeModifier(int baseAttribute, float attributeModifier, Attribute targetAttribute)
        {
            switch(targetAttribute)
            {
                case Attribute.CriticalHit:
                    // CriticalHit is percent * 10000 (so, 50% crit chance becomes 5000). Represent the modifier
                    // as a multiplicative effect (+100% is '2.0f'), then, subtract to get into the range of
                    // values that us encoding as an integer fancy pants storage type likes.
                    int critMod = RoundToInt(attributeModifier * 10000) - 10000;
                    return baseAttribute + critMod;

                case Attribute.MinBaseDamage:
                case Attribute.MaxBaseDamage:
                    // Let's try not ever doing a zero damage hit.
                    return Math.Max(RoundToInt(baseAttribute * attributeModifier), 1);

                default:
                    // Example: base 100 times 1.25 gives 125.
                    return RoundToInt(baseAttribute * attributeModifier);
            }
        }
    }
}
