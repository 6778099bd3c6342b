/*
 * Dictionary from Attribute to float that overrides XML key reading so that keys are matched by
 * enum member name through AttributeHelper.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace Photon.MmoDemo.Common
{
    [Serializable]
    public sealed class AttributeFloatSerializableDictionary : SerializableDictionary<Attribute, float>
    {
        public AttributeFloatSerializableDictionary()
            : base()
        { }
        public AttributeFloatSerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        /// <summary>
        /// Reads the Attribute element's text and looks it up by name. For an unknown name the key
        /// becomes Health and false is returned. The end element is read in both cases, so the
        /// reader stays positioned past the key.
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
