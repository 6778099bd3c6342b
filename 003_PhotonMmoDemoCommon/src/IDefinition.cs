namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// A definition loaded from a definition table, found by its id.
    /// </summary>
    public interface IDefinition
    {
        int Id { get; set; }

        string Name { get; set; }
    }
}
