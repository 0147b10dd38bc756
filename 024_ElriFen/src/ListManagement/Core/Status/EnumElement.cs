/*
 * Shared status enums. Only ProcessStatus is a flag set, so values such as Processing | Failed (5)
 * can combine.
 */
using System;

namespace ElriFen.ListManagement.Core.Status 
{
    public enum MessageCategory
    {
        None = 0,
        Message = 1,
        Warning = 2,
        Error = 10,
    }

    public enum FieldDisplayType
    {
        Normal,
        User,
        SingleLookup,
        MultipleLookup,
        RichText,
    }

    [Flags]
    public enum ProcessStatus
    {
        None = 0,
        Processing = 1,
        Terminated = 2,
        Failed = 4,
        Succeed = 8
    }
}
