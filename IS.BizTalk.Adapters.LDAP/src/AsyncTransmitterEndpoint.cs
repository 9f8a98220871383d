using System.IO;
using Microsoft.BizTalk.Component.Interop;
using Microsoft.BizTalk.Message.Interop;

namespace IS.BizTalk.Adapters.LDAP
{
    /// <summary>
    /// One outbound location of an AsyncTransmitter: opened once with the handler configuration,
    /// then handed each message sent there.
    /// </summary>
    public abstract class AsyncTransmitterEndpoint
    {
        protected AsyncTransmitterEndpoint(AsyncTransmitter asyncTransmitter)
        {
        }

        public virtual void Open(EndpointParameters endpointParameters, IPropertyBag handlerPropertyBag, string propertyNamespace)
        {
        }

        /// <summary>
        /// Sends the message, whose body is given as a seekable stream; returns the reply
        /// message, or null when there is none.
        /// </summary>
        public abstract IBaseMessage ProcessMessage(IBaseMessage message, Stream stream);
    }
}
