/*
 * Wraps one ValidationContext and a permission part id, and gives the handlers checking that part
 * lazily computed values. These are the part itself, the current user's SharePoint and AD group
 * names, and the internal names of user fields listed in the part's include and exclude sections
 * for the related list or for an external list. Most values are computed on first read and kept
 * for the life of the context, so they reflect the state at that moment. Group lookups run inside
 * SecurityUtility.RunWithProcessIdentity and are skipped for system, local and forms users. A
 * configured field name that does not resolve is dropped, and a name containing a dot is retried
 * with the text before the first dot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using GarriRex.ActiveDirectory.Core;
using GarriRex.ActiveDirectory.Entity.Object;
using GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration.Claims;
using SecurityUtility = ElriFen.SharePoint.Security.SecurityUtility;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    internal class PartValidationContext
    {
        /// <summary>
        /// Supplies the user, related list, securable object, field pool and settings repository;
        /// RelateList, User, FieldPool and the other pass-through properties read it on every call.
        /// </summary>
        private ValidationContext ValidationContext { get; set; }

        private Guid PartId { get; set; }

        /// <summary>
        /// Null until PermissionPart is first read; if the repository returns null, the lookup is
        /// repeated on every later read.
        /// </summary>
        private PermissionPart permissionPart = null;

        public PermissionPart PermissionPart
        {
            get
            {
                if (permissionPart == null)
                {
                    permissionPart = ValidationContext.ColumnPermissionSettingRepository.FindPermissionPart(PartId);
                }

                return permissionPart;
            }
        }


        /// <summary>
        /// Cached on first read even when left empty, so the group lookup runs at most once per
        /// context.
        /// </summary>
        private List<string> curentUserSharePointGroupNames = null;

        public List<string> CurentUserSharePointGroupNames
        {
            get
            {
                if (curentUserSharePointGroupNames == null)
                {
                    // The list is stored before the user checks so that the empty result for
                    // system, local or forms users is cached too.
                    curentUserSharePointGroupNames = new List<string>();
                    // These checks read User.LoginName and User.Sid, so reading this property
                    // needs a non-null User.
                    if (!IsSystemAccount && !IsLocalUser && !IsFormUser)
                    {
                        SecurityUtility.RunWithProcessIdentity(delegate
                        {
                            // GetGroupNames runs its own AD query through GetUserADGroups,
                            // separate from the CurentUserADGroupNames cache, so reading both
                            // properties queries the directory twice.
                            curentUserSharePointGroupNames.AddRange(GetGroupNames(User));
                        });
                    }
                    
                }

                return curentUserSharePointGroupNames;
            }
        }

        private List<string> curentUserADGroupNames = null;

        public List<string> CurentUserADGroupNames
        {
            get
            {
                if(curentUserADGroupNames == null)
                {
                    // As with the SharePoint group list, the empty list is stored first so the
                    // skipped case is cached.
                    curentUserADGroupNames = new List<string>();

                    if (!IsSystemAccount && !IsLocalUser && !IsFormUser)
                    {
                        SecurityUtility.RunWithProcessIdentity(delegate
                        {
                            // Entries have the form domain\group, as built by GetUserADGroups.
                            curentUserADGroupNames.AddRange(GetUserADGroups(User));
                        });
                    }
                }

                return curentUserADGroupNames;
            }
        }

        /// <summary>
        /// Holds the non-lookup user fields from the exclude section's current-list fields; this
        /// property and the lookup variant filter one shared list on IsLookup, so each resolved
        /// field appears in exactly one of them.
        /// </summary>
        private List<string> currentListExcludeUserFiledInternalNames = null;
        public List<string> CurrentListExcludeUserFiledInternalNames
        {
            get
            {
                if (currentListExcludeUserFiledInternalNames == null)
                {
                    currentListExcludeUserFiledInternalNames =
                        GetExcludeCurrentListFieldInternalNames().Where(
                            fieldInternalName => !fieldInternalName.IsLookup).Select(
                                fieldInternalName => fieldInternalName.InternalName).ToList();
                }

                return currentListExcludeUserFiledInternalNames;
            }
        }

        private List<string> currentListExcludeLookupUserFiledInternalNames = null;
        public List<string> CurrentListExcludeLookupUserFiledInternalNames
        {
            get
            {
                if (currentListExcludeLookupUserFiledInternalNames == null)
                {
                    currentListExcludeLookupUserFiledInternalNames =
                        GetExcludeCurrentListFieldInternalNames().Where(
                            fieldInternalName => fieldInternalName.IsLookup).Select(
                                fieldInternalName => fieldInternalName.InternalName).ToList();
                }

                return currentListExcludeLookupUserFiledInternalNames;
            }
        }

        private List<string> externalListExcludeUserFiledInternalNames = null;
        private Guid externalListExcludeListId = Guid.Empty;
        public List<string> GetExternalListExcludeUserFiledInternalNames(SPList list)
        {
            // The cache is kept for the last list passed, and a list with no matching section
            // leaves it null, so the next call searches again and null is returned.
            if (externalListExcludeUserFiledInternalNames == null || externalListExcludeListId != list.ID)
            {
                // The list id is recorded before searching, so a list with no section leaves null
                // paired with that id.
                externalListExcludeUserFiledInternalNames = null;
                externalListExcludeListId = list.ID;
                // SingleOrDefault gives null when no section names this list and throws when more
                // than one section does.
                UserFieldsSection userFieldsSection =
                    PermissionPart.ExcludeUserSection.ExternalListsUserFieldsSection.Where(
                            externalListUserField => externalListUserField.ListId == list.ID).Select(
                                externalListUserField => externalListUserField.ExternalListUserSection).
                        SingleOrDefault();

                if (userFieldsSection != null)
                {
                    // A matching section always yields a list, empty if none of its names resolve,
                    // and that list is reused for the same list id.
                    externalListExcludeUserFiledInternalNames = new List<string>();
                    foreach (string fieldName in userFieldsSection.FieldNames)
                    {
                        SPField field = null;
                        try
                        {
                            // The string indexer of the field collection throws ArgumentException
                            // when no field matches the name.
                            field = list.Fields[fieldName];
                        }
                        catch (ArgumentException)
                        {
                            //加上'.':ListName.FieldName刚打开列表时的一种特殊情况字段名称
                            if (fieldName.IndexOf('.') != -1)
                            {
                                //修正从用户字段的Look字段过滤条件, try and catch是因为用户字段一定还在,只是作为附加值的字段某些情况下如果
                                //对应的类型不符合时字段可能自动删除,所以此处不能因为catch些异常
                                try
                                {
                                    // Falls back to the text before the first dot, so
                                    // 'Owner.Title' resolves 'Owner'; any failure here leaves
                                    // field null.
                                    field = list.Fields[fieldName.Substring(0, fieldName.IndexOf('.'))];
                                }
                                catch
                                {
                                }
                            }
                        }

                        // Names that resolve to no field are dropped without error.
                        if (field != null)
                        {
                            externalListExcludeUserFiledInternalNames.Add(field.InternalName);
                        }
                    }
                }
            }

            return externalListExcludeUserFiledInternalNames;
        }

        private List<string> currentListIncludeUserFiledInternalNames = null;
        /// <summary>
        /// Same split as the exclude pair, but over the include section's current-list fields.
        /// </summary>
        public List<string> CurrentListIncludeUserFiledInternalNames
        {
            get
            {
                if (currentListIncludeUserFiledInternalNames == null)
                {
                    currentListIncludeUserFiledInternalNames =
                        GetIncludeCurrentListFieldInternalNames().Where(
                            fieldInternalName => !fieldInternalName.IsLookup).Select(
                                fieldInternalName => fieldInternalName.InternalName).ToList();
                }

                return currentListIncludeUserFiledInternalNames;
            }
        }

        private List<string> currentListIncludeLookupUserFiledInternalNames = null;
        public List<string> CurrentListIncludeLookupUserFiledInternalNames
        {
            get
            {
                if (currentListIncludeLookupUserFiledInternalNames == null)
                {
                    currentListIncludeLookupUserFiledInternalNames =
                        GetIncludeCurrentListFieldInternalNames().Where(
                            fieldInternalName => fieldInternalName.IsLookup).Select(
                                fieldInternalName => fieldInternalName.InternalName).ToList();
                }

                return currentListIncludeLookupUserFiledInternalNames;
            }
        }

        private List<string> externalListIncludeUserFiledInternalNames = null;
        private Guid externalListIncludeListId = Guid.Empty;
        /// <summary>
        /// Same caching rule as the exclude version: the answer is kept for the last list passed,
        /// and null means no section is set up for that list.
        /// </summary>
        public List<string> GetExternalListIncludeUserFiledInternalNames(SPList list)
        {
            if (externalListIncludeUserFiledInternalNames == null || externalListIncludeListId != list.ID)
            {
                externalListIncludeUserFiledInternalNames = null;
                externalListIncludeListId = list.ID;
                // Same SingleOrDefault rule: null for no matching section, an exception for more
                // than one.
                UserFieldsSection userFieldsSection =
                    PermissionPart.IncludeUserSection.ExternalListsUserFieldsSection.Where(
                            externalListUserField => externalListUserField.ListId == list.ID).Select(
                                externalListUserField => externalListUserField.ExternalListUserSection).
                        SingleOrDefault();

                if (userFieldsSection != null)
                {
                    externalListIncludeUserFiledInternalNames = new List<string>();
                    foreach (string fieldName in userFieldsSection.FieldNames)
                    {
                        SPField field = null;
                        try
                        {
                            // Resolution mirrors the exclude version, including the retry with the
                            // name before the first dot.
                            field = list.Fields[fieldName];
                        }
                        catch (ArgumentException)
                        {
                            //加上'.':ListName.FieldName刚打开列表时的一种特殊情况字段名称
                            if (fieldName.IndexOf('.') != -1)
                            {
                                //修正从用户字段的Look字段过滤条件, try and catch不能因为catch些异常
                                try
                                {
                                    field = list.Fields[fieldName.Substring(0, fieldName.IndexOf('.'))];
                                }
                                catch
                                {
                                }
                            }
                        }

                        if (field != null)
                        {
                            externalListIncludeUserFiledInternalNames.Add(field.InternalName);
                        }
                    }
                }
            }

            return externalListIncludeUserFiledInternalNames;
        }

        public SPList RelateList
        {
            get
            {
                return ValidationContext.RelateList;
            }
        }

        public SPListItem RelateListItem
        {
            get
            {
                // Null when the securable object is not an SPListItem.
                return ValidationContext.SecurableObject as SPListItem;
            }
        }

        public Guid RelateListItemUniqueId
        {
            get
            {
                // Stays Guid.Empty when there is no list item or its "UniqueId" value is null; the
                // indexer is checked first so UniqueId is read only when a value exists.
                Guid id = Guid.Empty;
                if (RelateListItem != null && RelateListItem["UniqueId"] != null)
                {
                    id = RelateListItem.UniqueId;
                }
                return id;
            }
        }

        public SecurableObjectType SecurableObjectType
        {
            get
            {
                return ValidationContext.SecurableObjectType;
            }
        }

        public SPUser User
        {
            get
            {
                return ValidationContext.User;
            }
        }

        /// <summary>
        /// Nullable so that "not yet computed" differs from false; isLocalUser, isFormUser and
        /// isAssignedField use the same pattern.
        /// </summary>
        private bool? isSystemAccount = null;

        public bool IsSystemAccount
        {
            get
            {
                if (isSystemAccount == null)
                {
                    // True for the fixed system login name or for the SID S-1-0-0; the SID
                    // comparison is skipped when Sid is null or empty.
                    isSystemAccount = User.LoginName == "SHAREPOINT\\system" || (!string.IsNullOrEmpty(User.Sid) && User.Sid == "S-1-0-0");
                }

                return (bool)isSystemAccount;
            }
        }

        private bool? isLocalUser = null;

        public bool IsLocalUser
        {
            get
            {
                if (isLocalUser == null)
                {
                    // Drops everything up to the first '|'; with no '|', IndexOf gives -1 and the
                    // whole name is kept. Example: 'x|PC1\bob' becomes 'PC1\bob', and its first
                    // segment 'PC1' is compared with the machine's host name, ignoring case.
                    string loginName = User.LoginName.Substring(User.LoginName.IndexOf('|') + 1);
                    string[] loginNameSegment = loginName.Split('\\');
                    if (loginNameSegment.Length > 0)
                    {
                        isLocalUser = loginNameSegment[0].Equals(Dns.GetHostName(), StringComparison.CurrentCultureIgnoreCase);
                    }
                    else
                    {
                        isLocalUser = false;
                    }
                }

                return (bool)isLocalUser;
            }
        }

        private bool? isFormUser = null;

        public bool IsFormUser
        {
            get
            {
                if (isFormUser == null)
                {
                    // Example: 'i:0#.f|store|bob' has the prefix 'i:0#.f', which ends in '.f', so
                    // it counts as a forms user; a login name without '|' is never one.
                    if (User.LoginName.IndexOf('|') != -1)
                    {
                        isFormUser = User.LoginName.Split('|')[0].EndsWith(".f");
                    }
                    else
                    {
                        isFormUser = false;
                    }
                }

                return (bool)isFormUser;
            }
        }

        private bool? isAssignedField;

        public bool IsAssignedField
        {
            get
            {
                if (isAssignedField == null)
                {
                    // Fixed at first read, so fields added to FieldPool afterwards do not change
                    // the answer.
                    isAssignedField = ValidationContext.FieldPool.Count != 0;
                }

                return (bool)isAssignedField;
            }
        }

        public Dictionary<string, SPField> FieldPool
        {
            get
            {
                return ValidationContext.FieldPool;
            }
        }

        /// <summary>
        /// Only stores its arguments; the part and every cached list are loaded lazily on first
        /// read.
        /// </summary>
        public PartValidationContext(ValidationContext validationContext, Guid partId)
        {
            ValidationContext = validationContext;
            PartId = partId;
        }

        /// <summary>
        /// Each list is resolved against RelateList once, then shared by the matching lookup and
        /// non-lookup properties.
        /// </summary>
        private List<FieldInternalName> excludeCurrentListFieldInternalNames = null;
        private List<FieldInternalName> includeCurrentListFieldInternalNames = null;
        private List<FieldInternalName> GetExcludeCurrentListFieldInternalNames()
        {
            if (excludeCurrentListFieldInternalNames == null)
            {
                excludeCurrentListFieldInternalNames =
                    GetCurrentListFieldInternalNames(PermissionPart.ExcludeUserSection.CurrentListUserFieldsSection.FieldNames);
            }

            return excludeCurrentListFieldInternalNames;
        }

        private List<FieldInternalName> GetIncludeCurrentListFieldInternalNames()
        {
            if (includeCurrentListFieldInternalNames == null)
            {
                includeCurrentListFieldInternalNames =
                    GetCurrentListFieldInternalNames(PermissionPart.IncludeUserSection.CurrentListUserFieldsSection.FieldNames);
            }

            return includeCurrentListFieldInternalNames;
        }

        /// <summary>
        /// Resolves each configured name to a field of RelateList and records its internal name and
        /// whether its type is Lookup. Output keeps the configured order, and unresolved names are
        /// skipped.
        /// </summary>
        private List<FieldInternalName> GetCurrentListFieldInternalNames(List<string> fieldNames)
        {
            List<FieldInternalName> excludeFieldInternalNames = new List<FieldInternalName>();
            foreach (string fileName in fieldNames)
            {
                SPField field = null;
                try
                {
                    field = RelateList.Fields[fileName];
                }
                catch (ArgumentException)
                {
                    //加上'.':ListName.FieldName刚打开列表时的一种特殊情况字段名称
                    if (fileName.IndexOf('.') != -1)
                    {
                        //修正从用户字段的Look字段过滤条件, try and catch不能因为catch些异常
                        try
                        {
                            // Same retry as the external-list methods, using the name before the
                            // first dot; a second failure is ignored.
                            field = RelateList.Fields[fileName.Substring(0, fileName.IndexOf('.'))];
                        }
                        catch
                        {
                        }
                    }
                }

                if (field != null)
                {
                    excludeFieldInternalNames.Add(new FieldInternalName
                    {
                        InternalName = field.InternalName,
                        IsLookup = field.Type == SPFieldType.Lookup
                    });
                }
            }

            return excludeFieldInternalNames;
        }

        /// <summary>
        /// Collects the user's direct SharePoint groups, then the SharePoint groups of each AD
        /// group the user belongs to. Duplicates are kept, so a group reached both ways appears
        /// twice.
        /// </summary>
        private IList<string> GetGroupNames(SPUser user)
        {
            var groupNames = new List<string>();

            var userDirectlyGroupNames = user.Groups.Cast<SPGroup>().Select(userDirectlyGroup => userDirectlyGroup.Name).ToList();
            groupNames.AddRange(userDirectlyGroupNames);

            foreach (var userADGroup in GetUserADGroups(user))
            {
                SPUser userADGroupInfo = null;
                try
                {
                    // The AD group is looked up among the web's known users first; if that throws,
                    // it is resolved with EnsureUser, and when both fail the group adds nothing.
                    userADGroupInfo = RelateList.ParentWeb.AllUsers[userADGroup];
                }
                catch
                {
                    try
                    {
                        userADGroupInfo = RelateList.ParentWeb.EnsureUser(userADGroup);
                    }
                    catch (Exception)
                    {
                    }
                }

                if (userADGroupInfo != null)
                {
                    var userADGroupSPGroupNames = userADGroupInfo.Groups.Cast<SPGroup>().Select(userDirectlyGroup => userDirectlyGroup.Name).ToList();
                    groupNames.AddRange(userADGroupSPGroupNames);
                }
            }
 
            return groupNames;
        }

        /// <summary>
        /// Finds the user's AD groups by SID and returns them as domain\groupName. Example: a login
        /// identifier 'DOM\bob' gives domain 'DOM', and a group named 'Staff' is returned as
        /// 'DOM\Staff'.
        /// </summary>
        private List<string> GetUserADGroups(SPUser currentUser)
        {
            var userADGroupNames = new List<string>();

            var claimProvider = SPClaimProviderManager.Local;

            string sid = GetSid(currentUser);
            // The SID becomes a claim and then a login identifier, used only to get the domain
            // name before the first backslash; with no backslash the whole identifier is used.
            var claim = claimProvider.ConvertIdentifierToClaim(sid, (SPIdentifierTypes)3);
            string loginName = claimProvider.ConvertClaimToIdentifier(claim.ToEncodedString());

            string domainName =
                loginName.Split(new[] { '\\' })[0];
            var adOperator = new ADOperator(domainName);

            // The user and group objects are disposed by the using blocks. A SID with no AD user
            // gives an empty list, and group SIDs with no match are skipped.
            using (var user = UserObject.FindOneBySid(
                adOperator,
                sid))
            {
                if (user != null)
                {
                    foreach (string groupSid in user.GroupSids)
                    {
                        using (var group = GroupObject.FindOneBySid(
                            adOperator,
                            groupSid))
                        {
                            if (group != null)
                            {
                                userADGroupNames.Add(string.Format("{0}\\{1}", domainName, group.Name));
                            }
                        }
                    }
                }
            }

            return userADGroupNames;
        }

        /// <summary>
        /// Prefers User.Sid. Otherwise it builds a string from the binary id, one char per byte,
        /// and keeps the text after '.w|' when that marker is present, or the whole string when it
        /// is not. Returns an empty string when neither source exists.
        /// </summary>
        private string GetSid(SPUser user)
        {
            string sid = string.Empty;
            if (string.IsNullOrEmpty(user.Sid))
            {
                if (user.GetBinaryId() != null)
                {
                    var sb = new StringBuilder();
                    foreach (byte identifierByte in user.GetBinaryId())
                    {
                        sb.Append((char)identifierByte);
                    }

                    string identifierString =
                        sb.ToString();

                    var startLoc =
                        identifierString.IndexOf(".w|");
                    if (startLoc >= 0)
                    {
                        sid = identifierString.Substring(startLoc + 3);
                    }
                    else
                    {
                        sid = identifierString;
                    }
                }
            }
            else
            {
                sid = user.Sid;
            }

            return sid;
        }

        /// <summary>
        /// Connection settings for the AD lookups: only the domain name is set, and the login name
        /// and password are empty strings.
        /// </summary>
        private class ADOperator : IADOperator
        {
            private string DomainName { get; set; }

            public ADOperator(string domainName)
            {
                DomainName = domainName;
            }

            public ADOperatorInfo GetOperatorInfo()
            {
                return new ADOperatorInfo
                {
                    OperateDomainName = DomainName,
                    Password = string.Empty,
                    UserLoginName = string.Empty
                };
            }
        }
    }
}
