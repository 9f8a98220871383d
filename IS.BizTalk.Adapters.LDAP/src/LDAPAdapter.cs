/*
 * Registers the LDAP send adapter with BizTalk's asynchronous transmitter base, giving it a name,
 * version, CLSID, transport type, property namespace, LDAPTransmitterEndpoint as the endpoint
 * type, and a batch size. The base obtains its batches from CreateAsyncTransmitterBatch, each one
 * bound to the transport proxy and to this adapter. When the handler property bag loads, its
 * configuration XML, if any, is passed to LDAPAdapterProperties.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.BizTalk.Component.Interop;
using Microsoft.BizTalk.TransportProxy.Interop;

namespace IS.BizTalk.Adapters.LDAP
{
    /// <summary>
    /// LDAPAdapter
    /// </summary>
    public class LDAPAdapter : AsyncTransmitter
    {
        private const string NAME = "IS.BizTalk.Adapters.LDAP";
        private const string DESCRIPTION = "GaldaVia LDAP adapter for Microsoft BizTalk Server.";
        private const string VERSION = "1.0";
        private const string CLSID = "C0AE3BFC-9045-4533-87C0-F4CEF019131E";
        private const string TRANSPORTTYPE = "ISLDAP";
        private const string LDAPADAPTERNAMESPACE = "urn:schemas-galdavia-se:isldapadapter_v1.0";
        /// <summary>
        /// The same value goes to the base constructor and to every batch, so the two batch limits
        /// always match.
        /// </summary>
        private const int MAXBATCHSIZE = 1;

        /// <summary>
        /// Constructor LDAPAdapter
        /// </summary>
        public LDAPAdapter()
            : base(NAME, VERSION, DESCRIPTION, TRANSPORTTYPE, new Guid(CLSID), LDAPADAPTERNAMESPACE, typeof(LDAPTransmitterEndpoint), MAXBATCHSIZE)
        {
            System.Diagnostics.Trace.WriteLine("LDAPAdapter.Initializing");
        }

        /// <summary>
        /// Creates the batch
        /// </summary>
        /// <returns>An LDAPTransmitAdapterBatch</returns>
        protected override IBTTransmitterBatch CreateAsyncTransmitterBatch()
        {
            return new LDAPTransmitAdapterBatch(MAXBATCHSIZE, LDAPADAPTERNAMESPACE, this.TransportProxy, this);
        }

        /// <summary>
        /// Defines the send functionality
        /// </summary>
        public ConfigProperties CreateProperties(String uri)
        {
            return new LDAPAdapterProperties(uri);
        }

        /// <summary>
        /// Loading HandlerPropertyBag with configure
        /// </summary>
        protected override void HandlerPropertyBagLoaded()
        {
            IPropertyBag configBag = this.HandlerPropertyBag;

            if (null != configBag)
            {
                // The bag or the extracted document may be absent. In either case no handler
                // configuration is applied and no error is raised.
                XmlDocument configDom = ConfigProperties.IfExistsExtractConfigDom(configBag);

                if (null != configDom)
                {
                    LDAPAdapterProperties.TransmitHandlerConfiguration(configDom);
                }
            }
        }
    }
}
