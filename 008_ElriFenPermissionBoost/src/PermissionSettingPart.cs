using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;


namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// Permission Setting Part
    /// </summary>
    public class PermissionSettingPart
    {
        private Guid id = Guid.Empty;
        private string name = string.Empty;
        private bool enabled = true;
        private bool lastEnabled = true;
        /// <summary>
        /// setting type
        /// </summary>
        private PermissionSettingType partType = PermissionSettingType.ItemPermission;
        /// <summary>
        /// peoples whom will be setted permission
        /// </summary>
        private PeopleSelectionSetting includePeoples = new PeopleSelectionSetting();
        private bool enableExcludePeople;
        /// <summary>
        /// peoples whom will not be setted permissions
        /// </summary>
        private PeopleSelectionSetting excludePeoples = new PeopleSelectionSetting();
        /// <summary>
        /// permission setting
        /// </summary>
        private PermissionGrantSetting permissionGrantSetting = new PermissionGrantSetting();
        /// <summary>
        /// determine whether the current user is  in the scope defined by the peoples
        /// </summary>
        private Dictionary<string, bool> ContainUserBuffer = new Dictionary<string, bool>();
        private PermissionBatchType permissionBatchType;
        private Dictionary<string, bool> ContainUserOnlyByPeoplesBuffer = new Dictionary<string, bool>();
        public PermissionSettingPart()
        {

        }
        public PermissionSettingPart(Guid partId, PermissionSettingType permissionPartType)
        {
            this.id = partId;
            this.partType = permissionPartType;
        }
        /// <summary>
        /// Part Id
        /// </summary>
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Part Name
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Part status
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        /// <summary>
        /// Last Status
        /// </summary>
        public bool LastEnabled
        {
            get { return lastEnabled; }
            set { lastEnabled = value; }
        }
        /// <summary>
        /// setting part type
        /// </summary>
        public PermissionSettingType PartType
        {
            get { return partType; }
            set { partType = value; }
        }
        /// <summary>
        /// peoples whom will be setted permission
        /// </summary>
        public PeopleSelectionSetting IncludePeoples
        {
            get { return includePeoples; }
            set { includePeoples = value; }
        }
        /// <summary>
        /// Enable Exclude Peoples
        /// </summary>
        public bool EnableExcludePeople
        {
            get { return enableExcludePeople; }
            set { enableExcludePeople = value; }
        }
        /// <summary>
        /// peoples whom will not be setted permissions
        /// </summary>
        public PeopleSelectionSetting ExcludePeoples
        {
            get { return excludePeoples; }
            set { excludePeoples = value; }
        }
        /// <summary>
        /// permission setting
        /// </summary>
        public PermissionGrantSetting PermissionGrantSetting
        {
            get { return permissionGrantSetting; }
            set { permissionGrantSetting = value; }
        }
        /// <summary>
        /// Permission Batch Type
        /// </summary>
        public PermissionBatchType PermissionBatchType
        {
            get { return permissionBatchType; }
            set { permissionBatchType = value; }
        }
        /// <summary>
        /// get people(SPUser and SPGroup) object whom will be setted permission
        /// </summary>
        /// <param name="list">list object</param>
        /// <param name="item">item object</param>
        /// <returns>people list</returns>
        internal List<SPPrincipal> GetIncludeMembers(SPList list, SPListItem item)
        {
            List<SPPrincipal> includeMembers = new List<SPPrincipal>();

            // A part type not in this switch gives an empty list.
            switch (PartType)
            {
                case PermissionSettingType.ItemPermission:
                    includeMembers.AddRange(GetIncludeMembersForItemPermission(item));
                    break;
                case PermissionSettingType.FormPermission:
                    includeMembers.AddRange(GetIncludeMembersForFormPermission(item));
                    break;
                case PermissionSettingType.ViewPermission:
                    includeMembers.AddRange(GetIncludeMembersForViewPermission(list));
                    break;
            }
            return includeMembers;         
        }
        /// <summary>
        /// get people list(SPUser and SPGroup) object whom will not be setted permission
        /// </summary>
        /// <param name="list">list object</param>
        /// <param name="item">item object</param>
        /// <returns>people list</returns>
        internal List<SPPrincipal> GetExcludeMembers(SPList list, SPListItem item)
        {
            List<SPPrincipal> excludeMembers = new List<SPPrincipal>();
            // Only form and view parts have exclude members; an item permission part always
            // returns an empty list, even with exclusion on.
            if (EnableExcludePeople)
            {
                switch (PartType)
                {
                    case PermissionSettingType.FormPermission:
                        excludeMembers.AddRange(GetExcludeMembersForFormPermission(item));
                        break;
                    case PermissionSettingType.ViewPermission:
                        excludeMembers.AddRange(GetExcludeMembersForViewPermission(list));
                        break;
                }       
            }

            return excludeMembers;
        }
        /// <summary>
        /// determine whether user is contained in this permission part
        /// </summary>
        /// <param name="list">list</param>
        /// <param name="item">item</param>
        /// <param name="user">user</param>
        /// <returns></returns>
        internal bool ContainUser(SPList list, SPListItem item, SPUser user)
        {
            // ContainUser results are cached per part instance for its whole lifetime, keyed by
            // list, item and user ids; a later change to the people settings or to item fields is
            // not seen for a key already cached.
            bool isContainUser = false;

            #region Use buffer to adopt the performance
            // The web part of the key is always empty here, so two lists with the same id in
            // different webs would share an entry; item null gives the empty guid and user null
            // gives "-1".
            string bufferKey = GetBufferKey(null, list, item, user);
            if (ContainUserBuffer.ContainsKey(bufferKey))
            {
                isContainUser = ContainUserBuffer[bufferKey];
            }
            else
            {
                // The check runs elevated so people and group lookups work whatever rights the
                // current user has; the result is written into the cache inside the delegate, so a
                // lookup that throws caches nothing.
                SecurityUtility.CodeToRunElevatedWithList entityToRun = delegate(SPList delegateList)
                {
                    isContainUser = InnerContainUser(delegateList, item, user);

                    ContainUserBuffer[bufferKey] = isContainUser;
                };
                SecurityUtility.RunWithElevatedPrivileges(list, entityToRun);
            }
            # endregion
            return isContainUser; 
        }
        /// <summary>
        /// determine whether the specified formtype contains the field
        /// </summary>
        /// <param name="fieldName">field name</param>
        /// <param name="formType">formtype</param>
        /// <returns></returns>
        internal bool ContainField(string fieldName, FormType formType)
        {
            bool containField = false;
            if (PartType == PermissionSettingType.FormPermission)
            {
                // Stops at the first unit that covers the form type and lists the field; units
                // that don't cover the form type are skipped.
                foreach (PermissionGrantUnit permissionGrantUnit in this.PermissionGrantSetting.PermissionGrantUnits)
                {
                    if (!containField)
                    {
                        if (permissionGrantUnit.FormPermission.ContainFormType(formType))
                        {
                            containField = permissionGrantUnit.FormPermission.ContainField(fieldName, formType);
                        }
                    }
                }
            }
            else
            {
                containField = false;
            }
            return containField;
        }
        /// <summary>
        /// determine whether any formtype contains the field
        /// </summary>
        /// <param name="fieldName">field name</param>
        /// <returns></returns>
        internal bool ContainField(string fieldName)
        {
            bool containField = false;
            foreach (PermissionGrantUnit permissionGrantUnit in this.PermissionGrantSetting.PermissionGrantUnits)
            {
                if (!containField)
                {
                    containField = permissionGrantUnit.FormPermission.ContainField(fieldName);
                }
            }
            return containField;
        }
        /// <summary>
        /// determinee whether the view is in the scope defined by views
        /// </summary>
        /// <param name="viewName">view name</param>
        /// <returns>
        /// <para>true: the view is in the scope</para>
        /// <para>false: the view is not in the scope</para>
        /// </returns>
        internal bool ContainView(string viewName)
        {
            bool containView = false;
            if (PartType == PermissionSettingType.ViewPermission)
            {
                containView = this.PermissionGrantSetting.ContainView(viewName);
            }
            else
            {
                containView = false;
            }
            return containView;
        }
        /// <summary>
        /// determine whether user can see this view
        /// </summary>
        /// <param name="list">list</param>
        /// <param name="viewName">view name</param>
        /// <param name="user">user</param>
        /// <param name="defaultViewPermissionType">DefaultViewPermissionType</param>
        /// <returns>
        /// <para>true: can see</para>
        /// <para>false: can not see</para>
        /// </returns>
        internal bool UserCanSeeView(SPList list, string viewName, SPUser user, DefaultViewPermissionType defaultViewPermissionType)
        {
            // A user outside this part gets the default: visible only when the default type is
            // Visible.
            bool canSeeView = (defaultViewPermissionType == DefaultViewPermissionType.Visible);
            if (ContainUser(list, null, user))
            {
                canSeeView = PermissionGrantSetting.ViewPermissionSetting.ViewCanBeDisplayed(viewName, defaultViewPermissionType);
            }
            return canSeeView;
        }
        /// <summary>
        /// determine whether user can edit this view in datasheet
        /// </summary>
        /// <param name="list">list</param>
        /// <param name="viewName">view name</param>
        /// <param name="user">user</param>
        /// <returns>
        /// <para>true: can edit</para>
        /// <para>false: can not edit</para>
        /// </returns>
        internal bool CanEditIndataSheetView(SPList list, string viewName, SPUser user)
        {
            // Datasheet editing is allowed unless the user is in this part and the view setting
            // forbids it.
            bool canEditIndataSheetView = true;
            if (ContainUser(list, null, user))
            {
                canEditIndataSheetView = PermissionGrantSetting.ViewPermissionSetting.CanBeEditInDataSheetView(viewName);
            }
            return canEditIndataSheetView;
        }
        /// <summary>
        /// determine whether user can edit this view
        /// </summary>
        /// <param name="list">list</param>
        /// <param name="viewName">view name</param>
        /// <param name="user">user</param>
        /// <returns>
        /// <para>true: can edit</para>
        /// <para>false: can not edit</para>
        /// </returns>
        internal bool UserCanEditView(SPList list, string viewName, SPUser user,DefaultViewPermissionType defaultViewPermissionType)
        {
            bool canEditView = (defaultViewPermissionType == DefaultViewPermissionType.Visible);
            if (ContainUser(list, null, user))
            {
                canEditView = PermissionGrantSetting.ViewPermissionSetting.ViewCanBeEdited(viewName, defaultViewPermissionType);
            }
            return canEditView;
        }
        /// <summary>
        /// determine whether the control is hidden in this view of the list 
        /// </summary>
        /// <param name="control"></param>
        /// <param name="list"></param>
        /// <param name="user"></param>
        /// <param name="viewName"></param>
        /// <returns></returns>
        internal bool IsHiddenControl(System.Web.UI.Control control, SPList list, SPUser user,string viewName)
        {
            bool isHiddenContrl = false;
            if (ContainUser(list, null, user))
            {
                isHiddenContrl = PermissionGrantSetting.ViewPermissionSetting.IsHiddenControl(control, viewName);
            }
            else
            {
                isHiddenContrl = false;
            }
            return isHiddenContrl;
        }

        /// <summary>
        /// determine whether the item can be setted permission
        /// </summary>
        /// <param name="item"></param>
        /// <returns>
        /// <para>true: can</para>
        /// <para>false: can not</para>
        /// </returns>
        internal bool CanSetItemPermission(SPListItem item)
        {
            bool canSetItemPermission = false;
            if (PartType == PermissionSettingType.ItemPermission)
            {
                foreach (PermissionGrantUnit permissionGrantUnit in this.PermissionGrantSetting.PermissionGrantUnits)
                {
                    // True as soon as one unit's condition holds for the item; a unit without a
                    // condition always holds.
                    bool checkCondition =  permissionGrantUnit.CheckCondition(item);
                    if (checkCondition)
                    {
                        canSetItemPermission = true;
                        break;
                    }
                }
            }
            else
            {
                canSetItemPermission = false;
            }
            return canSetItemPermission;
        }
        /// <summary>
        /// ensure the user which only in the SPUser format is in the site
        /// </summary>
        /// <param name="web"></param>
        internal void EnsureUser(SPWeb web)
        {
            IncludePeoples.EnsureUser(web);
            ExcludePeoples.EnsureUser(web);
        }
        /// <summary>
        /// determine whether the field can be edited when editForm
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns>
        /// <para>true: can not be editted</para>
        /// <para>false: can be editted</para>
        /// </returns>
        internal bool ContainEditFormReadOnlyField(string fieldName)
        {
            bool setEditFormReadOnly = false;
            // A disabled form part never makes a field read-only.
            if (PartType == PermissionSettingType.FormPermission && Enabled)
            {
                setEditFormReadOnly = this.PermissionGrantSetting.ContainEditFormReadOnlyField(fieldName);
            }
            return setEditFormReadOnly;
        }
        /// <summary>
        /// determine whether the field  can be viewed
        /// </summary>
        /// <param name="item"></param>
        /// <param name="fieldName"></param>
        /// <param name="user"></param>
        /// <param name="formType"></param>
        /// <returns></returns>
        internal bool CanReadField(SPListItem item, String fieldName, SPUser user, FormType formType)
        {

            bool canShow = true;
            if (ContainUser(item.ParentList, item, user))
            {
                foreach (PermissionGrantUnit permissionGrantUnit in this.PermissionGrantSetting.PermissionGrantUnits)
                {
                    if (permissionGrantUnit.FormPermission.ContainFormType(formType))
                    {
                        if (permissionGrantUnit.CheckCondition(item))
                        {
                            // Once one matching unit hides the field, later units are not checked,
                            // so the field stays hidden; with no matching unit the field is shown.
                            if (!canShow) break;
                            canShow = permissionGrantUnit.FormPermission.CanReadField(fieldName, formType);
                        }
                    }
                }
 
            }
            else
            {
                canShow = true;
            }
            return canShow;
        }
        /// <summary>
        /// determine whether the field  can be edited
        /// </summary>
        /// <param name="item"></param>
        /// <param name="fieldName"></param>
        /// <param name="user"></param>
        /// <param name="formType"></param>
        /// <returns></returns>
        internal bool CanEditField(SPListItem item, String fieldName, SPUser user, FormType formType)
        {
            bool canEdit = true;
            // A part that is not a form part always gives false here, whereas CanReadField gives
            // true; a form part whose users don't include the user gives true.
            if (PartType == PermissionSettingType.FormPermission)
            {
                if (ContainUser(item.ParentList, item, user))
                {
                    foreach (PermissionGrantUnit permissionGrantUnit in this.PermissionGrantSetting.PermissionGrantUnits)
                    {
                        if (permissionGrantUnit.FormPermission.ContainFormType(formType))
                        {
                            if (permissionGrantUnit.CheckCondition(item))
                            {
                                // Same as reading: the first matching unit that forbids editing
                                // decides, and later units cannot allow it again.
                                if (!canEdit) break;
                                canEdit = permissionGrantUnit.FormPermission.CanEditField(fieldName, formType);
                            }
                        }
                    }
                }
            }
            else
            {
                canEdit = false;  
            }
            return canEdit;
        }
        /// <summary>
        /// determine whether the field can be viewed in the view
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="currentUser"></param>
        /// <param name="web"></param>
        /// <returns></returns>
        internal bool CanReadFieldInView(String fieldName, SPUser currentUser, SPWeb web)
        {

            bool canShowInView = true;
            if (ContainUserOnlyByPeoples(currentUser, web))
            {
                foreach (PermissionGrantUnit permissionGrantUnit in this.PermissionGrantSetting.PermissionGrantUnits)
                {
                    // Every unit is checked whatever its form type or condition, since no item is
                    // at hand; the first unit that forbids reading ends the loop.
                    canShowInView = permissionGrantUnit.FormPermission.CanReadField(fieldName);
                    if (!canShowInView) break;
                }
            }
            else
            {
                canShowInView = true;
            }
            return canShowInView;
        }
        /// <summary>
        /// determine whether the field can be edited in the view
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="currentUser"></param>
        /// <param name="web"></param>
        /// <returns></returns>
        internal bool CanEditFieldInView(String fieldName, SPUser currentUser, SPWeb web)
        {
            bool canShowInView = true;
            if (ContainUserOnlyByPeoples(currentUser, web))
            {
                foreach (PermissionGrantUnit permissionGrantUnit in this.PermissionGrantSetting.PermissionGrantUnits)
                {
                    canShowInView = permissionGrantUnit.FormPermission.CanEditField(fieldName);
                    if (!canShowInView) break;
                }
            }
            else
            {
                canShowInView = true;
            }
            return canShowInView;
        }
        /// <summary>
        /// set enabled at once time
        /// </summary>
        /// <param name="enabled">enabled</param>
        internal void SetPermanentEnable(bool enabled)
        {
            this.enabled = enabled;
            this.lastEnabled = enabled;
        }
        /// <summary>
        /// set enabled temporarily
        /// </summary>
        /// <param name="enabled">enabled</param>
        internal void SetTemporalEnable(bool enabled)
        {
            // Turning back on restores lastEnabled instead of forcing true, so a part that was
            // permanently disabled stays disabled after a temporary disable and enable.
            if (enabled)//true
            {
                this.enabled = this.lastEnabled;
            }
            else//false
            {
                this.enabled = enabled;
            }
        }
        /// <summary>
        /// assign item permission for the permission batch
        /// </summary>
        /// <param name="item">item</param>
        internal void AssignItemPermissionForPermissionBatch(SPListItem item)
        {
            List<SPPrincipal> includePeoplesForItemPermission = GetIncludeMembersForItemPermission(item);
            // Condition results are cached by condition text for this item, so each distinct
            // condition is evaluated once for all members; units with the same text share a
            // result.
            Dictionary<string,bool> conditionDict = new Dictionary<string,bool>();

            foreach (SPPrincipal member in includePeoplesForItemPermission)
            {
                foreach (PermissionGrantUnit permissionGrantUnit in this.PermissionGrantSetting.PermissionGrantUnits)
                {
                    try
                    {
                        // A unit with no condition always applies, and its empty condition text is
                        // never looked up in the cache.
                        bool checkCondition = !permissionGrantUnit.EnableCondition;
                        if (!checkCondition)
                        {
                            if (conditionDict.ContainsKey(permissionGrantUnit.Condition))
                            {

                                checkCondition = conditionDict[permissionGrantUnit.Condition];
                            }
                            else
                            {
                                checkCondition = permissionGrantUnit.CheckCondition(item);
                                conditionDict[permissionGrantUnit.Condition] = checkCondition;
                            }
                        }
                        if (checkCondition)
                        {
                            // The batch type decides whether the roles are removed from or added
                            // to each member; an error for one member and unit is swallowed so the
                            // others still run.
                            if (this.permissionBatchType == PermissionBatchType.RemovePermission)
                            {
                                PermissionUtility.RemoveItemPermission(item, member, permissionGrantUnit.ItemPermissionRoleNames);

                            }
                            else
                            {
                                PermissionUtility.AddItemPermission(item, member, permissionGrantUnit.ItemPermissionRoleNames);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        
                    }
                }
            }
        }
        /// <summary>
        /// assign item permission
        /// </summary>
        /// <param name="item"></param>
        internal void AssignPermissionToItem(SPListItem item)
        {
            //get peoples whom will be setted permission
            List<SPPrincipal> includeMembers = GetIncludeMembers(item.ParentList, item);
            foreach (PermissionGrantUnit permissionGrantUnit in this.PermissionGrantSetting.PermissionGrantUnits)
            {
                bool checkCondition = permissionGrantUnit.CheckCondition(item);
                if (checkCondition)
                {
                    permissionGrantUnit.AssignItemPermission(item, includeMembers);
                }
            }
        }
        /// <summary>
        /// get rolesassigners populated in all units
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        internal List<RoleAssigner> GetRoleAssigners(SPListItem item)
        {
            List<RoleAssigner> roleAssigners = new List<RoleAssigner>();
            List<SPPrincipal> includeMembers = GetIncludeMembers(item.ParentList, item);
            // The dictionary works as a set so that a principal returned by more than one source
            // gets only one assigner.
            Dictionary<SPPrincipal, String> includeMemberPool = new Dictionary<SPPrincipal, string>();
            List<SPRoleDefinition> roleDefinitions = PermissionGrantSetting.GetRoleDefinitionsForAllUnits(item);
            // If no unit gives any role definition, no assigners are returned, even when there are
            // members.
            if (roleDefinitions.Count > 0)
            {
                foreach (SPPrincipal member in includeMembers)
                {
                    if (!includeMemberPool.ContainsKey(member))
                    {
                        RoleAssigner roleAssigner = new RoleAssigner();
                        roleAssigner.Member = member;
                        // Every assigner shares the same role definition list object.
                        roleAssigner.Roles = roleDefinitions;
                        roleAssigners.Add(roleAssigner);
                        includeMemberPool.Add(member, string.Empty);
                    }
                }
            }
            return roleAssigners;
        }
        /// <summary>
        /// determine whether user is contained in this setting part
        /// </summary>
        /// <param name="list">list</param>
        /// <param name="item">item</param>
        /// <param name="user">user</param>
        /// <returns></returns>
        private bool InnerContainUser(SPList list, SPListItem item, SPUser user)
        {
            bool containUser = false;

            //current user is anonymous
            if (user == null)
            {
                // For an anonymous user: with specific people, anonymous counts only if the
                // include setting allows it; with all people, anonymous counts unless exclusion is
                // on and the exclude setting also allows anonymous.
                containUser = ((!includePeoples.SelectAllPeople && IncludePeoples.AllowAnonymous)               //specific people---anonymous allowed
                              || (IncludePeoples.SelectAllPeople && (!EnableExcludePeople || !excludePeoples.AllowAnonymous)))//all people -----exclude anonymous not allowed   
                                ;
            }
            //current user is a user of SharePoint
            else
            {
                //a user is contained when he is not in the scope of exclude people
                //and is in the scope of include people

                //handle excludepeople
                List<SPPrincipal> excludeMembers = GetExcludeMembers(list,item);

                // Exclusion is checked first and wins, so a user found in both the exclude and the
                // include members is not contained.
                if (ProjectGlobal.ContainsCurrentUser(list.ParentWeb, user, excludeMembers))
                {
                    containUser = false;
                }
                else//user is not in the scope of exclude people
                {
                    //handle includepeople
                    List<SPPrincipal> includeMembers = GetIncludeMembers(list,item);

                    // With all people selected, every signed-in user who is not excluded is
                    // contained, without looking at the include members.
                    containUser = (includePeoples.SelectAllPeople) || (ProjectGlobal.ContainsCurrentUser(user.ParentWeb, user, includeMembers));
                }
            }
            return containUser;
        }
        /// <summary>
        /// determine whether the current user is contained in the list of people defined by people in the PermissionSetting
        /// </summary>
        /// <param name="currentUser"></param>
        /// <param name="web"></param>
        /// <returns></returns>
        private bool ContainUserOnlyByPeoples(SPUser currentUser, SPWeb web)
        {
            bool isContainUser = false;
            #region Use buffer to adopt the performance
            // Only the web and the user make up this key, so the cache gives one answer per user
            // per web for this part.
            string bufferKey = GetBufferKey(web, null, null, currentUser);
            if (ContainUserOnlyByPeoplesBuffer.ContainsKey(bufferKey))
            {
                isContainUser = ContainUserOnlyByPeoplesBuffer[bufferKey];
            }
            else
            {
                SecurityUtility.CodeToRunElevatedWithWeb entityToRun = delegate(SPWeb delegateWeb)
                {
                    isContainUser = InnerContainUserOnlyByPeoples(currentUser, delegateWeb);
                    ContainUserOnlyByPeoplesBuffer[bufferKey] = isContainUser;
                };
                SecurityUtility.RunWithElevatedPrivileges(web, entityToRun);
            }
            #endregion
            return isContainUser;
        }
        /// <summary>
        /// determine whether the current user is contained in the list of people defined by people in the PermissionSetting
        /// </summary>
        /// <param name="currentUser"></param>
        /// <param name="web"></param>
        /// <returns></returns>
        private bool InnerContainUserOnlyByPeoples(SPUser currentUser, SPWeb web)
        {
            bool containUser = false;
            // When any user field or external list user field source is configured, everyone
            // counts as contained here, because membership through those sources depends on an
            // item and this check has none.
            if (ContainUserByUserFieldsEnable(currentUser))
            {
                containUser = true;
            }
            else if (currentUser == null)//current user is anonymous
            {
                // Unlike InnerContainUser, anonymous counts here only when specific people are
                // selected; with all people selected, anonymous is never contained.
                containUser = IncludePeoples.AllowAnonymous && !IncludePeoples.SelectAllPeople;
            }
            //current user is a user of SharePoint
            else
            {

                List<SPPrincipal> excludeMembers = new List<SPPrincipal>();

                if (EnableExcludePeople)
                {
                    excludeMembers = ExcludePeoples.GetMemebersFromPeople(web);
                }

                if (ProjectGlobal.ContainsCurrentUser(currentUser.ParentWeb, currentUser, excludeMembers))
                {
                    containUser = false;
                }
                else//user is not in the scope of exclude people
                {
                    //handle includepeople
                    List<SPPrincipal> includeMembers = includePeoples.GetMemebersFromPeople(web);

                    // Exclusive or: with all people selected, a user counts only when he is not
                    // among the include members, so the include members act as an exception list;
                    // without it, only listed members count.
                    containUser =  includePeoples.SelectAllPeople ^ (ProjectGlobal.ContainsCurrentUser(currentUser.ParentWeb, currentUser, includeMembers));
                }

            }
            return containUser;
        }
        /// <summary>
        /// determine whether the parameters of containing user by userfileds are enable
        /// </summary>
        /// <param name="currentUser"></param>
        /// <returns></returns>
        private bool ContainUserByUserFieldsEnable(SPUser currentUser)
        {
            // With exclusion on, external list user fields are counted through
            // ExternalListUserFieldNumber; with it off, through the ExternalListUserFields
            // collection.
            if (EnableExcludePeople)
            {
                return //1.include externallist.userfield 
                       IncludePeoples.ExternalListUserFieldNumber > 0 
                       //2.include recipient setting 
                       || IncludePeoples.UserFieldRecipientSetting.UserFields.Count > 0 
                       //3 .exclude recipient setting 
                       || ExcludePeoples.UserFieldRecipientSetting.UserFields.Count > 0
                       //4.exclude external list userfield
                       || ExcludePeoples.ExternalListUserFieldNumber > 0;
            }
            else
            {
                return IncludePeoples.ExternalListUserFields.Count > 0
                       || IncludePeoples.UserFieldRecipientSetting.UserFields.Count > 0;
            }
        }
        /// <summary>
        /// get a buffer key
        /// </summary>
        /// <param name="web">web</param>
        /// <param name="list">list</param>
        /// <param name="item">item</param>
        /// <param name="user">user</param>
        /// <returns></returns>
        private string GetBufferKey(SPWeb web, SPList list, SPListItem item, SPUser user)
        {
            StringBuilder bufferKey = new StringBuilder();
            if (web != null)
            {
                bufferKey.Append(web.ID.ToString());
            }
            else
            {
                bufferKey.Append(Guid.Empty);
            }
            bufferKey.Append("_");
            if (list != null)
            {
                bufferKey.Append(list.ID.ToString());
            }
            else
            {
                bufferKey.Append(Guid.Empty);
            }
            bufferKey.Append("_");
            if (item != null)
            {
                bufferKey.Append(item.ID.ToString());
            }
            else
            {
                bufferKey.Append(Guid.Empty);
            }
            bufferKey.Append("_");
            if (user != null)
            {
                bufferKey.Append(user.ID.ToString());
            }
            else
            {
                bufferKey.Append("-1");
            }
            return bufferKey.ToString();
        }
        /// <summary>
        /// get include people  for view
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private List<SPPrincipal> GetIncludeMembersForViewPermission(SPList list)
        {
            List<SPPrincipal> includeMembers = new List<SPPrincipal>();
            includeMembers.AddRange(IncludePeoples.GetMemebersFromPeople(list.ParentWeb));
            includeMembers.AddRange(IncludePeoples.GetMembersFromListFieldsUnits(list));
            return includeMembers;
        }
        /// <summary>
        /// get include people for form
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private List<SPPrincipal> GetIncludeMembersForFormPermission(SPListItem item)
        {
            List<SPPrincipal> includeMembers = new List<SPPrincipal>();
            includeMembers.AddRange(IncludePeoples.GetMemebersFromPeople(item.Web));
            includeMembers.AddRange(IncludePeoples.GetMembersFromUserFields(item));
            includeMembers.AddRange(IncludePeoples.GetMembersFromListFieldsUnits(item));
            return includeMembers;
        }
        /// <summary>
        /// get include people for item
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private List<SPPrincipal> GetIncludeMembersForItemPermission(SPListItem item)
        {
            List<SPPrincipal> includeMembers = new List<SPPrincipal>();
            includeMembers.AddRange(IncludePeoples.GetMemebersFromPeople(item.Web));
            includeMembers.AddRange(IncludePeoples.GetMembersFromUserFields(item));
            includeMembers.AddRange(IncludePeoples.GetMembersFromListFieldsUnits(item));
            return includeMembers;
        }
        /// <summary>
        /// get exclude people list  for view
        /// </summary>
        /// <param name="list">list</param>
        /// <returns></returns>
        private List<SPPrincipal> GetExcludeMembersForViewPermission(SPList list)
        {
            List<SPPrincipal> excludeMembers = new List<SPPrincipal>();
            excludeMembers.AddRange(ExcludePeoples.GetMemebersFromPeople(list.ParentWeb));
            excludeMembers.AddRange(ExcludePeoples.GetMembersFromListFieldsUnits(list));
            return excludeMembers;
        }
        /// <summary>
        /// get exclude people list for form
        /// </summary>
        /// <param name="item">item</param>
        /// <returns></returns>
        private List<SPPrincipal> GetExcludeMembersForFormPermission(SPListItem item)
        {
            List<SPPrincipal> excludeMembers = new List<SPPrincipal>();
            excludeMembers.AddRange(ExcludePeoples.GetMemebersFromPeople(item.Web));
            excludeMembers.AddRange(ExcludePeoples.GetMembersFromUserFields(item));
            excludeMembers.AddRange(ExcludePeoples.GetMembersFromListFieldsUnits(item));
            return excludeMembers;
        }
    }
}
