using System;
using System.Xml;

namespace IS.BizTalk.Adapters.LDAP
{
    /// <summary>
    /// The LDAP adapter's configuration: the send port's address, and the handler's licence
    /// customer shared by all its send ports.
    /// </summary>
    public class LDAPAdapterProperties : ConfigProperties
    {
        /// <summary>
        /// The send port's address is not kept: the endpoint reads it from the message.
        /// </summary>
        public LDAPAdapterProperties(string uri)
        {
        }

        /// <summary>
        /// Customer name of the handler's licence.
        /// </summary>
        public static string CustomerName { get; private set; }

        /// <summary>
        /// Takes the handler-wide settings from the handler configuration; a missing element
        /// gives an empty string.
        /// </summary>
        public static void TransmitHandlerConfiguration(XmlDocument configDOM)
        {
            CustomerName = Extract(configDOM, "/LicenseKey/CustomerName", String.Empty);
        }
    }
}
