/*
 * Names the status change that an ItemStatusChanged event reports under
 * ParameterKey.StatusChangeType, as a byte. Members after NoChange count up from 0 implicitly, so
 * inserting one renumbers every later value.
 */
namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// What changed in an item's status, sent under ParameterKey.StatusChangeType of an ItemStatusChanged event.
    /// </summary>
    public enum OperationResponseCode : byte
    {
        NoChange = 0,
        ChangeHealthDecrease,
        ChangeHealthIncrease,
        ChangeHealthIncreaseFromSpell,
        ChangeCurrMaxHealth,
        ChangeManaDecrease,
        ChangeManaIncrease,
        ChangeAbsorb,
        ChangeSpeedSpellEffect,
        ChangeSpeedSpellBuff,
        SpellQueueReset,
        Stunned,
        StunRemoved,
        Immobilized,
        Knockback,
        KnockbackDone,
        Pull,
        PullDone,
        Immune,
        CastSpell,
        StartConcentration,
        StopConcentration,
        SpellModifierIncreasesNextInterval,
        /// <summary>
        /// The last member, sent as 23.
        /// </summary>
        AggroChanged
    }
}
