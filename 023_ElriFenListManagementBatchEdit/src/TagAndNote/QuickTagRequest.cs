using System.Collections.Generic;

namespace ElriFen.ListManagement.BatchEdit.TagAndNote
{
    /// <summary>
    /// Quick tag request
    /// </summary>
    sealed class QuickTagRequest
    {
        /// <summary>
        /// List id
        /// </summary>
        public string ListId { get; set; }

        /// <summary>
        /// ItemId
        /// </summary>
        public string ItemIds { get; set; }
    }
}
