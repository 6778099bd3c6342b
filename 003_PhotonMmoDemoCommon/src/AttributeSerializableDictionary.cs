/*
 * Dictionary from Attribute to int that overrides XML key reading, matching keys by enum member
 * name in the same way as the float-valued variant.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public sealed class AttributeSerializableDictionary : SerializableDictionary<Attribute, int>
    {
        public AttributeSerializableDictionary()
            : base()
        { }
        public AttributeSerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
        /// <summary>
        /// The text must equal a member name exactly, case included. For example, "AttackPower"
        /// maps to that member, while "attackpower" gives Health and false.
        /// </summary>
        protected override bool TryReadKey(XmlReader reader, XmlSerializer keySerializer, out Attribute key)
        {
            reader.ReadStartElement("Attribute");
            string stringKey = reader.ReadString();
            bool foundIt = AttributeHelper.TryGetAttributeForString(stringKey, out key);
            reader.ReadEndElement();
            return foundIt;
        }
    }
}
