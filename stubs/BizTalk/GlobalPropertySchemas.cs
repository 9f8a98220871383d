// Stand-in for BizTalk Server's global property schemas (namespace BTS): the system context
// properties the adapter and the host stand-in read and write.
using System.Xml;

namespace BTS
{
    /// <summary>
    /// True on a message sent through a solicit-response port.
    /// </summary>
    public class IsSolicitResponse
    {
        public XmlQualifiedName Name
        {
            get { return new XmlQualifiedName("IsSolicitResponse", "http://schemas.microsoft.com/BizTalk/2003/system-properties"); }
        }
    }

    /// <summary>
    /// The send port's address the message goes to.
    /// </summary>
    public class OutboundTransportLocation
    {
        public XmlQualifiedName Name
        {
            get { return new XmlQualifiedName("OutboundTransportLocation", "http://schemas.microsoft.com/BizTalk/2003/system-properties"); }
        }
    }
}
