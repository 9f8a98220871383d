// Stand-in for BizTalk Server's Microsoft.BizTalk.TransportProxy.Interop: the interfaces between
// the messaging engine (the transport proxy and its batches) and a send adapter, with the members
// the adapter and the host stand-in call.
using System;
using Microsoft.BizTalk.Message.Interop;

namespace Microsoft.BizTalk.TransportProxy.Interop
{
    /// <summary>
    /// The engine's side, handed to the adapter when it is initialised.
    /// </summary>
    public interface IBTTransportProxy
    {
        IBaseMessageFactory GetMessageFactory();
        /// <summary>
        /// A batch of work the adapter reports back to the engine; it takes effect on Done.
        /// </summary>
        IBTTransportBatch GetBatch();
    }

    public interface IBTTransportBatch
    {
        void SubmitResponseMessage(IBaseMessage solicitMsgSent, IBaseMessage responseMsgToSubmit);
        void DeleteMessage(IBaseMessage msg);
        void MoveToSuspendQ(IBaseMessage msg);
        void Done();
    }

    /// <summary>
    /// The adapter's side of a batch of outgoing messages.
    /// </summary>
    public interface IBTTransmitterBatch
    {
        object BeginBatch(out int nMaxBatchSize);
        bool TransmitMessage(IBaseMessage msg);
        void Done();
    }

    public interface IBTTransportControl
    {
        void Initialize(IBTTransportProxy transportProxy);
        void Terminate();
    }

    public interface IBTBatchTransmitter
    {
        IBTTransmitterBatch GetBatch();
    }
}
