// Stand-in for the BizTalk host: does the host's part for one send port of the LDAP adapter. It
// validates the configs with LDAPAdapterMgmt, loads LDAPAdapter with a transport proxy and the
// handler config, sends it one message with the send port's config on the context, and collects
// what the adapter hands back through the proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using IS.BizTalk.Adapters;
using IS.BizTalk.Adapters.LDAP;
using Microsoft.BizTalk.Adapter.Framework;
using Microsoft.BizTalk.Component.Interop;
using Microsoft.BizTalk.Message.Interop;
using Microsoft.BizTalk.TransportProxy.Interop;

namespace BizTalkHost
{
    /// <summary>
    /// The host's side of one send.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// The namespace the adapter is registered with; BizTalk puts the send port's config on
        /// the message context in it, as AdapterConfig.
        /// </summary>
        public const string ADAPTER_NAMESPACE = "urn:schemas-galdavia-se:isldapadapter_v1.0";
        /// <summary>
        /// The adapter's property schema, whose properties a message may carry.
        /// </summary>
        public const string PROPERTY_SCHEMA_NAMESPACE = "http://galdavia.se/BizTalk/Adapters/LDAP/PropertySchema/1.0";

        private readonly LDAPAdapterMgmt mgmt = new LDAPAdapterMgmt();
        private readonly TransportProxy proxy = new TransportProxy();

        /// <summary>
        /// Checks the config against the adapter's schema for its type, then has the adapter
        /// validate it; returns the config as the adapter gives it back.
        /// </summary>
        public string Validate(ConfigType configType, string config)
        {
            XmlSchemaSet schemas = new XmlSchemaSet();
            schemas.Add(XmlSchema.Read(new StringReader(mgmt.GetConfigSchema(configType)), null));
            XmlReaderSettings settings = new XmlReaderSettings { ValidationType = ValidationType.Schema, Schemas = schemas };
            using (XmlReader reader = XmlReader.Create(new StringReader(config), settings))
                while (reader.Read()) { }

            return mgmt.ValidateConfiguration(configType, config);
        }

        /// <summary>
        /// Creates the adapter, initialises it with the transport proxy and hands it the handler
        /// config.
        /// </summary>
        public LDAPAdapter Load(string handlerConfig)
        {
            LDAPAdapter adapter = new LDAPAdapter();
            adapter.Initialize(proxy);
            adapter.Load(new PropertyBag { { "AdapterConfig", handlerConfig } }, 0);
            return adapter;
        }

        /// <summary>
        /// Sends one message through the adapter and waits until it has handed the outcome back;
        /// the adapter is terminated then.
        /// </summary>
        public Outcome Send(LDAPAdapter adapter, string portConfig, Stream body, bool solicitResponse, IDictionary<string, string> contextProperties)
        {
            IBaseMessageFactory factory = proxy.GetMessageFactory();
            IBaseMessage message = factory.CreateMessage();
            IBaseMessagePart part = factory.CreateMessagePart();
            part.Data = body;
            message.AddPart("body", part, true);

            XmlDocument port = new XmlDocument();
            port.LoadXml(portConfig);
            BTS.OutboundTransportLocation location = new BTS.OutboundTransportLocation();
            BTS.IsSolicitResponse isSolicitResponse = new BTS.IsSolicitResponse();
            message.Context.Write("AdapterConfig", ADAPTER_NAMESPACE, portConfig);
            message.Context.Write(location.Name.Name, location.Name.Namespace, port.SelectSingleNode("/LDAPProperties/uri").InnerText);
            message.Context.Write(isSolicitResponse.Name.Name, isSolicitResponse.Name.Namespace, solicitResponse);
            foreach (KeyValuePair<string, string> property in contextProperties)
                message.Context.Write(property.Key, PROPERTY_SCHEMA_NAMESPACE, property.Value);

            IBTTransmitterBatch batch = adapter.GetBatch();
            int maxBatchSize;
            batch.BeginBatch(out maxBatchSize);
            batch.TransmitMessage(message);
            batch.Done();
            adapter.Terminate();

            return proxy.Outcomes[proxy.Outcomes.Count - 1];
        }
    }

    /// <summary>
    /// What the adapter handed back for a message: the reply, or the error it set on a message it
    /// suspended.
    /// </summary>
    public class Outcome
    {
        public IBaseMessage Response;
        public Exception Error;
    }

    /// <summary>
    /// The engine's transport proxy: the message factory, and batches whose outcomes are kept
    /// when the adapter calls Done.
    /// </summary>
    public class TransportProxy : IBTTransportProxy
    {
        public readonly List<Outcome> Outcomes = new List<Outcome>();

        public IBaseMessageFactory GetMessageFactory()
        {
            return new BaseMessageFactory();
        }

        public IBTTransportBatch GetBatch()
        {
            return new TransportBatch(this);
        }

        private class TransportBatch : IBTTransportBatch
        {
            private readonly TransportProxy proxy;
            private readonly Dictionary<IBaseMessage, Outcome> outcomes = new Dictionary<IBaseMessage, Outcome>();

            public TransportBatch(TransportProxy proxy)
            {
                this.proxy = proxy;
            }

            private Outcome For(IBaseMessage message)
            {
                Outcome outcome;
                if (!outcomes.TryGetValue(message, out outcome))
                    outcomes.Add(message, outcome = new Outcome());
                return outcome;
            }

            public void SubmitResponseMessage(IBaseMessage solicitMsgSent, IBaseMessage responseMsgToSubmit)
            {
                For(solicitMsgSent).Response = responseMsgToSubmit;
            }

            /// <summary>
            /// A message sent one-way has an outcome with neither reply nor error.
            /// </summary>
            public void DeleteMessage(IBaseMessage msg)
            {
                For(msg);
            }

            public void MoveToSuspendQ(IBaseMessage msg)
            {
                For(msg).Error = msg.GetErrorInfo();
            }

            public void Done()
            {
                lock (proxy.Outcomes)
                    proxy.Outcomes.AddRange(outcomes.Values);
            }
        }
    }

    /// <summary>
    /// A configuration property bag as BizTalk hands it to an adapter.
    /// </summary>
    public class PropertyBag : Dictionary<string, object>, IPropertyBag
    {
        public void Read(string propName, out object ptrVar, int errorLog)
        {
            TryGetValue(propName, out ptrVar);
        }
    }
}
