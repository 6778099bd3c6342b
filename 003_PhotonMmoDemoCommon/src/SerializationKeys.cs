/*
 * String key names for payload and reward data; both classes define ItemId and Count with
 * identical values, and payloads add Type and Data.
 */
namespace Photon.MmoDemo.Common
{
    public static class PayloadSerializationKeys
    {
        public const string Type = "Type";
        public const string Data = "Data";
        public const string ItemId = "ItemId";
        public const string Count = "Count";
    }

    public static class RewardSerializationKeys
    {
        public const string ItemId = "ItemId";
        public const string Count = "Count";
    }
}
