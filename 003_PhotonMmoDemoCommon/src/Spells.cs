/*
 * Spell, targeting and proc enums, where several members are second names that share another
 * member's number.
 */
namespace Photon.MmoDemo.Common
{
    public enum SpellType
    {
        SingleTarget,
        AreaOfEffectTargeted,
        AreaOfEffectUntargeted,
        Trap,
        SelfTarget,
        Base,
        Buff,
        Debuff,
        Healing,
        TargetedPlayer,
        /// <summary>
        /// Second names callers use for the kinds above.
        /// </summary>
        Self = SelfTarget,
        /// <summary>
        /// An alias has the same underlying value, so Target, TargetedEnemy and SingleTarget
        /// compare equal (all 0).
        /// </summary>
        Target = SingleTarget,
        TargetedEnemy = SingleTarget,
        TargetedAoE = AreaOfEffectTargeted,
        AreaAtTargetPosition = AreaOfEffectTargeted,
        UntargetedAoE = AreaOfEffectUntargeted,
        /// <summary>
        /// A member added below without an explicit value would follow this alias and get 3, the
        /// same value as Trap.
        /// </summary>
        AreaAtSelfPosition = AreaOfEffectUntargeted,
    }

    public enum TargetSelector
    {
        SelectAll,
        SelectFriendly,
        SelectNonFriendly
    }

    public enum PassiveTargetingType
    {
        Self,
        Party,
        Enemy,
        PartyRange,
    }

    public enum ProcEvent
    {
        DamageTaken,
        EnemyDamaged,
        EnemyKilled,
        /// <summary>
        /// Damaged is 0, DamageDelivered 1, Killed 2.
        /// </summary>
        Damaged = DamageTaken,
        DamageDelivered = EnemyDamaged,
        Killed = EnemyKilled,
    }

    public enum ProcOrigin
    {
        BySelf,
        ByParty,
        self = BySelf,
        Party = ByParty,
    }
}
