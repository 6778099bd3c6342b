namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The kinds of inbox message; InboxHelper counts 1 to 8 as valid.
    /// </summary>
    public enum InboxMessageTypeEnum
    {
        Invalid = 0,
        NormalMessage,
        SystemMessage,
        SystemMessageWithReward,
        SystemMessageWithOptionalReward,
        ReceivedGift,
        FriendKingSpecial_MessageOK,
        FriendKingSpecial_AcceptOrReject,
        Reward,
        ServerMessage
    }
}
