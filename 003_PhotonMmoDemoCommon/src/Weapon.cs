using System;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// An equippable held in the hand; the sibling of Armor.
    /// </summary>
    [Serializable]
    public sealed class Weapon : Equippable
    {
        /// <summary>
        /// The animation set a hero uses with its weapon. TwoHanded is a second spelling of TwoHand.
        /// </summary>
        public enum AnimType
        {
            Default,
            Sword,
            Bow,
            Wand,
            DualWield,
            Staff,
            TwoHand,
            TwoHanded = TwoHand,
            Attack_Melee_1H,
            Archer,
            Assassin,
            Healer,
            Melee,
            Slasher,
            Spell,
            Gun,
            OneHandedGun
        }

        public enum WeaponType
        {
            Melee,
            Ranged
        }

        public WeaponType Type { get; set; }

        /// <summary>
        /// The model of the projectile a ranged weapon fires; 0 for none.
        /// </summary>
        public int ProjectileModel { get; set; }

        public float ProjectileSpeed { get; set; }
    }
}
