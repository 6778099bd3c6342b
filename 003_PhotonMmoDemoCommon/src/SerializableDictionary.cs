/*
 * Lets a generic dictionary round-trip through XmlSerializer. WriteXml emits each pair as an item
 * element wrapping a key element and a value element, each filled by an XmlSerializer built for
 * TKey or TValue, and ReadXml walks the same layout back. Subclasses can override TryReadKey or
 * TryReadValue to read entries differently, and return false to drop one entry without stopping
 * the read. The SerializationInfo constructor hands off to Dictionary's own runtime serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// A dictionary that XmlSerializer can read and write, as a list of item elements each holding a key and a value element.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public SerializableDictionary()
        {
        }

        /// <summary>
        /// The [Serializable] runtime path needs this constructor; Dictionary restores its contents
        /// from info.
        /// </summary>
        public SerializableDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public XmlSchema GetSchema()
        {
            // No schema is offered, so XmlSerializer reads and writes only through ReadXml and
            // WriteXml.
            return null;
        }

        /// <summary>
        /// Reads one key with the key serializer; subclasses read keys that are written by name.
        /// </summary>
        protected virtual bool TryReadKey(XmlReader reader, XmlSerializer keySerializer, out TKey key)
        {
            key = (TKey)keySerializer.Deserialize(reader);
            return true;
        }

        protected virtual bool TryReadValue(XmlReader reader, XmlSerializer valueSerializer, out TValue value)
        {
            value = (TValue)valueSerializer.Deserialize(reader);
            return true;
        }

        public virtual void ReadXml(XmlReader reader)
        {
            // A self-closing wrapper has no end tag, so once Read steps past it there is nothing
            // left to consume. Reading on would take nodes that belong to the following sibling.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();
            if (wasEmpty)
                return;

            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            reader.MoveToContent();
            // Each pass consumes one whole item, and the loop stops at the wrapper's end tag. The
            // two serializers above are built once per call, not once per item.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                TKey key;
                bool keySuccess = TryReadKey(reader, keySerializer, out key);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                TValue value;
                bool valueSuccess = TryReadValue(reader, valueSerializer, out value);
                reader.ReadEndElement();
                // A failed key or value still has its elements consumed, which keeps the reader
                // aligned. The indexer means a repeated key keeps the last value read instead of
                // throwing.
                if (keySuccess && valueSuccess)
                {
                    this[key] = value;
                }
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            // Consumes the wrapper's end tag, so the caller resumes after this dictionary.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the items, because under IXmlSerializable the caller opens the wrapper
        /// element and closes it afterwards. Items come out in the dictionary's enumeration order.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (TKey key in Keys)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                valueSerializer.Serialize(writer, this[key]);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
