namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Keys of the properties an ItemStatusChanged event carries. They are bytes, like PropertyKey, so a
    /// lookup in the received dictionary matches the boxed byte keys the server writes. They start past the
    /// PropertyKey values, since the same dictionary carries the item's new Health under its PropertyKey.
    /// </summary>
    public static class ParameterKey
    {
        public const byte StatusChangeType = 100;
        public const byte SourceActorId = 101;
        public const byte SourceItemType = 102;
        public const byte CombatResult = 103;
        public const byte Amount = 104;
        public const byte Duration = 105;
        public const byte Target = 106;
        public const byte Speed = 107;
        public const byte SpeedModifer = 108;
        public const byte Distance = 109;
        public const byte SpellId = 110;
        public const byte PassiveSpellId = 111;
        public const byte SpellLocalizationKey = 112;
    }
}
