using System.Xml;

namespace IS.BizTalk.Adapters.LDAP
{
    /// <summary>
    /// The LDAP adapter's configuration. Nothing of it is kept here: the endpoint reads the send
    /// port's settings from the message and the licence from the handler configuration.
    /// </summary>
    public class LDAPAdapterProperties : ConfigProperties
    {
        public LDAPAdapterProperties(string uri)
        {
        }

        public static void TransmitHandlerConfiguration(XmlDocument configDOM)
        {
        }
    }
}
