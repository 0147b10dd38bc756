/*
 * Serializable record of a set of chosen template IDs together with when and by whom the set was
 * last modified.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ElriFen.ListManagement.BatchEdit.Model
{
    [Serializable]
    public class LibraryTemplateSetting
    {
        /// <summary>
        /// Starts as an empty list, so TemplateIds is not null unless a caller assigns null.
        /// </summary>
        private List<int> templateIds = new List<int>();
        public List<int> TemplateIds
        {
            get { return templateIds; }
            set { templateIds = value; }
        }

        public DateTime Modified
        {
            get;
            set;
        }

        public String ModifiedBy
        {
            get;
            set;
        }
    }
}
