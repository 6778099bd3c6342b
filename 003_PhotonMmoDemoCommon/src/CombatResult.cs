namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// How a hit landed, sent under ParameterKey.CombatResult.
    /// </summary>
    public enum CombatResult : byte
    {
        Normal = 0,
        Critical,
        Miss,
        Evade,
        Absorbed
    }
}
