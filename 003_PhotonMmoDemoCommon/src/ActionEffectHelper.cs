/*
 * Holds one shared static array of seventeen effect definition types, listed in a fixed order.
 * Four of them are defined below, each deriving from ActionEffect.
 */
using System;

namespace Photon.MmoDemo.Common
{
    public static class ActionEffectHelper
    {
        /// <summary>
        /// Array positions follow this listing order. A new effect definition appears here only
        /// once it is added to the list.
        /// </summary>
        public static Type[] TypeList = new Type[]
        {
            typeof (DirectDamageDef),
            typeof (DamageOverTimeDef),
            typeof (SpeedModifierDef),
            typeof (StunDef),
            typeof (KnockbackDef),
            typeof (PullDef),
            typeof (WeaponDamageDef),
            typeof (ChangeCooldownDef),
            typeof (DirectHealingDef),
            typeof (HealOverTimeDef),
            typeof (DamageShieldDef),
            typeof (AttributeModifierEffectDef),
            typeof (GoldDropModifierDef),
            typeof (AffinityModifierEffectDef),
            typeof (AreaOfEffectRangeModifierDef),
            typeof (ThrowableItemDamageModifierDef),
            typeof (TrapDamageModifierDef)
        };
    }
}
