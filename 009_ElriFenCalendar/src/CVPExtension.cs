/*
 * Extension methods that ask a column and view permission provider whether the current SharePoint
 * user may see given fields or views, and whether the permission feature is present at a high
 * enough version. Single-field overloads wrap the name in an array and pass it to the array
 * overloads. Every permission check reads the user from SPContext.Current, so it needs a live
 * request context. When a permission check throws, it traces the exception and returns true; the
 * feature check returns false instead.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.WebControls;
using GarriRex.ColumnViewPermission.API;
using GarriRex.ColumnViewPermission.API.ColumnPermissionModule;
using GarriRex.ColumnViewPermission.API.CoreModule;
using Microsoft.SharePoint;
using ElriFen.SharePoint.Feature;
using System.Linq;

namespace ElriFen.Calendar
{

    public static class CVPExtension
    {
        /// <summary>
        /// Returns true only if no named field is hidden from the current user in the given mode.
        /// Null or empty names are skipped, so an empty array gives true. Example: for {"Title",
        /// "", "Body"} with Title hidden, the result is false and the loop stops before Body.
        /// </summary>
        public static bool DoesUserHavePermissions(this SPListItem item, string[] fieldNames, SPControlMode mode)
        {
            try{
            IColumnPermissionProvider provider = new PermissionFactory().CreateColumnPermission(item.ParentList);

            bool result = true;
            foreach(var fieldName in fieldNames)
            {
               if(!string.IsNullOrEmpty(fieldName))
                {
            // Any exception from the field lookup or the provider call lands in the catch below,
            // which returns true.
            result = result && !provider.DoesItemFieldHiddenForUser(item, item.Fields.GetFieldByInternalName(fieldName), SPContext.Current.Web.CurrentUser, mode);
                    if (!result)
                        break;
                }
            }

            return result;
            }catch(Exception ex){
              ProjectGlobal.WriteTrace(ex);
              return true;
            }
        }


        /// <summary>
        /// Returns true unless the provider reports that the view is hidden for the current user.
        /// </summary>
        public static bool DoesUserHavePermissions(this SPView view)
        {
            try
            {
                return !new PermissionFactory().CreateViewPermission(view.ParentList).DoesViewHiddenForUser(view, SPContext.Current.Web.CurrentUser);
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
                return true;
            }

        }
        public static bool DoesUserHavePermissions(this SPListItem item, string fieldName, SPControlMode mode)
        {
            try
            {
                return DoesUserHavePermissions(item, new string[] { fieldName }, mode);
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
                return true;
            }
        }

        /// <summary>
        /// The version must be at least 4.6: 4.5 fails, while 4.6 and 5.0 pass.
        /// </summary>
        public static bool CVPV4Enabled(this SPSite site)
        {
            try
            {
                FeatureUtil fu = new FeatureUtil(new Guid("1d27901a-6a24-42c2-a743-bc0cd187002c"));
                if (fu.DoesFeatureExist()
                     && (fu.GetFeatureVersion().Major > 4
                         || (fu.GetFeatureVersion().Major == 4 && fu.GetFeatureVersion().Minor >= 6)))
                {
                    // Finding the feature at that version is not enough; ColumnViewPermission must
                    // also appear in this site collection's activated features.
                    if (site.Features.Any(f => f.DefinitionId == BuildInFeatureId.ColumnViewPermissionId))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
                return false;
            }
        }

        /// <summary>
        /// Works from the provider's list-wide field statuses rather than a specific item, and
        /// scans every status without stopping early.
        /// </summary>
        public static bool DoesUserHavePermissions(this SPList list, string[] fieldNames, SPControlMode mode)
        {
            try
            {
                var result = new PermissionFactory().CreateColumnPermission(list).GetListFieldsMayBeStatus(SPContext.Current.Web.CurrentUser);
                
                List<FieldMayBeStatus> fieldMayBeStatuses = result.FieldMayBeStatuses;
                bool hasPermissions = true;
                foreach (FieldMayBeStatus fieldmaybestatus in fieldMayBeStatuses)
                {
                    if (mode == SPControlMode.Display)
                    {
                        // Display denies on Hidden_Display alone. Edit needs both the
                        // Hidden_Display and Hidden_Edit bits, so a status with only Hidden_Edit
                        // does not deny. New needs only Hidden_New. Any other mode never denies.
                        if ((fieldmaybestatus.Type & FieldPermissionType.Hidden_Display) == FieldPermissionType.Hidden_Display
                            && fieldNames.Contains(list.Fields[fieldmaybestatus.FieldId].InternalName))
                        {
                            hasPermissions = false;
                        }
                    }
                    else if (mode == SPControlMode.Edit)
                    {
                        if ((fieldmaybestatus.Type & FieldPermissionType.Hidden_Display) == FieldPermissionType.Hidden_Display && (fieldmaybestatus.Type & FieldPermissionType.Hidden_Edit) == FieldPermissionType.Hidden_Edit && fieldNames.Contains(list.Fields[fieldmaybestatus.FieldId].InternalName))
                        {
                            hasPermissions = false;
                        }
                    }
                    else if (mode == SPControlMode.New && (fieldmaybestatus.Type & FieldPermissionType.Hidden_New) == FieldPermissionType.Hidden_New)
                    {
                        if (fieldNames.Contains(list.Fields[fieldmaybestatus.FieldId].InternalName))
                        {
                            hasPermissions = false;
                        }
                    }
                }
                return hasPermissions;
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
                return true;
            }
        }
        /// <summary>
        /// Has no try/catch of its own; it relies on the array overload catching exceptions.
        /// </summary>
        public static bool DoesUserHavePermissions(this SPList list, string fieldName, SPControlMode mode)
        {
            return DoesUserHavePermissions(list, new string[] { fieldName }, mode);
        }
    }
}
