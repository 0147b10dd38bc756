/*
 * Search result for one securable object and the permissions found on it for a principal.
 * PermissionLevels holds the raw entries. The first read of any of the three grouped properties
 * splits those entries into three groups: entries given directly to PrincipalId, entries given
 * through other user logins keyed by login name, and entries given through SharePoint groups keyed
 * by group title. The split is computed once and cached, so PermissionLevels must be set before
 * that first read, and later changes to it are not reflected.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule;
using ElriFen.PermissionTracking.SystemInterface.AccontModule;
using System.Web.UI;

namespace ElriFen.PermissionTracking.SystemInterface.SearchModule
{
	public class SearchAccountPermission
    {
        public Guid SiteId { get; set; }
        public Guid WebId { get; set; }
        public Guid ScopeId { get; set; }
        public string ServerUrl { get; set; }
        public SearchLevel DataType { get; set; }
        public int PrincipalId { get; set; }
        public string PrincipalName { get; set; }
        public string Title { get; set; }
        public Guid ListId { get; set; }
        public int ItemId { get; set; }
        public Guid ItemUniqueId { get; set; }
        public PermissionType PermissionType { get; set; }

        /// <summary>
        /// ScriptIgnore stops JavaScriptSerializer from writing this raw list. The three grouped
        /// properties are still serialized, and reading them runs the split.
        /// </summary>
        [ScriptIgnore]
        public IList<SearchPermissionLevel> PermissionLevels { get; set; }

        /// <summary>
        /// This flag is set only after a full pass over PermissionLevels. If the pass throws, the
        /// flag stays false and the next read rebuilds all three collections from scratch.
        /// </summary>
        private bool loadingPermissionLevelInfo;

        #region Loading searching data

        private IList<SearchPermissionLevel> directlyGivenPermissions;
        public IList<SearchPermissionLevel> DirectlyGivenPermissions
        {
            get
            {
                CategoryPermissionLevels();
                return directlyGivenPermissions;
            }
        }

        /// <summary>
        /// Keyed by LoginName. Each list keeps its entries in the order they have in
        /// PermissionLevels.
        /// </summary>
        private IDictionary<string, IList<SearchPermissionLevel>> domainGivenPermissions;
        public IDictionary<string, IList<SearchPermissionLevel>> DomainGivenPermissions
        {
            get
            {
                CategoryPermissionLevels();
                return domainGivenPermissions;
            }
        }

        private IDictionary<string, IList<SearchPermissionLevel>> sharepointGroupGivenPermissions;
        public IDictionary<string, IList<SearchPermissionLevel>> SharepointGroupGivenPermissions
        {
            get
            {
                CategoryPermissionLevels();
                return sharepointGroupGivenPermissions;
            }
        }

        /// <summary>
        /// Sorts each entry by GrantPermissionType, LoginName and PrincipalId. Example with
        /// PrincipalId 7: a User entry with an empty LoginName goes to the direct list, and so does
        /// a User entry with login a and PrincipalId 7. A User entry with login b and PrincipalId 3
        /// goes under key b in the domain map, and a non-User entry with GroupTitle Members goes
        /// under key Members in the group map.
        /// </summary>
        private void CategoryPermissionLevels()
        {
            if (!loadingPermissionLevelInfo)
            {
                this.directlyGivenPermissions = new List<SearchPermissionLevel>();
                this.domainGivenPermissions = new Dictionary<string, IList<SearchPermissionLevel>>();
                this.sharepointGroupGivenPermissions = new Dictionary<string, IList<SearchPermissionLevel>>();

                IList<SearchPermissionLevel> itemList;
                foreach (SearchPermissionLevel permissionLevel in this.PermissionLevels)
                {
                    if (permissionLevel.GrantPermissionType == GrantPermissionType.User)
                    {
                        // A User entry with no login name cannot be keyed, so it counts as direct
                        // whatever its PrincipalId.
                        if (String.IsNullOrEmpty(permissionLevel.LoginName))
                        {
                            this.directlyGivenPermissions.Add(permissionLevel);
                        }
                        else
                        {
                            if (permissionLevel.PrincipalId == PrincipalId)
                            {
                                this.directlyGivenPermissions.Add(permissionLevel);
                            }
                            else
                            {
                                // The first entry for a login creates that login's list, and later
                                // entries append to it, so duplicate logins gather under one key.
                                if (!this.domainGivenPermissions.ContainsKey(permissionLevel.LoginName))
                                {
                                    itemList = new List<SearchPermissionLevel>();
                                    this.domainGivenPermissions.Add(permissionLevel.LoginName, itemList);
                                }
                                else
                                {
                                    itemList = this.domainGivenPermissions[permissionLevel.LoginName];
                                }

                                itemList.Add(permissionLevel);
                            }
                        }
                    }
                    else
                    {
                        // Every non-User GrantPermissionType lands here. A null GroupTitle makes
                        // the dictionary lookup throw ArgumentNullException.
                        if (!this.sharepointGroupGivenPermissions.ContainsKey(permissionLevel.GroupTitle))
                        {
                            itemList = new List<SearchPermissionLevel>();
                            this.sharepointGroupGivenPermissions.Add(permissionLevel.GroupTitle, itemList);
                        }
                        else
                        {
                            itemList = this.sharepointGroupGivenPermissions[permissionLevel.GroupTitle];
                        }

                        itemList.Add(permissionLevel);
                    }
                }

                this.loadingPermissionLevelInfo = true;
            }
        }
        #endregion
    }
}
