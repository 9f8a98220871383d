using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace IS.BizTalk.Adapters.LDAP.Response
{
    /// <summary>
    /// Root of the response message: the batches run and the request's pass-through content.
    /// </summary>
    public class LDAPResponse
    {
        public LDAPResponse()
        {
            Batches = new Batches();
        }

        public Batches Batches { get; set; }

        /// <summary>
        /// The first element under the request's PassThruContent, returned as it came.
        /// </summary>
        public XElement PassThruContent { get; set; }
    }

    /// <summary>
    /// The overall summary and one entry per batch of the request.
    /// </summary>
    public class Batches
    {
        public Batches()
        {
            Summary = new Summary();
            Batch = new List<Batch>();
        }

        public Summary Summary { get; set; }

        [XmlAttribute()]
        public Guid guid { get; set; }

        [XmlElement("Batch")]
        public List<Batch> Batch { get; set; }

        public void AddBatch(Batch batch)
        {
            Batch.Add(batch);
        }
    }

    /// <summary>
    /// One batch of the request: its summary and the entities it ran.
    /// </summary>
    public class Batch
    {
        public Batch()
        {
            BatchSummary = new BatchSummary();
            Entities = new List<Entity>();
        }

        [XmlAttribute()]
        public Guid guid { get; set; }

        [XmlAttribute()]
        public int index { get; set; }

        public BatchSummary BatchSummary { get; set; }

        public List<Entity> Entities { get; set; }
    }

    /// <summary>
    /// One entity of a batch (Group, User, OrganizationalUnit, Schema, AD), with the search options
    /// it used and a record per operation.
    /// </summary>
    public class Entity
    {
        public Entity()
        {
            Operations = new List<Operation>();
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        public With With { get; set; }

        public List<Operation> Operations { get; set; }
    }

    /// <summary>
    /// A directory object in a result, with its properties and, for a group's members or a
    /// controller's connections, its own records.
    /// </summary>
    public class DirectoryEntry
    {
        public DirectoryEntry()
        {
            Properties = new List<Property>();
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute()]
        public int index { get; set; }

        [XmlAttribute()]
        public string SchemaClassName { get; set; }

        public List<Property> Properties { get; set; }

        [XmlElement(IsNullable = false)]
        public DirectoryEntries Records { get; set; }
    }

    public class DirectoryEntries
    {
        public DirectoryEntries()
        {
            Entries = new List<DirectoryEntry>();
        }

        [XmlElement("DirectoryEntry")]
        public List<DirectoryEntry> Entries { get; set; }

        public void Add(DirectoryEntry directoryEntry)
        {
            Entries.Add(directoryEntry);
        }
    }

    /// <summary>
    /// The objects an operation found.
    /// </summary>
    public class SearchResult
    {
        public SearchResult()
        {
            DirectoryEntries = new DirectoryEntries();
        }

        public DirectoryEntries DirectoryEntries { get; set; }
    }

    /// <summary>
    /// The objects as an operation left them.
    /// </summary>
    public class OperationResult
    {
        public OperationResult()
        {
            DirectoryEntries = new DirectoryEntries();
        }

        public DirectoryEntries DirectoryEntries { get; set; }
    }

    /// <summary>
    /// One value of an attribute; encoded tells that the value was escaped with
    /// XmlConvert.EncodeName because it held characters not allowed in XML.
    /// </summary>
    public class Property
    {
        [XmlAttribute()]
        public string name { get; set; }

        [XmlAttribute()]
        public string value { get; set; }

        [XmlAttribute()]
        public bool encoded { get; set; }
    }
}
