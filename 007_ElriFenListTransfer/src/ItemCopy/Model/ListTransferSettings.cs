using System;

namespace ElriFen.ListTransfer.ItemCopy.Model
{
    /// <summary>
    /// Per-site options for copy and move. The defaults set here apply whenever a new instance is
    /// created without stored values.
    /// </summary>
    [Serializable]
    public class ListTransferSettings
    {
        private bool syncPermissionCopy;
        private bool syncVersionCopy;
        private bool syncAttachmentsCopy;
        private bool syncMetaDataCopy;
        private bool syncVersionMove;
        private bool syncAttachmentsMove;
        private bool syncMetaDataMove;
        private bool syncPermissionMove;
        private bool enableLog;
        private bool overwrite;
        private bool useGlobalSettings;      

        /// <summary>
        /// Initializes a new instance of the <see cref="ListTransferSettings"/> class.
        /// </summary>
        public ListTransferSettings()
        {
            EnableLog = false;
            // UseGlobalSettings is not set here, so it keeps the bool default of false.
            Overwrite = true;
            SyncPermissionMove = true;
            SyncPermissionCopy = true;
            SyncMetaDataMove = false;
            SyncMetaDataCopy = false;
            SyncAttachmentsMove = true;
            SyncAttachmentsCopy = true;
            SyncVersionMove = true;
            SyncVersionCopy = false;
        }      

        /// <summary>
        /// Gets or sets 是否複製同步權限.
        /// </summary>
        public bool SyncPermissionCopy
        {
            get { return this.syncPermissionCopy; }
            set { this.syncPermissionCopy = value; }
        }

        /// <summary>
        /// Gets or sets 是否複製同步歷程.
        /// </summary>
        public bool SyncVersionCopy
        {
            get { return this.syncVersionCopy; }
            set { this.syncVersionCopy = value; }
        }

        /// <summary>
        /// Gets or sets 是否複製同步附件.
        /// </summary>
        public bool SyncAttachmentsCopy
        {
            get { return this.syncAttachmentsCopy; }
            set { this.syncAttachmentsCopy = value; }
        }

        /// <summary>
        /// Gets or sets 是否複製同步原作者及時間戳記.
        /// </summary>
        public bool SyncMetaDataCopy
        {
            get { return this.syncMetaDataCopy; }
            set { this.syncMetaDataCopy = value; }
        }

        /// <summary>
        /// Gets or sets 是否移動同步歷程.
        /// </summary>
        public bool SyncVersionMove
        {
            get { return this.syncVersionMove; }
            set { this.syncVersionMove = value; }
        }

        /// <summary>
        /// Gets or sets 是否移動同步附件.
        /// </summary>
        public bool SyncAttachmentsMove
        {
            get { return this.syncAttachmentsMove; }
            set { this.syncAttachmentsMove = value; }
        }

        /// <summary>
        /// Gets or sets 是否移動同步原作者及時間戳記.
        /// </summary>
        public bool SyncMetaDataMove
        {
            get { return this.syncMetaDataMove; }
            set { this.syncMetaDataMove = value; }
        }

        /// <summary>
        /// Gets or sets 是否移動同步權限.
        /// </summary>
        public bool SyncPermissionMove
        {
            get { return this.syncPermissionMove; }
            set { this.syncPermissionMove = value; }
        }

        /// <summary>
        /// Gets or sets 是否啟用記錄檔.
        /// </summary>
        public bool EnableLog
        {
            get { return this.enableLog; }
            set { this.enableLog = value; }
        }

        /// <summary>
        /// Gets or sets 是否在套用設定時將設定覆蓋其他網站的設定.
        /// </summary>
        public bool Overwrite
        {
            get { return this.overwrite; }
            set { this.overwrite = value; }
        }

        /// <summary>
        /// Gets or sets 是否使用全域設定.
        /// </summary>
        public bool UseGlobalSettings
        {
            get { return this.useGlobalSettings; }
            set { this.useGlobalSettings = value; }
        }
    }
}
