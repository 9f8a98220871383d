using System.Xml.Serialization;

namespace IS.BizTalk.Adapters.LDAP
{
    /// <summary>
    /// Query options for one directory search. Each property is an XML attribute of the same name,
    /// so renaming a property changes the accepted message format.
    /// </summary>
    public class With
    {
        private string _CN;
        private string _OU;
        private string _DC;
        private System.DirectoryServices.SearchScope _searchScope;
        private string _expectedMatchCount;
        private string _returnProperties;
        private int _sizeLimit;
        private string _searchFilter;

        [XmlAttribute()]
        public string CN
        {
            get { return this._CN; }
            set { this._CN = value; }
        }


        /// <summary>
        /// Is used to specify the OrganizationalUnit which will affect the scope of AD query.
        /// </summary>
        [XmlAttribute()]
        public string OU
        {
            get { return this._OU; }
            set { this._OU = value; }
        }


        [XmlAttribute()]
        public string DC
        {
            get { return this._DC; }
            set { this._DC = value; }
        }


        /// <summary>
        /// Serialized by enum member name, so the attribute text must match a SearchScope name such
        /// as Base, OneLevel or Subtree.
        /// </summary>
        [XmlAttribute()]
        public System.DirectoryServices.SearchScope searchScope
        {
            get { return this._searchScope; }
            set { this._searchScope = value; }
        }


        /// <summary>
        /// Held as text rather than a number, so any value is accepted when the message is read.
        /// </summary>
        [XmlAttribute()]
        public string expectedMatchCount
        {
            get { return this._expectedMatchCount; }
            set { this._expectedMatchCount = value; }
        }


        /// <summary>
        /// Is used to specify whick AD attributes that must be returned
        /// </summary>
        [XmlAttribute()]
        public string returnProperties
        {
            get { return this._returnProperties; }
            set { this._returnProperties = value; }
        }


        /// <summary>
        /// Is used to specify the maximum entries to be read
        /// </summary>
        [XmlAttribute()]
        public int sizeLimit
        {
            get { return this._sizeLimit; }
            set { this._sizeLimit = value; }
        }


        /// <summary>
        /// Is used to specify a custom filter.
        /// </summary>
        [XmlAttribute()]
        public string searchFilter
        {
            get { return this._searchFilter; }
            set { this._searchFilter = value; }
        }


    }
}
