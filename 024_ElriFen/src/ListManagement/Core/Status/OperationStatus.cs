/*
 * Progress record for a long-running operation, serialized to JSON for storage and polling.
 * Setting ProcessedNum to a new value, or WriteStatus to a finished flag, raises StatusChanged; a
 * finished flag also stamps FinishedTime in UTC. StatusManager subscribes to that event to persist
 * the record.
 */
using System;
using ElriFen.SharePoint;
using System.Collections.Generic;
using System.Web.Security;
using Microsoft.SharePoint.Utilities;
using System.Web.Hosting;
using System.Web.Script.Serialization;

namespace ElriFen.ListManagement.Core.Status
{
    public class OperationStatus
    {
        private ProcessStatus writeStatus;
        private int processedNum;

        public bool Terminated {get;set;}

        /// <summary>
        /// ScriptIgnore keeps the handler out of the JSON. A deserialized copy therefore has no
        /// subscribers.
        /// </summary>
        [ScriptIgnore]
        public EventHandler StatusChanged;

        public ProcessStatus WriteStatus
        {
            get { return writeStatus;}
            set
            {
                writeStatus = value;
                // The event fires again each time a finished status is assigned, even if the value
                // is unchanged.
                if (IsFinishedStatus(value))
                {
                    FinishedTime = DateTime.UtcNow;
                    if (StatusChanged != null)
                        StatusChanged(this, new EventArgs());
                }
            }
        }

        public int Count { get; set; }

        public int ProcessedNum
        {
            get
            {
                return processedNum;
            }
            set
            {
                int orignNum = processedNum;
                processedNum = value;

                // Assigning the same number again raises no event, which avoids repeated
                // persistence calls.
                if (orignNum != value)
                {
                    if (StatusChanged != null)
                        StatusChanged(this, new EventArgs());
                }
            }
        }

        public int TestCount { get; set; }

        public int SucceedNum { get; set; }

        public DateTime FinishedTime { get; private set; }

        /// <summary>
        /// Example: Count 10 and ProcessedNum 10 means finished. Count 0 never finishes by count,
        /// only through a Terminated, Failed or Succeed flag.
        /// </summary>
        public bool IsFinished { get { return (Count > 0 && Count == ProcessedNum) || IsFinishedStatus(writeStatus); } }

        public Guid Id { get; set; }

        /// <summary>
        /// Log entries are kept in memory on this object and are serialized with it.
        /// </summary>
        public List<Message> messages = new List<Message>();

        public void Log(MessageCategory category, int itemId, string filename, string message)
        {
            messages.Add(
                new Message()
                {
                    ItemId = itemId,
                    FileName = filename,
                    Category = category,
                    Content = message,
                    Created = DateTime.Now
                }
            );
        }

        private bool IsFinishedStatus(ProcessStatus status)
        {
            // A bitwise test, so a combined value with any one of the three flags counts as
            // finished.
            return (status & (ProcessStatus.Terminated | ProcessStatus.Failed | ProcessStatus.Succeed)) != 0;
        }
    }
}
