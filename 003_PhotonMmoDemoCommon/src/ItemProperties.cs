/*
 * Gives the client its own names for item property keys, each member taking its byte from a
 * PropertyKey, so a byte key received in an item event casts to this enum and can be read by name.
 * The value, not the name, must match the key on the wire.
 */
namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The keys of an item's properties in the ItemProperties and ItemPropertiesSet events. They are
    /// the PropertyKey bytes under the client's names; IsInHouseguestMode takes the next free key.
    /// </summary>
    public enum ItemProperties : byte
    {
        Text = PropertyKey.Text,
        FlavorText = PropertyKey.FlavorText,
        Health = PropertyKey.Health,
        MaxHealth = PropertyKey.MaxHealth,
        Scale = PropertyKey.Scale,
        /// <summary>
        /// ModelId and the other renamed members keep the value of their differently named
        /// PropertyKey, here ModelGuid.
        /// </summary>
        ModelId = PropertyKey.ModelGuid,
        Interactable = PropertyKey.Interactable,
        InteractionRange = PropertyKey.InteractionRange,
        BoundsSize = PropertyKey.BoundsSize,
        IsHidden = PropertyKey.Hidden,
        Speeds = PropertyKey.WalkRunSpeed,
        FireCount = PropertyKey.FireCount,
        InteractionCount = PropertyKey.InteractionCount,
        EquipmentRevision = PropertyKey.EquipmentRevision,
        AudioSet = PropertyKey.AudioSet,
        UsesSpawnTransition = PropertyKey.UsesSpawnTransition,
        Appearance = PropertyKey.Appearance,
        Aggressive = PropertyKey.Aggressive,
        ThrowableModelGuid = PropertyKey.CarriedThrowableModelGuid,
        CarriableModelGuid = PropertyKey.CarriedCarriableModelGuid,
        CooldownModifier = PropertyKey.CooldownModifier,
        AffinityType = PropertyKey.AffinityType,
        GuildStatus = PropertyKey.GuildStatus,
        GuildName = PropertyKey.GuildName,
        GuildId = PropertyKey.GuildId,
        GuildPrivacy = PropertyKey.GuildPrivacy,
        WeaponAnimType = PropertyKey.WeaponAnimType,
        SoftCurrencyAmount = PropertyKey.SoftCurrency,
        SpellInRangeRadius = PropertyKey.SpellInRangeRadius,
        EnemyTier = PropertyKey.EnemyTier,
        /// <summary>
        /// A literal, not a PropertyKey: it must differ from every value above, since C# allows
        /// duplicate enum values and two members sharing one would name the same property.
        /// </summary>
        IsInHouseguestMode = 36
    }
}
