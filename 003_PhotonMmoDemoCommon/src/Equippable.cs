/*
 * Holds the attachment prefab, texture, mirroring, hair and tint settings shared by Armor and
 * Weapon, and flattens an instance to a string-keyed dictionary and back. ToDictionary tags the
 * entry with its concrete subtype and that subtype's fields. FromDictionary reads the tag to
 * decide whether to build an Armor or a Weapon, so the two methods must keep the same keys and
 * boxed types.
 */
using System;
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// This is the common super-type of Weapon and Armor
    /// </summary>
    [Serializable]
    public class Equippable
    {
        public int AttachmentPrefab_MainRight;
        public int AttachmentPrefab_Left;

        public string AttachmentTexture_MainRight;
        public string AttachmentTexture_Left;

        public bool MirrorAttachmentPrefab;
        public bool RemovesHair;

        /// <summary>
        /// A prefab id of 0 means no attachment on that side, which HasAttachments relies on;
        /// TintColor starts as white.
        /// </summary>
        public Equippable()
        {
            AttachmentPrefab_MainRight = 0;
            AttachmentPrefab_Left = 0;

            RemovesHair = false;

            TintColor = SerializableColor.White;
        }

        public SerializableColor TintColor { get; set; }
        /// <summary>
        /// True when either side has a non-zero prefab id; textures alone do not count.
        /// </summary>
        public bool HasAttachments()
        {
            return (AttachmentPrefab_MainRight != 0) || (AttachmentPrefab_Left != 0);
        }

        public Dictionary<object, object> ToDictionary()
        {
            var dic = new Dictionary<object, object>();

            // Only Armor and Weapon instances get an EquippableType entry, and FromDictionary
            // requires that entry to choose what to build.
            var armor = this as Armor;
            if (armor != null)
            {
                dic["EquippableType"] = "Armor";
                dic["ArmorSetId"] = armor.ArmorSetId;
            }
            var weapon = this as Weapon;
            if (weapon != null)
            {
                dic["EquippableType"] = "Weapon";
                // Type is stored boxed as Weapon.WeaponType, the exact type FromDictionary unboxes
                // it to.
                dic["Type"] = weapon.Type;
                dic["ProjectileModel"] = weapon.ProjectileModel;
                dic["ProjectileSpeed"] = weapon.ProjectileSpeed;
            }

            dic["AttachmentPrefab_MainRight"] = AttachmentPrefab_MainRight;
            dic["AttachmentPrefab_Left"] = AttachmentPrefab_Left;
            dic["AttachmentTexture_MainRight"] = AttachmentTexture_MainRight;
            dic["AttachmentTexture_Left"] = AttachmentTexture_Left;
            dic["MirrorAttachmentPrefab"] = MirrorAttachmentPrefab;
            dic["RemovesHair"] = RemovesHair;

            // The colour is split into four entries that FromDictionary unboxes as float before
            // rebuilding the SerializableColor.
            dic["TintColorR"] = TintColor.R;
            dic["TintColorG"] = TintColor.G;
            dic["TintColorB"] = TintColor.B;
            dic["TintColorA"] = TintColor.A;

            return dic;
        }

        public static Equippable FromDictionary(Dictionary<object, object> properties)
        {
            // TryGetValue leaves the value null when a tint key is absent, and unboxing null to
            // float throws, so all four tint keys must be present as floats.
            object tintColorRValue;
            properties.TryGetValue("TintColorR", out tintColorRValue);
            var tintColorR = (float)tintColorRValue;
            object tintColorGValue;
            properties.TryGetValue("TintColorG", out tintColorGValue);
            var tintColorG = (float)tintColorGValue;
            object tintColorBValue;
            properties.TryGetValue("TintColorB", out tintColorBValue);
            var tintColorB = (float)tintColorBValue;
            object tintColorAValue;
            properties.TryGetValue("TintColorA", out tintColorAValue);
            var tintColorA = (float)tintColorAValue;

            // The indexer throws KeyNotFoundException when EquippableType is missing.
            string equippableType = (string)properties["EquippableType"];

            // Shared fields are copied the same way in both branches. Each branch then adds its
            // own fields: ArmorSetId for Armor, and Type, ProjectileModel and ProjectileSpeed for
            // Weapon. Every one of these must be present with its exact boxed type.
            if (equippableType == "Armor")
            {
                return new Armor
                {
                    AttachmentPrefab_MainRight = (int)properties["AttachmentPrefab_MainRight"],
                    AttachmentPrefab_Left = (int)properties["AttachmentPrefab_Left"],
                    AttachmentTexture_MainRight = (string)properties["AttachmentTexture_MainRight"],
                    AttachmentTexture_Left = (string)properties["AttachmentTexture_Left"],
                    MirrorAttachmentPrefab = (bool)properties["MirrorAttachmentPrefab"],
                    RemovesHair = (bool)properties["RemovesHair"],
                    TintColor = new SerializableColor()
                                    {
                                        R = tintColorR,
                                        G = tintColorG,
                                        B = tintColorB,
                                        A = tintColorA
                                    },
                    ArmorSetId = (int)properties["ArmorSetId"]
                };
            }
            else if (equippableType == "Weapon")
            {
                return new Weapon
                {
                    AttachmentPrefab_MainRight = (int)properties["AttachmentPrefab_MainRight"],
                    AttachmentPrefab_Left = (int)properties["AttachmentPrefab_Left"],
                    AttachmentTexture_MainRight = (string)properties["AttachmentTexture_MainRight"],
                    AttachmentTexture_Left = (string)properties["AttachmentTexture_Left"],
                    MirrorAttachmentPrefab = (bool)properties["MirrorAttachmentPrefab"],
                    RemovesHair = (bool)properties["RemovesHair"],
                    TintColor = new SerializableColor()
                    {
                        R = tintColorR,
                        G = tintColorG,
                        B = tintColorB,
                        A = tintColorA
                    },
                    Type = (Weapon.WeaponType)properties["Type"],
                    ProjectileModel = (int)properties["ProjectileModel"],
                    ProjectileSpeed = (float)properties["ProjectileSpeed"]
                };
            }
            else
            {
                // Any tag other than exactly "Armor" or "Weapon" ends here, since the string
                // comparison is case-sensitive.
                throw new InvalidOperationException("unknown equippable type " + equippableType);
            }
        }
    }
}
