/*
 * A common base for the calendar exceptions, derived directly from Exception, so a single catch
 * clause on this type covers every failure type that derives from it.
 */
using System;
using System.Runtime.Serialization;

namespace ElriFen.Calendar.CalendarException
{
    [Serializable]
    public class EventException : Exception
    {
        public EventException() : base() {}
        public EventException(string message) : base(message) {}
        public EventException(string message, Exception innerException) : base(message, innerException) {}
        protected EventException(SerializationInfo info, StreamingContext context) : base() {}
    }
}
