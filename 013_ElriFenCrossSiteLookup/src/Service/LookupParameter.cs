/*
 * Groups the settings for one lookup query: site, web and list identifiers, the field to show,
 * optional filter fields and filter values, a filter view, flags for folders, duplicate removal,
 * view sorting and unmatched items, and an item limit. It is a plain holder with no logic.
 * Identifiers default to Guid.Empty, strings to empty, flags to false and ItemLimit to zero.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Navigation;

namespace ElriFen.CrossSiteLookup.Service
{
    public class LookupParameter
    {
        private Guid siteId = Guid.Empty;
        public Guid LookupSiteId
        {
            get { return siteId; }
            set { siteId = value; }
        }
        private Guid webId = Guid.Empty;
        public Guid LookupWebId
        {
            get { return webId; }
            set { webId = value; }
        }
        private Guid listId = Guid.Empty;
        public Guid LookupListId
        {
            get { return listId; }
            set { listId = value; }
        }
        private string lookupField = string.Empty;
        public string LookupField
        {
            get { return lookupField; }
            set { lookupField = value; }
        }

        /// <summary>
        /// Each key maps to a set of values, so a repeated value under one key is stored once.
        /// There is no setter, so callers add to this same dictionary.
        /// </summary>
        private Dictionary<string, HashSet<string>> lookupFilterValues = new Dictionary<string, HashSet<string>>();
        public Dictionary<string, HashSet<string>> LookupFilterValues
        {
            get
            {
                return lookupFilterValues;
            }
        }

        /// <summary>
        /// Like LookupFilterValues, this is exposed only by reference, and callers fill the list in
        /// place.
        /// </summary>
        private List<string> lookupFilterField = new List<string>();
        public List<string> LookupFilterField
        {
            get { return lookupFilterField; }
        }

        private Guid filterViewId = Guid.Empty;
        public Guid FilterViewId
        {
            get { return filterViewId; }
            set { filterViewId = value; }
        }

        private bool folderModel = false;
        public bool FolderModel
        {
            get { return folderModel; }
            set { folderModel = value; }
        }
        private bool removeDuplicarteItems = false;
        public bool RemoveDuplicateItems
        {
            get { return removeDuplicarteItems; }
            set { removeDuplicarteItems = value; }
        }
        private bool userViewSort = false;
        public bool UserViewSort
        {
            get { return userViewSort; }
            set { userViewSort = value; }
        }
        private bool showAllItemNoMatch = false;
        public bool ShowAllItemNoMatch
        {
            get { return showAllItemNoMatch; }
            set { showAllItemNoMatch = value; }
        }

        /// <summary>
        /// Unsigned, so a negative limit cannot be stored. It stays zero unless a caller sets it.
        /// </summary>
        private uint itemLimit;
        public uint ItemLimit
        {
            get { return itemLimit; }
            set { itemLimit = value; }
        }

    }
}
