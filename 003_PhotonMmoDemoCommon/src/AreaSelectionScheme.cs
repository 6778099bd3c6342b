namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// How often a spawner picks a spawn area.
    /// </summary>
    public enum AreaSelectionScheme
    {
        PerUnit
    }
}
