namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The kind of a point of interest on the player's compass: a ping to a place, or a party
    /// member.
    /// </summary>
    public enum POIType
    {
        Ping,
        PartyMember
    }
}
