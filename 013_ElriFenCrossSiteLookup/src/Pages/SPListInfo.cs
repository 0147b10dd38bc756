/*
 * Carries the data gathered for one list: lists of Pair entries for fields, filter views, filter
 * fields and parent fields, plus one HTML string. It has no logic of its own. Each property reads
 * or writes its backing field directly, and each list stays null until a caller assigns one.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Microsoft.SharePoint;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.CrossSiteLookup.Pages
{
    /// <summary>
    /// Marked serializable so instances can pass through .NET serialization. Every field is either
    /// a string or a list of System.Web.UI.Pair.
    /// </summary>
    [Serializable]
    public class SPListInfo
    {
        private List<Pair> fieldsInDefaultList;
        /// <summary>
        /// Holds ready-made markup as a string rather than controls, so no rendering is needed to
        /// read it back.
        /// </summary>
        private string htmlOfAdditionalFields;
        private List<Pair> filterViews;
        private List<Pair> lookupListFilterFields;
        private List<Pair> currentListParentFields;

        public List<Pair> FieldsInDefaultList
        {
            get { return fieldsInDefaultList; }
            set { fieldsInDefaultList = value; }
        }

        public string HtmlOfAdditionalFields
        {
            get { return htmlOfAdditionalFields; }
            set { htmlOfAdditionalFields = value; }
        }

        public List<Pair> FilterViews
        {
            get { return filterViews; }
            set { filterViews = value; }
        }

        public List<Pair> LookupListFilterFields
        {
            get { return lookupListFilterFields; }
            set { lookupListFilterFields = value; }
        }

        public List<Pair> CurrentListParentFields
        {
            get
            {
                return currentListParentFields;
            }
            set
            {
                currentListParentFields = value;
            }
        }
    }
}
