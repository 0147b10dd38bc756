/*
 * One log entry recorded by OperationStatus.Log, with its category, item, file name, text and
 * local creation time.
 */
using System;

namespace ElriFen.ListManagement.Core.Status
{
    public class Message
    {
        public MessageCategory Category { get; set; }
        public int ItemId { get; set; }
        public string FileName { get; set; }
        public string Content { get; set; }
        public DateTime Created { get; set; }

    }
}
