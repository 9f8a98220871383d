/*
 * Exception that carries an integer error number alongside its message. Constructors taking a
 * phrase ID store it as that number, and the serialization constructor and GetObjectData write and
 * read it under one shared key so it survives serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Primer.Exceptions
{
    [Serializable()]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class PException : Exception
    {
        /// <summary>
        /// Stays 0 when the exception is built with one of the message-only constructors.
        /// </summary>
        protected int _intErrorNumber;

        public PException(string ErrorMessage) : base(ErrorMessage) { }
        public PException(string Message, Exception innerEx) : base(Message, innerEx) { }

        /// <summary>
        /// Chains to the message-only constructor, so no inner exception is kept.
        /// </summary>
        public PException(int phraseID, string errorMessage)
            : this(errorMessage)
        {
            _intErrorNumber = phraseID;
        }

        public PException(int phraseID, string ErrorMessage, Exception innerEx)
            : base(ErrorMessage, innerEx)
        {
            _intErrorNumber = phraseID;
        }

        // Constructor needed for serialization 
        // when exception propagates from a remoting server to the client.
        public PException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key must match the one written in GetObjectData, or GetInt32 throws on
            // deserialization.
            _intErrorNumber = info.GetInt32("_intErrorNumber");
        }

        public override void GetObjectData
            (SerializationInfo info, StreamingContext context)
        {
            // The base call stores the message and stack data; the error number is added next to
            // them.
            base.GetObjectData(info, context);
            info.AddValue("_intErrorNumber", _intErrorNumber);
        }

        public int ErrorNumber
        {
            get
            {
                return _intErrorNumber;
            }
            set
            {
                _intErrorNumber = value;
            }
        }

        public override string Message
        {
            get
            {
                return base.Message;
            }
        }
    }
}
