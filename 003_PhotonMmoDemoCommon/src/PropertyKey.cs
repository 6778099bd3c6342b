/*
 * Byte property keys numbered 0 to 35 in declaration order, one per named property, kept as
 * constants in a static class.
 */
namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Const values are copied into calling code when it compiles, so a caller built earlier keeps
    /// using the old number until it is rebuilt; changing an existing key's value splits the two
    /// builds.
    /// </summary>
    public static class PropertyKey
    {
        public const byte Id = 0;
        public const byte Text = 1;
        public const byte FlavorText = 2;
        public const byte Health = 3;
        public const byte MaxHealth = 4;
        public const byte MaxHeroSlots = 5;
        public const byte Scale = 6;
        public const byte ModelGuid = 7;
        public const byte Interactable = 8;
        public const byte InteractionRange = 9;
        public const byte BoundsSize = 10;
        public const byte Spawner = 11;
        public const byte Hidden = 12;
        public const byte WalkRunSpeed = 13;
        public const byte FireCount = 14;
        public const byte InteractionCount = 15;
        public const byte EquipmentRevision = 16;
        public const byte AudioSet = 17;
        public const byte UsesSpawnTransition = 18;
        public const byte Appearance = 19;
        public const byte Aggressive = 20;
        public const byte CarriedThrowableModelGuid = 21;
        public const byte CarriedCarriableModelGuid = 22;
        public const byte CooldownModifier = 23;
        public const byte AffinityType = 24;
        public const byte ActionEffect = 25;
        public const byte GuildStatus = 26;
        public const byte GuildName = 27;
        public const byte GuildId = 28;
        public const byte GuildPrivacy = 29;
        public const byte WeaponAnimType = 30;
        public const byte SoftCurrency = 31;
        public const byte DialogueGotoMenu = 32;
        public const byte DamageShield = 33;
        public const byte SpellInRangeRadius = 34;
        /// <summary>
        /// A new key would take 36; values must stay distinct and fit a byte's range of 0 to 255.
        /// </summary>
        public const byte EnemyTier = 35;
    }
}
