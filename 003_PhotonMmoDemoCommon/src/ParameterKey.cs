namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Keys of the properties an ItemStatusChanged event carries. They are bytes, like PropertyKey, so a
    /// lookup in the received dictionary matches the boxed byte keys the server writes.
    /// </summary>
    public static class ParameterKey
    {
        public const byte StatusChangeType = 0;
        public const byte SourceActorId = 1;
        public const byte SourceItemType = 2;
        public const byte CombatResult = 3;
        public const byte Amount = 4;
        public const byte Duration = 5;
        public const byte Target = 6;
        public const byte Speed = 7;
        public const byte SpeedModifer = 8;
        public const byte Distance = 9;
        public const byte SpellId = 10;
        public const byte PassiveSpellId = 11;
        public const byte SpellLocalizationKey = 12;
    }
}
