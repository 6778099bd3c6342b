/*
 * Maps EquipmentSlot to Equippable and reads and writes the map as XML, one item element per
 * entry. Each item has a key child holding the slot and a value child holding the equippable,
 * written by the shared serializer in EquippableHelper. ReadXml expects exactly the layout that
 * WriteXml emits.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// Stand in for a dictionary of EquipmentSlot to Equippable that needs to support serialization to XML in the client.
    /// </summary>
    [Serializable]
    public sealed class EquippableSerializableDictionary : SerializableDictionary<EquipmentSlot, Equippable>
    {
        public EquippableSerializableDictionary() { }

        public EquippableSerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Reads the slot as its enum name inside an EquipmentSlot element, the form XmlSerializer
        /// gives an enum, and returns false for an unknown name.
        /// </summary>
        protected override bool TryReadKey(XmlReader reader, XmlSerializer keySerializer, out EquipmentSlot key)
        {
            reader.ReadStartElement("EquipmentSlot");
            var str = reader.ReadString();
            var success = EquippableHelper.TryGetEquipmentSlotForString(str, out key);
            reader.ReadEndElement();

            return success;
        }

        public override void ReadXml(XmlReader reader)
        {
            // An empty wrapper element has no children and no separate end tag, so the method
            // returns right after reading past it.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();
            if (wasEmpty)
                return;
            XmlSerializer keySerializer = new XmlSerializer(typeof(EquipmentSlot));
            XmlSerializer valueSerializer = EquippableHelper.EquippableSerializer;

            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");

                EquipmentSlot key;
                bool keySuccess = TryReadKey(reader, keySerializer, out key);
                
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                
                Equippable value;
                bool valueSuccess = TryReadValue(reader, valueSerializer, out value);

                reader.ReadEndElement();

                // An entry whose key or value fails to read is dropped, but its elements were
                // already consumed, so reading continues at the next item.
                if (keySuccess && valueSuccess)
                {
                    Add(key, value);
                }
                
                reader.ReadEndElement();
                // MoveToContent skips whitespace so the loop test sees either the next item or the
                // closing wrapper tag.
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the items; the surrounding element is left to the caller.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(EquipmentSlot));
            XmlSerializer valueSerializer = EquippableHelper.EquippableSerializer;

            foreach (EquipmentSlot key in Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");

                var val = this[key];
                valueSerializer.Serialize(writer, val);

                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
