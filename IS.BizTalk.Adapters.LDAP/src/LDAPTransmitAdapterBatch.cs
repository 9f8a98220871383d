using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.BizTalk.Message.Interop;
using Microsoft.BizTalk.TransportProxy.Interop;

namespace IS.BizTalk.Adapters.LDAP
{
    /// <summary>
    /// A batch of messages BizTalk hands the adapter. On Done the messages are sent on a worker
    /// thread, each through the endpoint of its outbound location, and the outcome goes back to
    /// BizTalk through the transport proxy: the reply (if any) and the deletion of the message,
    /// or the error on the message and the message to the suspended queue.
    /// </summary>
    public class LDAPTransmitAdapterBatch : IBTTransmitterBatch
    {
        private readonly int maxBatchSize;
        private readonly string propertyNamespace;
        private readonly IBTTransportProxy transportProxy;
        private readonly AsyncTransmitter asyncTransmitter;
        private readonly List<IBaseMessage> messages = new List<IBaseMessage>();

        public LDAPTransmitAdapterBatch(int maxBatchSize, string propertyNamespace, IBTTransportProxy transportProxy, AsyncTransmitter asyncTransmitter)
        {
            this.maxBatchSize = maxBatchSize;
            this.propertyNamespace = propertyNamespace;
            this.transportProxy = transportProxy;
            this.asyncTransmitter = asyncTransmitter;
        }

        public object BeginBatch(out int nMaxBatchSize)
        {
            nMaxBatchSize = this.maxBatchSize;
            return null;
        }

        /// <summary>
        /// Takes the message into the batch; false: it is not sent yet.
        /// </summary>
        public bool TransmitMessage(IBaseMessage msg)
        {
            messages.Add(msg);
            return false;
        }

        public void Done()
        {
            if (!asyncTransmitter.Enter())
                throw new InvalidOperationException("The adapter is terminating and takes no more messages.");

            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    SendMessages();
                }
                finally
                {
                    asyncTransmitter.Leave();
                }
            });
        }

        private void SendMessages()
        {
            IBTTransportBatch batch = transportProxy.GetBatch();

            foreach (IBaseMessage message in messages)
            {
                try
                {
                    AsyncTransmitterEndpoint endpoint = asyncTransmitter.GetEndpoint(message, propertyNamespace);

                    // The endpoint rewinds the body, so it is handed over as a seekable copy.
                    MemoryStream body = new MemoryStream();
                    message.BodyPart.Data.CopyTo(body);
                    body.Position = 0;

                    IBaseMessage response = endpoint.ProcessMessage(message, body);

                    if (response != null)
                        batch.SubmitResponseMessage(message, response);
                    batch.DeleteMessage(message);
                }
                catch (Exception ex)
                {
                    message.SetErrorInfo(ex);
                    batch.MoveToSuspendQ(message);
                }
            }

            batch.Done();
        }
    }
}
