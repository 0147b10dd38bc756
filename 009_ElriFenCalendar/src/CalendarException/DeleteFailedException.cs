/*
 * Carries only a message and an optional inner exception, passed unchanged to EventException;
 * catching EventException also catches this type, and catching this type catches nothing else.
 */
using System;
using System.Runtime.Serialization;

namespace ElriFen.Calendar.CalendarException
{
    [Serializable]
    public class DeleteFailedException : EventException
    {
        public DeleteFailedException() : base() { }
        public DeleteFailedException(string message) : base(message) { }
        public DeleteFailedException(string message, Exception innerException) : base(message, innerException) { }
        protected DeleteFailedException(SerializationInfo info, StreamingContext context) : base() { }
    }
}
