// Stand-in for BizTalk Server's Microsoft.BizTalk.Message.Interop: the message, its parts and
// context, and the message factory, as the adapter and the host stand-in call them. The classes
// at the end take the place of the messaging engine's own message objects.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.BizTalk.Message.Interop
{
    /// <summary>
    /// Properties held by name and namespace.
    /// </summary>
    public interface IBasePropertyBag
    {
        int CountProperties { get; }
        object Read(string strName, string strNamespace);
        void Write(string strName, string strNamespace, object obj);
    }

    public interface IBaseMessageContext : IBasePropertyBag
    {
    }

    public interface IBaseMessagePart
    {
        Stream Data { get; set; }
    }

    public interface IBaseMessage
    {
        IBaseMessageContext Context { get; }
        IBaseMessagePart BodyPart { get; }
        void AddPart(string partName, IBaseMessagePart part, bool bBody);
        void SetErrorInfo(Exception errInfo);
        Exception GetErrorInfo();
    }

    public interface IBaseMessageFactory
    {
        IBaseMessage CreateMessage();
        IBaseMessagePart CreateMessagePart();
    }

    /// <summary>
    /// The messaging engine's factory: messages come with an empty context.
    /// </summary>
    public class BaseMessageFactory : IBaseMessageFactory
    {
        public IBaseMessage CreateMessage()
        {
            return new BaseMessage();
        }

        public IBaseMessagePart CreateMessagePart()
        {
            return new BaseMessagePart();
        }
    }

    internal class BaseMessageContext : IBaseMessageContext
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public int CountProperties
        {
            get { return properties.Count; }
        }

        /// <summary>
        /// A property that was never written reads as null.
        /// </summary>
        public object Read(string strName, string strNamespace)
        {
            object value;
            return properties.TryGetValue(strNamespace + "#" + strName, out value) ? value : null;
        }

        public void Write(string strName, string strNamespace, object obj)
        {
            properties[strNamespace + "#" + strName] = obj;
        }
    }

    internal class BaseMessagePart : IBaseMessagePart
    {
        public Stream Data { get; set; }
    }

    internal class BaseMessage : IBaseMessage
    {
        private readonly BaseMessageContext context = new BaseMessageContext();
        private IBaseMessagePart bodyPart;
        private Exception errorInfo;

        public IBaseMessageContext Context
        {
            get { return context; }
        }

        public IBaseMessagePart BodyPart
        {
            get { return bodyPart; }
        }

        public void AddPart(string partName, IBaseMessagePart part, bool bBody)
        {
            if (bBody)
                bodyPart = part;
        }

        public void SetErrorInfo(Exception errInfo)
        {
            errorInfo = errInfo;
        }

        public Exception GetErrorInfo()
        {
            return errorInfo;
        }
    }
}
