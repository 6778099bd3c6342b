namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The faction an NPC fights for.
    /// </summary>
    public enum NpcFaction
    {
        Critter
    }
}
