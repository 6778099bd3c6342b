/// <summary>
/// AudioType separates music from ambient tracks, and AudioContext names the situations that pick a
/// sound: weapon-specific attacks, pain and death, failed actions, currency pickups and emote
/// gestures.
/// </summary>
public enum AudioType
{
    Music,
    Ambient
}
/// <summary>
/// Values count up from zero in declaration order, so inserting a member renumbers every member
/// after it.
/// </summary>
public enum AudioContext
{
    Aggro,
    Attack,
    SwordAttack,
    BowAttack,
    WandAttack,
    TwoHandAttack,
    DualWieldAttack,
    StaffAttack,
    Pain,
    Death,
    Hello,
    Goodbye,
    PickUpItem,
    ThrowItem,
    Step,
    LowHealth,
    CantCast,
    CantDo,
    InventoryFull,
    InsufficientCurrency,
    InsufficientPremiumCurrency,
    HealthRestored,
    Currency,
    PremiumCurrency,
    Revive,
    BlowKiss,
    Bow,
    Cheer,
    Clap,
    Cower,
    Cry,
    Curtsey,
    Facepalm,
    Flex,
    FootTap,
    Laugh,
    Plead,
    Point,
    Salute,
    ScratchHead,
    Shrug,
    Sigh,
    Smile,
    Wave,
    Taunt1,
    Taunt2,
    Taunt3,
    Taunt4,
    Taunt5
}
