using System;
using System.Collections.Generic;
using Microsoft.BizTalk.Component.Interop;
using Microsoft.BizTalk.Message.Interop;
using Microsoft.BizTalk.TransportProxy.Interop;

namespace IS.BizTalk.Adapters.LDAP
{
    /// <summary>
    /// Base of a send adapter as BizTalk loads it: initialised with the transport proxy, handed the
    /// handler configuration, asked for batches of messages. Each outbound location gets its own
    /// endpoint of the endpoint type, opened on first use.
    /// </summary>
    public abstract class AsyncTransmitter : IBTTransportControl, IPersistPropertyBag, IBTBatchTransmitter
    {
        private readonly Type endpointType;
        private readonly Dictionary<string, AsyncTransmitterEndpoint> endpoints = new Dictionary<string, AsyncTransmitterEndpoint>();
        /// <summary>
        /// Counts the batches at work, so Terminate waits for them.
        /// </summary>
        private readonly ControlledTermination control = new ControlledTermination();

        /// <summary>
        /// Of the adapter's registration data only the endpoint type is used here; the adapter
        /// hands the property namespace and the batch size to its batches itself.
        /// </summary>
        protected AsyncTransmitter(string name, string version, string description, string transportType, Guid clsid, string propertyNamespace, Type endpointType, int maxBatchSize)
        {
            this.endpointType = endpointType;
        }

        public IBTTransportProxy TransportProxy { get; private set; }

        /// <summary>
        /// The handler configuration last handed over by Load; null until then.
        /// </summary>
        public IPropertyBag HandlerPropertyBag { get; private set; }

        #region BizTalk-facing side

        public void Initialize(IBTTransportProxy transportProxy)
        {
            this.TransportProxy = transportProxy;
        }

        public void Load(IPropertyBag propertyBag, int errorLog)
        {
            this.HandlerPropertyBag = propertyBag;
            HandlerPropertyBagLoaded();
        }

        public IBTTransmitterBatch GetBatch()
        {
            return CreateAsyncTransmitterBatch();
        }

        /// <summary>
        /// Refuses new batches and waits for those at work to finish.
        /// </summary>
        public void Terminate()
        {
            control.Terminate();
        }

        #endregion

        protected abstract IBTTransmitterBatch CreateAsyncTransmitterBatch();

        /// <summary>
        /// Called after Load has stored the handler configuration.
        /// </summary>
        protected virtual void HandlerPropertyBagLoaded()
        {
        }

        /// <summary>
        /// False once Terminate was called; a batch that gets true must call Leave when done.
        /// </summary>
        internal bool Enter()
        {
            return control.Enter();
        }

        internal void Leave()
        {
            control.Leave();
        }

        /// <summary>
        /// The endpoint of the message's outbound location, created and opened on first use.
        /// </summary>
        internal AsyncTransmitterEndpoint GetEndpoint(IBaseMessage message, string propertyNamespace)
        {
            BTS.OutboundTransportLocation location = new BTS.OutboundTransportLocation();
            string outboundLocation = (string)message.Context.Read(location.Name.Name, location.Name.Namespace);

            lock (endpoints)
            {
                AsyncTransmitterEndpoint endpoint;
                if (!endpoints.TryGetValue(outboundLocation, out endpoint))
                {
                    endpoint = (AsyncTransmitterEndpoint)Activator.CreateInstance(endpointType, this);
                    endpoint.Open(new EndpointParameters(outboundLocation), this.HandlerPropertyBag, propertyNamespace);
                    endpoints.Add(outboundLocation, endpoint);
                }
                return endpoint;
            }
        }
    }
}
