using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// One line of the current event's info: an icon, a featured hero (its definition id, 0 for
    /// none) and a localization key for the text. Every key is required.
    /// </summary>
    public class SerializableEventInfo
    {
        public SerializableEventInfo()
        {
        }

        public SerializableEventInfo(Dictionary<object, object> serializedInfo)
        {
            IconId = (int)serializedInfo[SerializationKeys.IconId];
            HeroId = (int)serializedInfo[SerializationKeys.HeroId];
            Description = (string)serializedInfo[SerializationKeys.Description];
        }

        public int IconId { get; set; }

        public int HeroId { get; set; }

        public string Description { get; set; }

        public Dictionary<object, object> Serialize()
        {
            return new Dictionary<object, object>
            {
                { SerializationKeys.IconId, IconId },
                { SerializationKeys.HeroId, HeroId },
                { SerializationKeys.Description, Description }
            };
        }

        private static class SerializationKeys
        {
            public const string IconId = "IconId";
            public const string HeroId = "HeroId";
            public const string Description = "Description";
        }
    }
}
