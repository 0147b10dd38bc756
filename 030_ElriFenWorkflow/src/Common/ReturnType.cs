/*
 * Three-value enumeration of return kinds: Json, String and Void.
 */
using System;

namespace ElriFen.Workflow.Common
{
    public enum ReturnType
    {
        Json,
        String,
        Void
    }
}
