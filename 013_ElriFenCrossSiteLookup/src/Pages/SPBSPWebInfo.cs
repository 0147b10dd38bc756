/*
 * Holds what the lists action serializes to JSON: the readable lists, the default list id, that
 * list's fields and the rendered field-control HTML, plus filter-related lists that the handler
 * leaves unset.
 */
using System.Collections.Generic;
using System.Web.UI;
using Microsoft.SharePoint;

namespace ElriFen.CrossSiteLookup.Pages
{
    [System.Serializable]
    public class SPBSPWebInfo
    {
        /// <summary>
        /// Second of each Pair holds the list id, which the handler parses as a GUID.
        /// </summary>
        public List<Pair> lists;

        public string defaultList;
        public List<Pair> fieldsInDefaultList;

        public string htmlOfAdditionalFields;

        private List<Pair> filterViews;
        private List<Pair> lookupListFilterFields;
        private List<Pair> currentListParentFields;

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
            get { return currentListParentFields; }
            set { currentListParentFields = value; }
        }
    }
}
