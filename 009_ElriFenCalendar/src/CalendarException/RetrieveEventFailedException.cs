/*
 * Like its sibling exceptions, it passes its message and inner exception straight to
 * EventException, giving callers a separate type to catch while still being an EventException.
 */
using System;
using System.Runtime.Serialization;

namespace ElriFen.Calendar.CalendarException
{
    [Serializable]
    public class RetrieveEventFailedException : EventException
    {
        public RetrieveEventFailedException() : base() {}
        public RetrieveEventFailedException(string message) : base(message) {}
        public RetrieveEventFailedException(string message, Exception innerException) : base(message, innerException) { }
        protected RetrieveEventFailedException(SerializationInfo info, StreamingContext context) : base() { }
    }
}
