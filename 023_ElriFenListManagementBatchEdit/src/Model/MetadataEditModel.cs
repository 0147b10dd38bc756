/*
 * Holds metadata-editing settings: flags for required fields, filling only empty values, the
 * check-in section and content type changes, plus allow and block user lists for two separate user
 * rules. It has no behavior; values are only stored and read.
 */
using System;
using System.Collections.Generic;

namespace ElriFen.ListManagement.BatchEdit.Model
{
    public class MetadataEditModel
    {
        /// <summary>
        /// Starts as Guid.Empty until a caller assigns an ID.
        /// </summary>
        private Guid id = Guid.Empty;
        public Guid ID
        {
            get { return id; }
            set { id = value; }
        }

        public bool ContainsAllRequired
        {
            get;
            set;
        }

        public bool OnlyFillInEmpty
        {
            get;
            set;
        }

        public bool CheckInShow
        {
            get;
            set;
        }

        /// <summary>
        /// Select all starts ticked, unlike the other flags, which default to false.
        /// </summary>
        private bool selectAllChecked = true;
        public bool SelectAllChecked
        {
            get { return selectAllChecked; }
            set { selectAllChecked = value; }
        }

        public bool ChangeContentType
        {
            get;
            set;
        }

        public bool IsEnableMetadata
        {
            get;
            set;
        }

        public bool IsInherite
        {
            get;
            set;
        }

        public SpecifiedUsersType SpecifiedType
        {
            get;
            set;
        }

        /// <summary>
        /// The user lists are null until assigned, so readers must check before use.
        /// </summary>
        public List<string> AllowSpecifiedUsers
        {
            get;
            set;
        }

        public List<string> BlockSpecifiedUsers
        {
            get;
            set;
        }

        public bool IsEnablePreserve
        {
            get;
            set;
        }

        public SpecifiedUsersType PreserveType
        {
            get;
            set;
        }

        public List<string> PreserveAllowUsers
        {
            get;
            set;
        }

        public List<string> PreserveBlockUsers
        {
            get;
            set;
        }
    }
}
