/*
 * An EventException subtype that adds no members of its own, so a catch clause can single it out
 * while a handler for EventException still receives it.
 */
using System;
using System.Runtime.Serialization;

namespace ElriFen.Calendar.CalendarException
{
    [Serializable]
    public class AddFailedException : EventException
    {
        public AddFailedException() : base() {}
        public AddFailedException(string message) : base(message) {}
        public AddFailedException(string message, Exception innerException) : base(message, innerException) { }
        protected AddFailedException(SerializationInfo info, StreamingContext context) : base() {}
    }
}
