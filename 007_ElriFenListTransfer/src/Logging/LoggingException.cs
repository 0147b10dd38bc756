/*
 * Exception type for logging failures, with the standard constructors including the serialization
 * one used when exceptions cross serialization boundaries.
 */
using System;
using System.Runtime.Serialization;

namespace ElriFen.ListTransfer.Logging
{
    [Serializable]
    public class LoggingException : Exception
    {
        public LoggingException() { }
        public LoggingException(string message) : base(message) { }
        public LoggingException(string message, Exception inner) : base(message, inner) { }
        protected LoggingException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
}
