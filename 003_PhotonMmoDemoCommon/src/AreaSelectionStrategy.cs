namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// How a spawner picks among its spawn areas: evenly, or by each area's ExplicitWeight.
    /// </summary>
    public enum AreaSelectionStrategy
    {
        Random,
        Weighted
    }
}
