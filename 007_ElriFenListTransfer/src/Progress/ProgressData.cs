/*
 * Tracks the state of one transfer job under a non-empty GUID. It holds upload counters, cancel
 * and complete flags, a status string, timestamps and per-item messages. As an ILog it receives
 * log writes. Write keeps at most one message per item id, and once an error is stored for an item
 * it is never replaced.
 */
using System;
using System.Collections.Generic;
using ElriFen.ListTransfer.Foundation.Log;

namespace ElriFen.ListTransfer.Progress
{
    internal class ProgressData:ILog
    {
        private Guid itemId;

        private DateTime created;

        private DateTime lasterRequested;

        private DateTime modified;

        private int currentUploadFile;

        private int totalUploadFile;

        private bool cancel;

        private bool complete;

        private List<TransferMessage> messages;

        private string status;

        public ProgressData(Guid id)
        {
            // An empty GUID is rejected, so every instance has a usable id.
            if (id == Guid.Empty)
            {
                throw new ArgumentNullException();
            }

            itemId = id;
            created = DateTime.UtcNow;
            modified = DateTime.UtcNow;
            // MinValue marks that no request has been recorded yet. totalUploadFile and complete
            // keep their defaults of 0 and false.
            lasterRequested = DateTime.MinValue;
            currentUploadFile = 0;
            cancel = false;
        }

        public void Write(LogSeverity level, int itemID, string message)
        {
            TransferMessage msg = new TransferMessage(itemID);
            msg.Level = level;
            msg.Message = message;
            // Example: for item 5, a stored Warning followed by an Error leaves only the Error. A
            // later Info for item 5 is then dropped because the Error stays. Messages for other
            // items are untouched.
            if (!Messages.Exists(m => m.ItemId == itemID && m.Level == LogSeverity.Error))
            {
                Messages.RemoveAll(m => m.ItemId == itemID);
                Messages.Add(msg);
            }
        }

        public Guid Id
        {
            get
            {
                return itemId;
            }
            // The setters for Id and Created are protected, so outside code can only read the
            // values the constructor set.
            protected set
            {
                itemId = value;
            }
        }

        /// <summary>
        /// 创建时间（UTC时间）
        /// </summary>
        public DateTime Created
        {
            get
            {
                return created;
            }
            protected set
            {
                created = value;
            }
        }

        /// <summary>
        /// 前一次请求时间（UTC时间）
        /// </summary>
        public DateTime LasterRequested
        {
            get
            {
                return lasterRequested;
            }
            set
            {
                lasterRequested = value;
            }
        }

        /// <summary>
        /// 修改时间（UTC时间）
        /// </summary>
        public DateTime Modified
        {
            get
            {
                return modified;
            }
            set
            {
                modified = value;
            }
        }

        public int CurrentUploadFile
        {
            get
            {
                return currentUploadFile;
            }
            set
            {
                currentUploadFile = value;
            }
        }

        public int TotalUploadFile
        {
            get
            {
                return totalUploadFile;
            }
            set
            {
                totalUploadFile = value;
            }
        }

        public bool Cancel
        {
            get
            {
                return cancel;
            }
            set
            {
                cancel = value;
            }
        }

        public bool Complete
        {
            get { return complete; }
            set { complete = value; }
        }

        /// <summary>
        /// Created on first access, so it is never null. Callers get the live list, and any change
        /// they make affects this record directly.
        /// </summary>
        public List<TransferMessage> Messages
        {
            get
            {
                if (messages == null)
                {
                    messages = new List<TransferMessage>();
                }

                return messages;
            }
        }

        public string Status
        {
            get { return status; }
            set { status = value; }
        }

    }
}
