using System.Linq;
using System;


namespace Photon.MmoDemo.Common
{
    [Serializable]
    public sealed class AttributeModifierSet : IDefinition, ILocalizedDefinition
    {
        private int _id;

        private string _name;

        private string _displayName;

     
        /// <summary>
        /// Dictionary that maps Attributes to multiplier values. 
        /// Make sure this is reset to default atleast once before using.
        /// Use ResetAttributeModifiersToDefault and check the xml file for the format required.
        /// Attributes that have a multiplier of 1.0f (no affect) dont have to be added explicitly and 
        /// can be left out of the xml file if wanted.
        /// </summary>
        private AttributeFloatSerializableDictionary _attributeModifiers;

        /// <summary>
        /// Starts with an empty dictionary. Call ResetAttributeModifiersToDefault before
        /// CombineAttributeSets, which requires a key for every attribute.
        /// </summary>
        public AttributeModifierSet()
        {
            Name = string.Empty;
            AttributeModifiers = new AttributeFloatSerializableDictionary();
        }

        #region IDefinition Members

        /// <summary>
        /// The Id of the attribute definition.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// The internal name of the Id.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        #endregion

      

        /// <summary>
        /// The Display Name of the Attribute
        /// </summary>
        public string DisplayName
        {
            get {return _displayName;}
            set { _displayName = value; }
        }
        
        /// <summary>
        /// A dictionary that maps `Attribute` enums to `float` multiplier values.
        /// </summary>
        /// <remarks>
        /// Attributes with a multiplier of 1.0f (no effect) do not need to be explicitly added 
        /// and can be left out of the XML file if desired.
        /// </remarks>
        public AttributeFloatSerializableDictionary AttributeModifiers
        {
            get { return _attributeModifiers; }
            set { _attributeModifiers = value; }
        }

        #region Attribute Modifications

        /// <summary>
        /// Initializes the <see cref="AttributeModifiers"/> dictionary with a default value of 1.0f 
        /// for each attribute defined in the `Attribute` enum.
        /// </summary>
        /// <remarks>
        /// A multiplier of 1.0f means that the attribute will have no modification.
        /// </remarks>
        public void ResetAttributeModifiersToDefault()
        {
            AttributeHelper.ResetModifiersToDefault(AttributeModifiers);
        }

        /// <summary>
        /// Retrieves the modifier value for a given attribute.
        /// If a modifier is not specifically defined for the attribute, a default value is returned.
        /// </summary>
        /// <param name="attr">The <see cref="Attribute"/> to look up.</param>
        /// <returns>The modifier value for the specified attribute.</returns>
        public float GetModifierForAttribute(Attribute attr)
        {   
            // Try to get the modifier from the dictionary.
            if (AttributeModifiers.TryGetValue(attr, out var modifier))
            {
                // A stored entry always wins, even one equal to the default. Only a missing key
                // falls back to AttributeHelper's default for that attribute.
                return modifier;
            }

            // If the attribute's modifier is not found, return its predefined default value.
            return AttributeHelper.GetModifierDefault(attr);
        }

        /// <summary>
        /// Builds a tooltip string containing all attributes that have a modifier value other than the default 1.0f.
        /// </summary>
        public string GetTooltipString()
        {
            // Only stored entries are listed, in the dictionary's enumeration order, and an entry
            // is skipped only when it is exactly 1f. A stored 1.25 for Health becomes "Health:
            // 1.25x". F2 follows the current culture's decimal separator, and 1.001 still appears
            // as "1.00x".
            return string.Join("\n", AttributeModifiers
                .Where(x => x.Value != 1f)
                .Select(x => $"{x.Key}: {x.Value:F2}x")
                .ToArray());
        }

        /// <summary>
        /// Applies the modifiers from an <see cref="AttributeModifierSet"/> to a given `AttributeSerializableDictionary`.
        /// </summary>
        /// <param name="attributes">The dictionary to which the modifiers will be applied.</param>
        /// <param name="mod">The modifier set to apply.</param>
        public static void ApplyAttributeModifierSetNpc(AttributeSerializableDictionary attributes, AttributeModifierSet mod)
        {
            if (attributes == null) throw new ArgumentNullException(nameof(attributes));
            if (mod == null) throw new ArgumentNullException(nameof(mod));

            // Walks every enum value, but ApplyAttributeModifier only changes attributes the
            // target already holds; nothing is added.
            foreach (Attribute attribute in Enum.GetValues(typeof(Attribute)))
            {
                ApplyAttributeModifier(attributes, mod, attribute);
            }
        }

        /// <summary>
        /// Same as the NPC variant, but it changes the hero's own Attributes in place.
        /// </summary>
        public static void ApplyAttributeModifierSetHero(HeroDefinition def, AttributeModifierSet mod)
        {
            if (def == null) throw new ArgumentNullException(nameof(def));
            if (mod == null) throw new ArgumentNullException(nameof(mod));
            
            foreach (Attribute attribute in Enum.GetValues(typeof(Attribute)))
            {
                // Health is never modified for heroes; every other attribute takes the same path
                // as for NPCs.
                if (attribute == Attribute.Health)
                {
                } else ApplyAttributeModifier(def.Attributes, mod, attribute);
            }
        }
        
        /// <summary>
        /// Applies the modifier of an <see cref="AttributeModifierSet"/> to a specific attribute in the target collection.
        /// </summary>
        /// <param name="attributes">The dictionary to be modified.</param>
        /// <param name="modiferSet">The modifier to apply.</param>
        /// <param name="targetAttribute">The attribute to which the modifier will be applied.</param>
        public static void ApplyAttributeModifier(AttributeSerializableDictionary attributes, AttributeModifierSet modiferSet, Attribute targetAttribute)
        {
            // The ApplyAttributeModifierSet wrappers null-check their arguments; this method does
            // not. Attributes missing from the target stay missing rather than being inserted.
            if (!attributes.TryGetValue (targetAttribute, out int originalAttributeValue))
            {
                // This attribute is not yet in the target dictionary.
                return;
            }
            
            attributes[targetAttribute] = AttributeHelper.ApplyAttributeModifier(
                originalAttributeValue, 
                modiferSet.GetModifierForAttribute(targetAttribute),
                targetAttribute);
        }

        /// <summary>
        /// Merges modB into modA in place, and modB is only read, so its missing keys fall back to
        /// defaults. A null argument on either side makes this a silent no-op.
        /// </summary>
        public static void CombineAttributeSets(AttributeModifierSet modA, AttributeModifierSet modB)
        {
            if (modA == null || modB == null)
            {
                return;
            }

            foreach (Attribute attribute in Enum.GetValues(typeof(Attribute)))
            {
                // Checked per attribute in enum order. When this throws, attributes earlier in the
                // enum have already been combined into modA.
                if (!modA.AttributeModifiers.ContainsKey(attribute))
                {
                    throw new InvalidOperationException(
                        $"modification set A does not contain a key for attribute {attribute}, it probably needs to have ResetAsAttributeModifiers called on its AttributeModifiers before use");
                }
                modA.AttributeModifiers[attribute] = AttributeHelper.CombineModifiers(attribute, modA.AttributeModifiers[attribute], modB.GetModifierForAttribute(attribute));
            }
        }
        #endregion
    }
}
