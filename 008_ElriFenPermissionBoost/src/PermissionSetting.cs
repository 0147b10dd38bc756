/*
 * Holds one permission configuration as a list of parts, each typed as a view, item or form
 * permission, along with a setting-wide enable flag, a default view rule and a redirect setting.
 * It answers access questions by combining the answers of its enabled parts. Most queries first
 * filter the stored parts by type with GetPermissionParts and then check Enabled themselves,
 * because that helper keeps disabled parts. Field and column checks run in two stages: a field
 * that no enabled form part covers is allowed outright, and a covered field must be allowed by
 * every enabled form part. View checks start from the default view rule and change only when an
 * enabled part disagrees with it.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using System.Xml;
using System.Xml.Serialization;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Administration;
using ElriFen.Common;
using ElriFen.SharePoint;

namespace ElriFen.PermissionBoost
{
    /// <summary>
    /// Serialize writes this object as XML, so the public read-write properties carry its stored
    /// state.
    /// </summary>
    [Serializable()]
    public class PermissionSetting
    {
        /// <summary>
        /// Stays Guid.Empty until a caller assigns a value; Clone copies it to the target.
        /// </summary>
        private Guid id = Guid.Empty;

        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Starts true. When it is false, AssignPermissionToItem does nothing and
        /// GetAllExternalListInfos returns an empty list; the view, field and control queries in
        /// this class do not read it.
        /// </summary>
        private bool enabled = true;

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }


        private bool relativeColummPermissionToView;

        public bool RelativeColummPermissionToView
        {
            get { return true; }
            set { relativeColummPermissionToView = value; }
        }
        /// <summary>
        /// Sets the starting answer of UserCanSeeView and UserCanEditView: true for
        /// AllUserCanSeeAllViews and false for any other value.
        /// </summary>
        private DefaultViewPermissionType defaultViewPermissionType = DefaultViewPermissionType.AllUserCanSeeAllViews;

        public DefaultViewPermissionType DefaultViewPermissionType
        {
            get { return defaultViewPermissionType; }
            set { defaultViewPermissionType = value; }
        }
        /// <summary>
        /// Starts empty so lookups work on a new instance. Parts are checked in this order, and
        /// several loops stop at the first part that decides the answer, so the order can change
        /// results.
        /// </summary>
        private List<PermissionSettingPart> permissionParts = new List<PermissionSettingPart>();

        public List<PermissionSettingPart> PermissionParts
        {
            get { return permissionParts; }
            set { permissionParts = value; }
        }


        private RedirectPageSetting redirectPageSetting = new RedirectPageSetting();

        public RedirectPageSetting RedirectPageSetting
        {
            get { return redirectPageSetting; }
            set { redirectPageSetting = value; }
        }
        private List<ListInfo> externalUpdatedLists = new List<ListInfo>();

        public List<ListInfo> LastExternalLists
        {
            get { return externalUpdatedLists; }
            set { externalUpdatedLists = value; }
        }
        /// <summary>
        /// Stores the rule here, then copies it into the view setting of every view part, disabled
        /// ones included, so part-level checks use the same default as this object. Parts added
        /// after this call keep whatever default they already had.
        /// </summary>
        internal void SetDefaultViewPermissionType(DefaultViewPermissionType defaultViewPermissionType)
        {
            this.DefaultViewPermissionType = defaultViewPermissionType;
            List<PermissionSettingPart> viewParts = GetPermissionParts(PermissionSettingType.ViewPermission);
            foreach (PermissionSettingPart part in viewParts)
            {
                part.PermissionGrantSetting.ViewPermissionSetting.DefaultViewPermissionType = defaultViewPermissionType;
            }
        }
        /// <summary>
        /// Linear search by Id that stops at the first match; an empty list gives false.
        /// </summary>
        public bool ContainPermissionPart(Guid partId)
        {
            foreach (PermissionSettingPart part in PermissionParts)
            {
                if (part.Id == partId)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Disabled parts do not count. For example, a setting whose only form part is disabled
        /// returns false here, so CanReadField and CanEditField treat it as having no form rules.
        /// </summary>
        public bool ContainEnabledPermissionPart(PermissionSettingType partType)
        {
            bool isContained = false;
            foreach (PermissionSettingPart part in permissionParts)
            {
                if (part.Enabled && part.PartType == partType)
                {
                    isContained = true;
                    break;
                }
            }
            return isContained;
        }
        /// <summary>
        /// Looks for an existing item part equivalent to the given one. It requires the same people
        /// and the same role names in the first grant unit. The result is true only when one
        /// candidate matches on both; a candidate that matches on people but not on roles leaves
        /// the search running with false.
        /// </summary>
        internal bool ContainSimpleItemPermissionPart(PermissionSettingPart part)
        {
            bool isContained = false;
            foreach (PermissionSettingPart existingPart in permissionParts)
            {

                // A candidate must be an item part that grants to named people only, with no user
                // fields and no external list user fields. It must also have exactly one grant
                // unit and as many people as the given part. Only then are the people and role
                // names compared.
                if (existingPart.PartType == PermissionSettingType.ItemPermission &&
                    existingPart.IncludePeoples.UserFieldRecipientSetting.UserFields.Count == 0 &&
                    existingPart.IncludePeoples.ExternalListUserFields.Count == 0 &&
                    existingPart.PermissionGrantSetting.PermissionGrantUnits.Count == 1 &&
                    existingPart.IncludePeoples.Peoples.Count == part.IncludePeoples.Peoples.Count)
                {
                    isContained = ProjectGlobal.CollectionContainSameItems(existingPart.IncludePeoples.Peoples, part.IncludePeoples.Peoples);
                    if (isContained)
                    {
                        PermissionGrantUnit existingUnit = existingPart.PermissionGrantSetting.PermissionGrantUnits[0];
                        // The given part's first grant unit is read without a count check, so the
                        // given part must hold at least one unit whenever a candidate reaches this
                        // step.
                        PermissionGrantUnit givenUnit = part.PermissionGrantSetting.PermissionGrantUnits[0];
                        isContained = ProjectGlobal.CollectionContainSameItems(existingUnit.ItemPermissionRoleNames, givenUnit.ItemPermissionRoleNames);
                        if (isContained == true)
                        {
                            break;
                        }
                    }
                }


            }
            return isContained;
        }
        /// <summary>
        /// Returns the first part with the Id, or null when none matches, so callers must handle
        /// null.
        /// </summary>
        public PermissionSettingPart GetPermissionPart(Guid partId)
        {
            foreach (PermissionSettingPart part in PermissionParts)
            {
                if (part.Id == partId)
                {
                    return part;
                }
            }
            return null;
        }


        /// <summary>
        /// Builds a new list in stored order that includes disabled parts. Adding to or removing
        /// from it leaves PermissionParts unchanged, but the entries are the same part objects.
        /// </summary>
        public List<PermissionSettingPart> GetPermissionParts(PermissionSettingType partType)
        {
            List<PermissionSettingPart> result = new List<PermissionSettingPart>();

            foreach (PermissionSettingPart part in permissionParts)
            {
                if (part.PartType == partType)
                {
                    result.Add(part);
                }
            }
            return result;
        }
        /// <summary>
        /// Compares the Name of every other part with the given part's name after trimming trailing
        /// whitespace from the given name only; the comparison is case-sensitive. The reference
        /// check stops a part already in the list from matching itself. Example: an existing
        /// "Sales" matches a given "Sales  ", but an existing "Sales " does not match a given
        /// "Sales".
        /// </summary>
        internal bool HasSameNamePart(PermissionSettingPart permissionPart)
        {
            bool returnValue = false;
            foreach (PermissionSettingPart part in PermissionParts)
            {
                if (part != permissionPart && part.Name.Equals(permissionPart.Name.TrimEnd()))
                {
                    returnValue = true;
                    break;
                }
            }
            return returnValue;

        }
        /// <summary>
        /// Returns true as soon as any single enabled view part contains the view. Disabled parts
        /// and parts of other types are ignored.
        /// </summary>
        public bool ContainViewInAllEnabledViewPermissionParts(string viewName)
        {
            bool contained = false;
            List<PermissionSettingPart> parts = GetPermissionParts(PermissionSettingType.ViewPermission);
            foreach (PermissionSettingPart part in parts)
            {
                if (part.Enabled && part.ContainView(viewName))
                {
                    contained = true;
                    break;

                }
            }
            return contained;
        }

        /// <summary>
        /// Starts from the default rule and asks each enabled view part in order, passing that
        /// default along.
        /// </summary>
        internal bool UserCanSeeView(SPList list, string viewName, SPUser user)
        {

            bool preCondition = false;
            if (DefaultViewPermissionType == DefaultViewPermissionType.AllUserCanSeeAllViews)
            {
                preCondition = true;
            }
            bool canSeeView = preCondition;
            List<PermissionSettingPart> viewParts = GetPermissionParts(PermissionSettingType.ViewPermission);
            foreach (PermissionSettingPart part in viewParts)
            {
                if (part.Enabled)
                {
                    canSeeView = part.UserCanSeeView(list, viewName, user,this.DefaultViewPermissionType);
                    // Stopping here keeps the first disagreeing answer. If no part disagrees, the
                    // result equals the default. Example: with AllUserCanSeeAllViews the start is
                    // true, and the first enabled part that returns false makes the result false
                    // whatever later parts say.
                    if (canSeeView != preCondition)
                    {
                        break;
                    }
                }

            }
            return canSeeView;

        }
        /// <summary>
        /// Starts at true and ends false only when an enabled view part returns false for the
        /// view's title. A disabled part leaves the previous value unchanged, and that value is
        /// still true because the loop stops on the first false. With no view parts the result is
        /// true.
        /// </summary>
        internal bool CanEditInDataSheetView(SPList list, SPView view, SPUser user)
        {
            bool returnValue = true;
            List<PermissionSettingPart> dataSheetDisabledParts = GetPermissionParts(PermissionSettingType.ViewPermission);
            foreach (PermissionSettingPart part in dataSheetDisabledParts)
            {
                if (part.Enabled)
                {
                    returnValue = part.CanEditIndataSheetView(list, view.Title, user);
                }
                if (returnValue == false)
                {
                    break;
                }
            }

            return returnValue;
        }
        /// <summary>
        /// Uses the same scheme as UserCanSeeView: start from the default and stop at the first
        /// enabled part that disagrees. The test below also runs for disabled parts, but those
        /// never change the value, so they cannot end the loop.
        /// </summary>
        internal bool UserCanEditView(SPList list, string viewName, SPUser user)
        {
            bool preCondition = false;
            if (DefaultViewPermissionType == DefaultViewPermissionType.AllUserCanSeeAllViews)
            {
                preCondition = true;
            }
            bool canEditView = preCondition;
            List<PermissionSettingPart> viewParts = GetPermissionParts(PermissionSettingType.ViewPermission);
            foreach (PermissionSettingPart part in viewParts)
            {
                if (part.Enabled)
                {
                    canEditView = part.UserCanEditView(list, viewName, user, this.DefaultViewPermissionType);
                }
                if (canEditView != preCondition)
                {
                    break;
                }
            }
            return canEditView;

        }

        /// <summary>
        /// A control is hidden when any enabled view part hides it; with no such part the result is
        /// false.
        /// </summary>
        internal bool IsHiddenControl(Control control, SPList list, SPUser user, string viewName)
        {
            bool isHiddenControl = false;
            List<PermissionSettingPart> viewParts = GetPermissionParts(PermissionSettingType.ViewPermission);
            foreach (PermissionSettingPart part in viewParts)
            {
                if (part.Enabled && part.IsHiddenControl(control, list, user, viewName))
                {
                    isHiddenControl = true;
                    break;
                }
            }
            return isHiddenControl;
        }

        /// <summary>
        /// Returns true when any enabled item part accepts the item, and false when there are no
        /// item parts or all of them are disabled.
        /// </summary>
        internal bool CanSetItemPermission(SPListItem item)
        {
            bool isCanSetItemPermission = false;
            foreach (PermissionSettingPart part in PermissionParts)
            {
                if (part.PartType == PermissionSettingType.ItemPermission && part.Enabled && part.CanSetItemPermission(item))
                {
                    isCanSetItemPermission = true;
                    break;
                }
            }
            return isCanSetItemPermission;
        }

        /// <summary>
        /// Only enabled parts are processed, in stored order.
        /// </summary>
        internal void EnsureUser(SPWeb web)
        {
            foreach(PermissionSettingPart part in PermissionParts)
            {
                if (part.Enabled)
                {
                    part.EnsureUser(web);
                }
            }
        }

        /// <summary>
        /// Returns true when any enabled form part reports the field through
        /// ContainEditFormReadOnlyField.
        /// </summary>
        internal bool ContainEditFormReadOnlyField(string fieldName)
        {
            bool contain = false;
            foreach (PermissionSettingPart part in PermissionParts)
            {
                if (part.Enabled && part.PartType == PermissionSettingType.FormPermission && part.ContainEditFormReadOnlyField(fieldName))
                {
                    contain = true;
                    break;
                }
            }
            return contain;
        }

        #region serialize method

        /// <summary>
        /// Delegates to the generic XmlSerializerT helper and returns the string it produces.
        /// </summary>
        public string Serialize()
        {
            return ElriFen.Util.Xml.XmlSerializerT<PermissionSetting>.Serialize(this);
        }
        #endregion

        /// <summary>
        /// Decides in three stages. With no enabled form part the field is readable. If no enabled
        /// form part covers the field for this form type, it is also readable. Otherwise every
        /// enabled form part must allow reading. Example: in Edit mode, a field covered by one part
        /// and denied by another returns false.
        /// </summary>
        internal bool CanReadField(SPListItem item, string fieldName, SPUser user, Microsoft.SharePoint.WebControls.SPControlMode controlMode)
        {

            // SPControlMode values other than Display, Edit and New become FormType.None, which is
            // passed unchanged to the part checks.
            FormType formType = GetPageType(controlMode);
            bool needEdit = false;
            bool isCanEdit=false;
            if (!ContainEnabledPermissionPart(PermissionSettingType.FormPermission))
            {
                isCanEdit = true;
            }
            else
            {
                needEdit = ContainField(fieldName, formType);
                if (!needEdit)
                {
                    isCanEdit = true;
                }
                else
                {
                    isCanEdit = CanReadFieldInPermissionParts(item, fieldName, user, formType);

                }
            }
            return isCanEdit;
        }

        /// <summary>
        /// Uses the same three stages as CanReadField, but asks the form parts whether the field
        /// may be edited.
        /// </summary>
        internal bool CanEditField(SPListItem item, string fieldName, SPUser user, Microsoft.SharePoint.WebControls.SPControlMode controlMode)
        {

            FormType formType = GetPageType(controlMode);
            bool isCanEdit = false;
            if (!ContainEnabledPermissionPart(PermissionSettingType.FormPermission))
            {
                isCanEdit = true;
            }
            else
            {
                bool containField = ContainField(fieldName, formType);
                if (!containField)
                {
                    isCanEdit = true;
                }
                else
                {
                    isCanEdit = CanEditFieldInPermissionParts(item, fieldName, user, formType);

                }
            }
            return isCanEdit;
        }

        /// <summary>
        /// Column checks in list views also use the form parts, through the ContainField overload
        /// that takes no form type. A field that no enabled form part covers is readable, and a
        /// covered field must be readable under every enabled form part.
        /// </summary>
        internal bool CanReadColumnInView(string fieldName, SPUser currentUser, SPWeb web)
        {
            bool isCanEdit = false;
            bool needEdit = ContainFieldInAllColumnPermissionParts(fieldName);
            if (!needEdit)
            {
                isCanEdit = true;
            }
            else
            {
                isCanEdit = CanReadFieldInViewInPermissionParts(fieldName, currentUser, web);

            }
            return isCanEdit;
        }

        /// <summary>
        /// Applies the same coverage rule as CanReadColumnInView, but asks whether the column may
        /// be edited.
        /// </summary>
        internal bool CanEidtColumnInView(string fieldName, SPUser currentUser, SPWeb web)
        {
            bool isCanEdit = false;
            bool needEdit = ContainFieldInAllColumnPermissionParts(fieldName);
            if (!needEdit)
            {
                isCanEdit = true;
            }
            else
            {
                isCanEdit = CanEditFieldInViewInPermissionParts(fieldName, currentUser, web);

            }
            return isCanEdit;
        }

        /// <summary>
        /// Copies this object's values into the given instance, which must not be null. The part
        /// list and the redirect setting are assigned by reference, so afterwards both objects
        /// share the same list and RedirectPageSetting and a change made through one is visible
        /// through the other. LastExternalLists of the target keeps its previous value.
        /// </summary>
        internal void Clone(PermissionSetting permissionSetting)
        {
            permissionSetting.Id = this.Id;
            permissionSetting.enabled = this.Enabled;
            permissionSetting.RelativeColummPermissionToView = this.RelativeColummPermissionToView;
            permissionSetting.DefaultViewPermissionType = this.DefaultViewPermissionType;
            permissionSetting.PermissionParts = this.PermissionParts;
            permissionSetting.RedirectPageSetting = this.RedirectPageSetting;
        }

        /// <summary>
        /// Acts only when the setting is enabled, at least one enabled item part exists, and some
        /// enabled item part accepts this item; otherwise the item is left untouched.
        /// </summary>
        internal void AssignPermissionToItem(SPListItem item)
        {
            if (this.Enabled && ContainEnabledPermissionPart(PermissionSettingType.ItemPermission))
            {
                if (CanSetItemPermission(item))
                {

                    // Clearing first means a successful run leaves the item with exactly the
                    // grants added by the enabled item parts below.
                    PermissionUtility.RemoveItemAllPermissions(item);
                    Exception firstError = null;
                    foreach (PermissionSettingPart part in PermissionParts)
                    {
                        // A failing part does not stop the remaining parts from assigning. In that
                        // case the item is left with only the grants that succeeded, since the
                        // earlier clear is not undone, and the first failure is raised afterwards.
                        try
                        {
                            if (part.Enabled && part.PartType == PermissionSettingType.ItemPermission)
                            {
                                part.AssignPermissionToItem(item);
                            }
                        }
                        catch (Exception ex)
                        {
                            if (firstError == null)
                            {
                                firstError = ex;
                            }
                        }
                    }
                    if (firstError != null)
                    {
                        throw new InvalidOperationException("Assigning item permissions failed for one or more parts.", firstError);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the setting is disabled. Otherwise it adds one ListInfo,
        /// tagged with siteName, for each external list field unit of each enabled item part. Units
        /// repeated across parts produce repeated entries, and a null unit list is skipped.
        /// </summary>
        internal List<ListInfo> GetAllExternalListInfos(string siteName)
        {
            List<ListInfo> result = new List<ListInfo>();
            if (Enabled)
            {

                List<PermissionSettingPart> itemParts = GetPermissionParts(PermissionSettingType.ItemPermission);
                foreach (PermissionSettingPart part in itemParts)
                {
                    if (part.Enabled && part.IncludePeoples.ExternalListUserFields != null)
                    {
                        foreach (ListFieldsUnit unit in part.IncludePeoples.ExternalListUserFields)
                        {
                            ListInfo info = new ListInfo(siteName, unit.WebID, unit.ListID);
                            result.Add(info);
                        }
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Returns false without comparing anything when no enabled item part accepts the item.
        /// Otherwise it compares the role assignments the enabled item parts would produce with
        /// those currently on the item, and any difference gives true.
        /// </summary>
        internal bool NeedUpdateItemPermission(SPListItem item)
        {
            bool needUpdate = false;
            if (CanSetItemPermission(item))
            {
                List<RoleAssigner> permissionSettingRoleAssigners = GetRoleAssigners(item);
                List<RoleAssigner> itemRoleAssigners = RoleAssignerUtility.GetRoleAssignmentsFromItem(item);
                needUpdate = !ProjectGlobal.CollectionContainSameItems(permissionSettingRoleAssigners, itemRoleAssigners);

            }
            return needUpdate;
        }

        /// <summary>
        /// Collects role assigners from the enabled item parts in stored order through
        /// RoleAssignerUtility.AddRangeRoleAssigner.
        /// </summary>
        private List<RoleAssigner> GetRoleAssigners(SPListItem item)
        {
            List<RoleAssigner> permissionSettingRoleAssigners = new List<RoleAssigner>();
            foreach (PermissionSettingPart part in PermissionParts)
            {
                if (part.PartType == PermissionSettingType.ItemPermission && part.Enabled)
                {
                    List<RoleAssigner> partRoleAssigners = part.GetRoleAssigners(item);
                    RoleAssignerUtility.AddRangeRoleAssigner(permissionSettingRoleAssigners, partRoleAssigners);
                }
            }
            return permissionSettingRoleAssigners;
        }


        /// <summary>
        /// The result is false when any enabled form part denies reading, and true otherwise,
        /// including when there are no enabled parts. Because the check for an earlier false runs
        /// before the call, a denial ends the loop at the next enabled part, and a denial from the
        /// last part is still returned.
        /// </summary>
        private bool CanReadFieldInPermissionParts(SPListItem item, string fieldName, SPUser user, FormType formType)
        {
            bool isCanEdit = true;
            List<PermissionSettingPart> itemParts = GetPermissionParts(PermissionSettingType.FormPermission);
            foreach (PermissionSettingPart part in itemParts)
            {
                if (part.Enabled)
                {
                    if (!isCanEdit)
                    {
                        break;
                    }
                    isCanEdit = part.CanReadField(item, fieldName, user, formType);

                }
            }
            return isCanEdit;
        }


        /// <summary>
        /// Returns false as soon as an enabled form part denies reading the column, and true when
        /// none denies it.
        /// </summary>
        private bool CanReadFieldInViewInPermissionParts(string fieldName, SPUser currentUser, SPWeb web)
        {
            bool isCanEdit = true;
            List<PermissionSettingPart> itemParts = GetPermissionParts(PermissionSettingType.FormPermission);
            foreach (PermissionSettingPart part in itemParts)
            {
                if (part.Enabled)
                {
                    isCanEdit = part.CanReadFieldInView(fieldName, currentUser, web);
                    if (!isCanEdit)
                    {
                        break;
                    }

                }
            }
            return isCanEdit;
        }


        /// <summary>
        /// Follows the same rule as CanReadFieldInPermissionParts for editing: any enabled form
        /// part that denies editing makes the result false.
        /// </summary>
        private bool CanEditFieldInPermissionParts(SPListItem item, string fieldName, SPUser user, FormType formType)
        {
            bool isCanEdit = true;
            List<PermissionSettingPart> formParts = GetPermissionParts(PermissionSettingType.FormPermission);
            foreach (PermissionSettingPart part in formParts)
            {
                if (part.Enabled)
                {
                    if (!isCanEdit)
                    {
                        break;
                    }
                    isCanEdit = part.CanEditField(item, fieldName, user, formType);

                }
            }
            return isCanEdit;
        }
        /// <summary>
        /// Returns false as soon as an enabled form part denies editing the column, and true when
        /// none denies it.
        /// </summary>
        private bool CanEditFieldInViewInPermissionParts(string fieldName,SPUser currentUser,SPWeb web)
        {
            bool isCanEdit = true;
            List<PermissionSettingPart> formParts = GetPermissionParts(PermissionSettingType.FormPermission);
            foreach (PermissionSettingPart part in formParts)
            {
                if (part.Enabled)
                {
                    isCanEdit = part.CanEditFieldInView(fieldName, currentUser, web);
                    if (!isCanEdit)
                    {
                        break;
                    }

                }
            }
            return isCanEdit;
        }
        /// <summary>
        /// Returns true when any enabled form part covers the field for the form type. As in
        /// CanReadFieldInPermissionParts, the early exit runs before the next call, with the same
        /// effect.
        /// </summary>
        private bool ContainField(string fieldName, FormType formType)
        {

            bool isContain = false;
            List<PermissionSettingPart> formParts = GetPermissionParts(PermissionSettingType.FormPermission);
            foreach (PermissionSettingPart part in formParts)
            {
                if (part.Enabled)
                {
                    if (isContain)
                    {
                        break;
                    }
                    isContain = part.ContainField(fieldName, formType);

                }
            }
            return isContain;
        }

        /// <summary>
        /// Checks enabled form parts without a form type and returns true at the first part that
        /// covers the field.
        /// </summary>
        private bool ContainFieldInAllColumnPermissionParts(string fieldName)
        {

            bool isContained = false;
            List<PermissionSettingPart> columnParts = GetPermissionParts(PermissionSettingType.FormPermission);
            foreach (PermissionSettingPart part in columnParts)
            {
                if (part.Enabled)
                {
                    isContained = part.ContainField(fieldName);
                    if (isContained)
                    {
                        break;
                    }
                }
            }
            return isContained;
        }


        /// <summary>
        /// Maps the control mode to a FormType: Display, Edit and New go to the matching form, and
        /// every other mode goes to None.
        /// </summary>
        private static FormType GetPageType(Microsoft.SharePoint.WebControls.SPControlMode controlmode)
        {
            FormType formType = FormType.None;
            switch (controlmode)
            {
                case Microsoft.SharePoint.WebControls.SPControlMode.Display:
                    formType = FormType.DisplayForm;
                    break;
                case Microsoft.SharePoint.WebControls.SPControlMode.Edit:
                    formType = FormType.EditForm;
                    break;
                case Microsoft.SharePoint.WebControls.SPControlMode.New:
                    formType = FormType.NewForm;
                    break;
                default:
                    formType = FormType.None;
                    break;
            }
            return formType;
        }
    }
}
