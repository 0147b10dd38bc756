/*
 * Exception whose Message always returns a fixed resource text, whatever text the exception was
 * given.
 */
using System;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    public class EmptyFileNameException : Exception
    {
        public override string Message
        {
            get
            {
                return Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ExceptionMessage_EmptyFileNameException ;
            }
        }
    }
}
