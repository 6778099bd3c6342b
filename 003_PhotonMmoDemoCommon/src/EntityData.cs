/*
 * Base data for placed entities: a name, an id, a position, a rotation and an optional map from
 * scripting event codes to lists of target ids.
 */
namespace Photon.MmoDemo.Common
{
    using System.Xml.Serialization;

    public abstract class EntityData
    {
        protected EntityData()
        {
            Name = "Unnamed Entity";
            Id = 0;
            Position = SerializableVector3.Zero;
            Rotation = SerializableQuaternion.Identity;
            // Starts null rather than empty, so readers must check before use.
            ScriptingEventTargets = null;
        }

        /// <summary>
        /// XmlSerializer writes Name as an attribute instead of a child element.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }
        public int Id { get; set; }
        public SerializableVector3 Position { get; set; }
        public SerializableQuaternion Rotation { get; set; }
        public SerializableDictionary<ScriptingEventCode, System.Collections.Generic.List<int>> ScriptingEventTargets { get; set; }
    }
}
