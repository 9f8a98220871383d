/*
 * Defines the records that are serialized into an LDAP response. Operation records one step of a
 * batch, BatchSummary holds the totals for one batch, and Summary is the header for the whole
 * response. XmlSerializer writes each public property as a child element unless it is marked
 * XmlAttribute. Operation and Summary set their status to NotExecuted in their constructors.
 * BatchSummary leaves its status at the enum's zero value.
 */
using System;
using System.DirectoryServices;
using System.Xml.Serialization;

namespace IS.BizTalk.Adapters.LDAP.Response
{
    /// <summary>
    /// Serializable record of a single batch operation: its position, name, status, timing, record
    /// count, errors and results.
    /// </summary>
    public class Operation
    {
        int _index;

        /// <summary>
        /// With an empty XmlAttribute the attribute takes the property name, so it is written in
        /// lowercase as index.
        /// </summary>
        [XmlAttribute()]
        public int index
        {
            get { return _index; }
            set { _index = value; }
        }

        string _name;

        /// <summary>
        /// The attribute is named "name" while the property is Name, so the XML keeps the lowercase
        /// form used by the other response classes.
        /// </summary>
        [XmlAttribute("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        ReturnStatusEnum _returnStatus;

        public ReturnStatusEnum ReturnStatus
        {
            get { return _returnStatus; }
            set { _returnStatus = value; }
        }

        long _executionDuration;

        /// <summary>
        /// Stored as a plain long with no unit fixed here, so the code that fills it decides what
        /// it measures.
        /// </summary>
        public long ExecutionDuration
        {
            get { return _executionDuration; }
            set { _executionDuration = value; }
        }

        int _recordsFoundCount;

        /// <summary>
        /// Stays 0 unless it is set, so a record that was never executed reports no records found.
        /// </summary>
        public int RecordsFoundCount
        {
            get { return _recordsFoundCount; }
            set { _recordsFoundCount = value; }
        }

        string _exceptionMessage;

        /// <summary>
        /// A null string element is left out of the XML, so operations without an error carry no
        /// ExceptionMessage element.
        /// </summary>
        public string ExceptionMessage
        {
            get { return _exceptionMessage; }
            set { _exceptionMessage = value; }
        }

        string _exceptionMessageExtended;

        public string ExceptionMessageExtended
        {
            get { return _exceptionMessageExtended; }
            set { _exceptionMessageExtended = value; }
        }

        string _warnings;

        public string Warnings
        {
            get { return _warnings; }
            set { _warnings = value; }
        }

        SearchResult _searchResult;

        /// <summary>
        /// IsNullable = false means a null SearchResult produces no element rather than an xsi:nil
        /// element.
        /// </summary>
        [XmlElement(IsNullable = false)]
        public SearchResult SearchResult
        {
            get { return _searchResult; }
            set { _searchResult = value; }
        }

        OperationResult _operationResult;

        /// <summary>
        /// The element name matches the property name. As with SearchResult, a null value writes no
        /// element.
        /// </summary>
        [XmlElement("OperationResult", IsNullable = false)]
        public OperationResult OperationResult
        {
            get { return _operationResult; }
            set { _operationResult = value; }
        }

        /// <summary>
        /// A new record starts as NotExecuted, so operations never reached in the batch keep that
        /// status.
        /// </summary>
        public Operation()
        {
            // Set through the property rather than the field. The effect is the same because the
            // setter only stores the value.
            ReturnStatus = ReturnStatusEnum.NotExecuted;
        }
    }

    /// <summary>
    /// Batch-level totals that are only filled in while a response is being built.
    /// </summary>
    public class BatchSummary
    {
        ReturnStatusEnum _returnStatus;

        /// <summary>
        /// Nothing sets this in the constructor, so it starts at the enum's zero value, not at
        /// NotExecuted as in Operation and Summary.
        /// </summary>
        public ReturnStatusEnum ReturnStatus
        {
            get { return _returnStatus; }
            set { _returnStatus = value; }
        }


        long _executionDuration;

        public long ExecutionDuration
        {
            get { return _executionDuration; }
            set { _executionDuration = value; }
        }

        bool _partialExecution;

        /// <summary>
        /// Defaults to false. It only reads true if the code building the response sets it.
        /// </summary>
        public bool PartialExecution
        {
            get { return _partialExecution; }
            set { _partialExecution = value; }
        }

        bool _usedCustomSearchFilter;

        public bool UsedCustomSearchFilter
        {
            get { return _usedCustomSearchFilter; }
            set { _usedCustomSearchFilter = value; }
        }

        public BatchSummary()
        {
            // no validation here as we only use this when constructing a response
        }
    }

    /// <summary>
    /// Response header describing the directory server connection and the overall outcome.
    /// </summary>
    public class Summary
    {
        public Summary()
        {
            // The start time is taken when the object is constructed, in local time.
            ExecutionDateTime = DateTime.Now;
            // Summary starts as NotExecuted too, so a response that fails before any batch runs
            // still reports a definite status.
            ReturnStatus = ReturnStatusEnum.NotExecuted;
        }

        string _licenseInformation;

        public string LicenseInformation
        {
            get { return _licenseInformation; }
            set { _licenseInformation = value; }
        }


        ReturnStatusEnum _returnStatus;

        public ReturnStatusEnum ReturnStatus
        {
            get { return _returnStatus; }
            set { _returnStatus = value; }
        }

        long _executionDuration;

        public long ExecutionDuration
        {
            get { return _executionDuration; }
            set { _executionDuration = value; }
        }
        DateTime _executionDateTime;

        /// <summary>
        /// DateTime.Now has Kind Local, so XmlSerializer writes it with the local time-zone offset.
        /// </summary>
        public DateTime ExecutionDateTime
        {
            get { return _executionDateTime; }
            set { _executionDateTime = value; }
        }

        string _dsaServerName;

        public string DsaServerName
        {
            get { return _dsaServerName; }
            set { _dsaServerName = value; }
        }

        int _dsaPort;

        public int DsaPort
        {
            get { return _dsaPort; }
            set { _dsaPort = value; }
        }

        AuthenticationTypes _authenticationType;

        /// <summary>
        /// AuthenticationTypes is a flags enum, so a combined value is written as its flag names
        /// separated by spaces.
        /// </summary>
        public AuthenticationTypes AuthenticationType
        {
            get { return _authenticationType; }
            set { _authenticationType = value; }
        }
        string _exceptionMessage;

        public string ExceptionMessage
        {
            get { return _exceptionMessage; }
            set { _exceptionMessage = value; }
        }

        string _exceptionMessageExtended;

        public string ExceptionMessageExtended
        {
            get { return _exceptionMessageExtended; }
            set { _exceptionMessageExtended = value; }
        }
    }
}
