/*
 * One log entry for a transfer. It is tied to an item id fixed at construction and holds a
 * severity level, a message and optional type and name text. ProgressData.Write creates these
 * entries and uses ItemId and Level to decide which one is kept.
 */
using System;
using ElriFen.ListTransfer.Foundation.Log;

namespace ElriFen.ListTransfer.Progress
{
    internal class TransferMessage
    {
        private int itemId;

        private string type;

        private string name;

        private string message;

        private LogSeverity level;

        /// <summary>
        /// Read-only after construction, because ProgressData groups and replaces messages by this
        /// id.
        /// </summary>
        public int ItemId
        {
            get
            {
                return itemId;
            }
        }

        public TransferMessage(int id)
        {
            itemId = id;
        }
      
        public LogSeverity Level
        {
            get { return level; }
            set { level = value; }
        }


        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
            }
        }
    }
}
