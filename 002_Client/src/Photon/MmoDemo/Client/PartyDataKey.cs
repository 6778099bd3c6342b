namespace Photon.MmoDemo.Client
{
    /// <summary>
    /// Keys of a party member's data in the PartyMember events.
    /// </summary>
    public enum PartyDataKey : byte
    {
        MemberId = 0
    }
}
