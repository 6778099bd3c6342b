/*
 * Provides the XML serializer for equippables and converts slot names to EquipmentSlot values.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Support methods for the Equippable class and all derived classes.
    /// </summary>
    public static class EquippableHelper
    {
        /// <summary>
        /// Listing Weapon and Armor lets the serializer write and read those subtypes wherever an
        /// Equippable is declared.
        /// </summary>
        private static Type[] EquippableTypes = { typeof(Weapon), typeof(Armor) };
        public static XmlSerializer EquippableSerializer = new XmlSerializer(typeof(Equippable), EquippableTypes);

        public static bool IsValidEquipmentSlotString(string str)
        {
            return Enum.GetNames(typeof(EquipmentSlot)).Contains(str);
        }

        /// <summary>
        /// Names match exactly and case-sensitively, so "chest" fails where "Chest" succeeds.
        /// </summary>
        public static bool TryGetEquipmentSlotForString(string str, out EquipmentSlot outEquipmentSlot)
        {
            foreach (var eq in Enum.GetValues(typeof(EquipmentSlot)))
            {
                if (eq.ToString().Equals(str))
                {
                    outEquipmentSlot = (EquipmentSlot) eq;
                    return true;
                }
            }

            // On failure the out value is Chest, so callers must check the returned flag rather
            // than the slot.
            outEquipmentSlot = EquipmentSlot.Chest;
            return false;
        }
    }
}
