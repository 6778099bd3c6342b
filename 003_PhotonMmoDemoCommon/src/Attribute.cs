namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The attributes of heroes and NPCs, keyed by name in the definition files.
    /// </summary>
    public enum Attribute
    {
        Health,
        HP,
        Attack,
        AttackPower,
        CriticalHit,
        Evade,
        AttackRange,
        AttackDelay,
        MinAttackDelay,
        MaxAttackDelay,
        MinBaseDamage,
        MaxBaseDamage,
        BaseWeaponDamage,
        IncomingDamageMod,
        StatusModifier,
        WeaponRange,
        AttackSpeedMilliseconds,
        AS
    }
}
