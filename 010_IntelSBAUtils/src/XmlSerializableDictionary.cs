using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Intel.SBA.Utils
{
    /// <summary>
    /// A dictionary that XmlSerializer can write and read: one "entry" element per pair, holding
    /// the serialized key and then the serialized value (the ISV SDK's dictionary writes the same).
    /// </summary>
    public class XmlSerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty)
            {
                return;
            }
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            reader.MoveToContent();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("entry");
                reader.MoveToContent();
                var key = (TKey)keySerializer.Deserialize(new StringReader(reader.ReadOuterXml()));
                reader.MoveToContent();
                this[key] = (TValue)valueSerializer.Deserialize(new StringReader(reader.ReadOuterXml()));
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("entry");
                keySerializer.Serialize(writer, pair.Key);
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
            }
        }
    }
}
