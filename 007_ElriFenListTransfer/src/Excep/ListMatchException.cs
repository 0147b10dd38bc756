/*
 * Defines an internal exception type whose three constructors pass the message and inner exception
 * on to Exception.
 */
using System;
namespace ElriFen.ListTransfer.Excep
{
    internal class ListMatchException : Exception
    {
        public ListMatchException()
        {
        }
        public ListMatchException(string message) : base(message)
        {
        }
        public ListMatchException(string message, Exception ex) : base(message, ex)
        {
        }
    }
}
