namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The kinds of action effect a hero can be immune to.
    /// </summary>
    public enum ActionEffectType
    {
        Stun,
        Knockback,
        Pull,
        SpeedModifier
    }
}
