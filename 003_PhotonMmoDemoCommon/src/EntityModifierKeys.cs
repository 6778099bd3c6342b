/*
 * Turns six fixed modifier names into int keys, hashing each name once when the class is first
 * used.
 */
namespace Photon.MmoDemo.Common
{
    public static class EntityModifierKeys
    {
        private const string AreaOfEffectRangeModifierKey = "areaOfEffectRangeModifier";
        private const string TrapDamageModifierKey = "trapDamageModifier";
        private const string ThrowableDamageModifierKey = "throwableDamageModifier";
        private const string GoldDropModifierKey = "goldDropModifier";
        private const string SpeedModifierKey = "speedModifier";
        private const string AffinityModifierKey = "affinityModifier";
        public static readonly int AreaOfEffectRangeModifier;
        public static readonly int TrapDamageModifier;
        public static readonly int ThrowableDamageModifier;
        public static readonly int GoldDropModifier;
        public static readonly int SpeedModifier;
        public static readonly int AffinityModifier;

        /// <summary>
        /// Keys come from string.GetHashCode, which .NET keeps stable only within one process; on
        /// .NET Core the same name can hash differently on each run, so these ints match only keys
        /// computed in the same process.
        /// </summary>
        static EntityModifierKeys()
        {
            AreaOfEffectRangeModifier = AreaOfEffectRangeModifierKey.GetHashCode();
            TrapDamageModifier = TrapDamageModifierKey.GetHashCode();
            ThrowableDamageModifier = ThrowableDamageModifierKey.GetHashCode();
            GoldDropModifier = GoldDropModifierKey.GetHashCode();
            SpeedModifier = SpeedModifierKey.GetHashCode();
            AffinityModifier = AffinityModifierKey.GetHashCode();
        }
    }
}
