using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;

namespace Primer.Common.Collections
{
    public class SerializableHashtable : Hashtable, IXmlSerializable
    {
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Skips the wrapper element the serializer leaves the reader on before the dictionary
            // element; its end tag is read after the dictionary's.
            reader.Read();
            reader.ReadStartElement("dictionary");
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                string key = reader.ReadElementString("key");
                string value = reader.ReadElementString("value");
                reader.ReadEndElement();
                reader.MoveToContent();
                // Keys and values come back as strings whatever their original type; a duplicate
                // key throws ArgumentException.
                this.Add(key, value);
            }
            reader.ReadEndElement();
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("dictionary");
            foreach (object key in this.Keys)
            {
                object value = this[key];
                writer.WriteStartElement("item");
                writer.WriteElementString("key", key.ToString());
                // Written with ToString, so typed values lose their type on the round trip; a null
                // value is written empty and reads back as an empty string.
                writer.WriteElementString("value", value == null ? string.Empty : value.ToString());
                writer.WriteEndElement();
            }
            writer.WriteFullEndElement();
        }        
    }

    [Serializable]
    public class SerializableKeyValuePair<TKey, TValue>
    {
        public SerializableKeyValuePair() { }

        public SerializableKeyValuePair(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }
        public TKey Key { get; set; }
        public TValue Value { get; set; }
    }
}
