namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Implicit values from 0 that may be sent or stored as numbers; add members only at the end.
    /// </summary>
    public enum SpellType
    {
        SingleTarget,
        AreaOfEffectTargeted,
        AreaOfEffectUntargeted,
        Trap,
        SelfTarget,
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

    /// <summary>
    /// Values come from position, so reordering changes which event a stored number means.
    /// </summary>
    public enum ProcEvent
    {
        DamageTaken,
        EnemyDamaged,
        EnemyKilled,
    }

    public enum ProcOrigin
    {
        BySelf,
        ByParty
    }
}
