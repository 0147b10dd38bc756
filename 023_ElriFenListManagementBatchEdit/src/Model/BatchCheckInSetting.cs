/*
 * Holds a list's batch edit options as plain read/write properties, which SettingPage copies to
 * and from its controls and serializes to XML in the list root folder's property bag. A new
 * instance has every feature switch on except IsDisableUploadMultipleDocumentsMenu, an empty
 * HiddenFields list and a default Modified value. Enabled acts as the master switch. The UI treats
 * IsDisableUploadMultipleDocumentsMenu as depending on EnabledUploadAction and
 * ForceInputRequiredField as depending on EnableEditDocumentProperties.
 */
using System;
using System.Collections.Generic;

namespace ElriFen.ListManagement.BatchEdit.Model
{
    public class BatchCheckInSetting
    {
        private bool enabled = true;
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
            }
        }

        private bool enabledCheckinAction = true;
        public bool EnabledCheckinAction
        {
            get
            {
                return this.enabledCheckinAction;
            }
            set
            {
                this.enabledCheckinAction = value;
            }
        }

        private bool enabledUploadAction = true;
        public bool EnabledUploadAction
        {
            get
            {
                return this.enabledUploadAction;
            }
            set
            {
                this.enabledUploadAction = value;
            }
        }

        private bool forceInputRequiredField = true;
        public bool ForceInputRequiredField
        {
            get
            {
                return this.forceInputRequiredField;
            }
            set
            {
                this.forceInputRequiredField = value;
            }
        }

        private bool enableEditDocumentProperties = true;
        public bool EnableEditDocumentProperties
        {
            get
            {
                return this.enableEditDocumentProperties;
            }
            set
            {
                this.enableEditDocumentProperties = value;
            }
        }

        private bool enabledDiscardCheckOut = true;
        public bool EnabledDiscardCheckOut
        {
            get
            {
                return this.enabledDiscardCheckOut;
            }
            set
            {
                this.enabledDiscardCheckOut = value;
            }
        }

        private bool isDisableUploadMultipleDocumentsMenu = false;
        public bool IsDisableUploadMultipleDocumentsMenu
        {
            get
            {
                return this.isDisableUploadMultipleDocumentsMenu;
            }
            set
            {
                this.isDisableUploadMultipleDocumentsMenu = value;
            }
        }

        /// <summary>
        /// Holds field display titles. The getter returns the stored list itself, so SettingPage
        /// clears and fills it in place.
        /// </summary>
        private List<string> hiddenFields = new List<string>();
        public List<string> HiddenFields
        {
            get
            {
                return hiddenFields;
            }
            set
            {
                hiddenFields = value;
            }
        }

        /// <summary>
        /// Set by SettingPage on save to server local time, and ModifiedBy gets the saver's login
        /// name.
        /// </summary>
        public DateTime Modified { get; set; }

        public string ModifiedBy { get; set; }
    }
}
