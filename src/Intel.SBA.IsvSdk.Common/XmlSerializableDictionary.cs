/*
 * A Dictionary that XmlSerializer can read and write: each pair becomes an entry element holding
 * the key and the value, each written by its own XmlSerializer under that type's root element.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Intel.SBA.IsvSdk.Common
{
    public class XmlSerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // A self-closing element means an empty map; reading past it leaves the reader after
            // this element, as XmlSerializer requires.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.ReadStartElement();
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("entry");
                reader.MoveToContent();
                // ReadOuterXml consumes the whole key element, so a separate serializer parses it
                // as a standalone document; the value is read the same way.
                var deserKey = (TKey)keySerializer.Deserialize(new StringReader(reader.ReadOuterXml()));
                reader.MoveToContent();
                var deserValue = (TValue)valueSerializer.Deserialize(new StringReader(reader.ReadOuterXml()));
                reader.ReadEndElement();
                reader.MoveToContent();
                // Indexer assignment means a repeated key keeps its last value instead of
                // throwing.
                this[deserKey] = deserValue;
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (TKey key in Keys)
            {
                writer.WriteStartElement("entry");
                keySerializer.Serialize(writer, key);
                valueSerializer.Serialize(writer, this[key]);
                writer.WriteEndElement();
            }
        }
    }
}
