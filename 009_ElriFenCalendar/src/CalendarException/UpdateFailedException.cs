/*
 * Adds no state beyond EventException; its message and inner exception go through to the base
 * unchanged, so handlers can catch it on its own or through EventException.
 */
using System;
using System.Runtime.Serialization;

namespace ElriFen.Calendar.CalendarException
{
    [Serializable]
    public class UpdateFailedException : EventException
    {
        public UpdateFailedException() : base() { }
        public UpdateFailedException(string message) : base(message) { }
        public UpdateFailedException(string message, Exception innerException) : base(message, innerException) { }
        protected UpdateFailedException(SerializationInfo info, StreamingContext context) : base() { }
    }
}
