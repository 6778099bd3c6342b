namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The animation a character plays when it uses an action.
    /// </summary>
    public enum ActionEffectAnimation
    {
        Spell,
        SpellTargeted,
        SpellNonTargeted,
        Targeted,
        NonTargeted,
        GenericNonTargetedSpell
    }
}
