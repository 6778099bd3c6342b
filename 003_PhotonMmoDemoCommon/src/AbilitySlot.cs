namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The avatar's ability buttons. A to D are the debug keyboard's names for the same four slots.
    /// </summary>
    public enum AbilitySlot
    {
        Ability1 = 0,
        Ability2 = 1,
        Ability3 = 2,
        AbilityHome = 3,
        A = Ability1,
        B = Ability2,
        C = Ability3,
        D = AbilityHome
    }
}
