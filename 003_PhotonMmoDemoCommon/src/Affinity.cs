namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The elemental affinity of a hero, crystal or event block. NONE is a second spelling of None.
    /// </summary>
    public enum Affinity
    {
        None = 0,
        NONE = None,
        Fire,
        Water,
        Earth,
        Light,
        Dark,
        Nature,
        Neutral,
        Life,
        Mind,
        Order,
        Decay
    }
}
