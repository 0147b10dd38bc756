/*
 * Serializable description of recipients drawn from a list: the site, web and list are kept both
 * by ID and by name, with the columns to read and a filter Condition.
 */
using System;
using System.Collections.Generic;
using ElriFen.SharePoint.WebControls;

namespace ElriFen.Workflow.Controls.Data
{
    [Serializable]
    public class ExternalRecipient
    {
        public Guid ID
        {
            get;
            set;
        }
        public Guid SiteID
        {
            get;
            set;
        }

        public string SiteName
        {
            get;
            set;
        }

        public Guid WebID
        {
            get;
            set;
        }

        public string WebName
        {
            get;
            set;
        }

        public Guid ListID
        {
            get;
            set;
        }

        public string ListName
        {
            get;
            set;
        }

        /// <summary>
        /// RecipientSelector.GetRecipientData shows an entry only when Columns is non-null and
        /// non-empty, printing WebName, ListName and these columns.
        /// </summary>
        public List<string> Columns
        {
            get;
            set;
        }

        public Condition Filter
        {
            get;
            set;
        }


    }
}
