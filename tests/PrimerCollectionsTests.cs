/*
 * Round-trips SerializableHashtable through XmlSerializer, alone and as a field followed by
 * another field, and checks DataBaseEntryCollection's enumeration order. Values come back as
 * strings: an int returns as its text and null returns as an empty string. The member case checks
 * that reading the table stops at its own end tag, so the next field is still read.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Primer.Common;
using Primer.Common.Collections;
using Xunit;

namespace Tests
{
    public class PrimerCollectionsTests
    {
        [Fact]
        public void SerializableHashtableRoundTripsThroughXml()
        {
            SerializableHashtable table = new SerializableHashtable();
            table.Add("a", "1");
            table.Add("b", 2);
            XmlSerializer serializer = new XmlSerializer(typeof(SerializableHashtable));
            StringWriter xml = new StringWriter();

            serializer.Serialize(xml, table);
            SerializableHashtable back = (SerializableHashtable)serializer.Deserialize(new StringReader(xml.ToString()));

            // Both entries survive; the int 2 comes back as the string "2", since only text is
            // kept.
            Assert.Equal(2, back.Count);
            Assert.Equal("1", back["a"]);
            Assert.Equal("2", back["b"]);

            // An empty table must also read back, as an empty element with no entries.
            StringWriter empty = new StringWriter();
            serializer.Serialize(empty, new SerializableHashtable());
            Assert.Empty((SerializableHashtable)serializer.Deserialize(new StringReader(empty.ToString())));
        }

        [Fact]
        public void SerializableHashtableWritesANullValue()
        {
            SerializableHashtable table = new SerializableHashtable();
            table.Add("a", null);
            table.Add("b", "2");
            XmlSerializer serializer = new XmlSerializer(typeof(SerializableHashtable));
            StringWriter xml = new StringWriter();

            serializer.Serialize(xml, table);
            SerializableHashtable back = (SerializableHashtable)serializer.Deserialize(new StringReader(xml.ToString()));

            // A null value is written out and read back as an empty string, not null.
            Assert.Equal("", back["a"]);
            Assert.Equal("2", back["b"]);
        }

        /// <summary>The hashtable as a member, with a member after it.</summary>
        public class Holder
        {
            /// <summary>
            /// Table comes before After, so if reading the table consumed too much or too little,
            /// After would not be read back.
            /// </summary>
            public SerializableHashtable Table = new SerializableHashtable();
            public int After;
        }

        [Fact]
        public void SerializableHashtableAsAMemberLeavesTheNextMemberToBeRead()
        {
            Holder holder = new Holder { After = 7 };
            holder.Table.Add("a", "1");
            XmlSerializer serializer = new XmlSerializer(typeof(Holder));
            StringWriter xml = new StringWriter();

            serializer.Serialize(xml, holder);
            Holder back = (Holder)serializer.Deserialize(new StringReader(xml.ToString()));

            Assert.Equal("1", back.Table["a"]);
            Assert.Equal(7, back.After);

            StringWriter empty = new StringWriter();
            // Checks the same with an empty table, whose element has no children.
            serializer.Serialize(empty, new Holder { After = 8 });
            Assert.Equal(8, ((Holder)serializer.Deserialize(new StringReader(empty.ToString()))).After);
        }

        [Fact]
        public void CollectionBaseEnumeratesValuesInKeyOrder()
        {
            DataBaseEntryCollection entries = new DataBaseEntryCollection();
            // Entries are added as b then a; enumeration is expected to follow key order instead
            // of the order they were added.
            entries.Add(new DataBaseEntry("b", "cs-b", false, "B"));
            entries.Add(new DataBaseEntry("a", "cs-a", false, "A"));

            List<string> ids = new List<string>();
            foreach (DataBaseEntry entry in entries) ids.Add(entry.DatabaseID);

            Assert.Equal(new[] { "a", "b" }, ids);
        }
    }
}
