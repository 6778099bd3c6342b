namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// A definition with a name shown to the player.
    /// </summary>
    public interface ILocalizedDefinition
    {
        string DisplayName { get; set; }
    }
}
