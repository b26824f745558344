/*
 * Lets XmlSerializer write and read a Dictionary as a list of item elements, each holding a key
 * element and a value element. The contents of those come from XmlSerializers made for TKey and
 * TValue. WriteXml writes only the items, because the caller writes the surrounding element.
 * ReadXml consumes that surrounding element itself, both start and end, so what one writes the
 * other reads back.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace VisualQueryBuilder.Model
{
    /// <summary>
    /// Dictionary that XmlSerializer can write and read: each pair is stored as
    /// &lt;item&gt;&lt;key&gt;...&lt;/key&gt;&lt;value&gt;...&lt;/value&gt;&lt;/item&gt;.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // IsEmptyElement must be read before Read() moves past the node. An empty dictionary
            // element has no end tag, so returning here avoids reading one that is not there.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();
            if (wasEmpty)
                return;

            // MoveToContent skips whitespace and comments, so the loop runs once per item element
            // and stops at the dictionary's end tag.
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                var value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                // Add throws on a key that is already present, so XML repeating a key cannot be
                // read.
                Add(key, value);
                reader.ReadEndElement();
            }
            // Consumes the dictionary's end tag, leaving the reader after the whole element.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // Items are written in the dictionary's enumeration order.
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
