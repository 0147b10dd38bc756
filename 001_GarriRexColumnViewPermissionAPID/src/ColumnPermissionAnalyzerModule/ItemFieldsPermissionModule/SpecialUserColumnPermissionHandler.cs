/*
 * Computes a user's field permissions by combining the results of every permission part of the
 * column permission setting. Exempt users get the empty result from GetEmptyItemFieldsPermission
 * at once, under the exemption rule chosen by the setting's ExemptType. For other users one part
 * handler chain from PartColumnPermissionHandlerChainGenerator is run for each part id, each with
 * its own PartValidationContext. Each part's field list is merged into one accumulator by field
 * id, with the Type values combined by bitwise OR. The accumulator's runtime type,
 * ItemFieldsPermission or ListFieldsMayBeStatus, decides which merge overload runs, and the
 * accumulator is returned as TResult.
 */
using System;
using System.Collections.Generic;
using GarriRex.ColumnViewPermission.API.ColumnPermissionModule;
using GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule
{
    internal class SpecialUserColumnPermissionHandler : ColumnPermissionHandler
    {
        public override TResult AnalyzeFields<TResult>(ValidationContext validationContext)
        {
            // Starts from the empty result and collects every part's fields; the merges cast each
            // part's result to this object's type.
            object listFieldsMayBe = GetEmptyItemFieldsPermission(validationContext);
            // A null user skips the exemption check and is analyzed through the permission parts.
            if (validationContext.User != null && UserExempted( validationContext.RelateList, validationContext.User, validationContext.ColumnPermissionSettingRepository.ColumnPermissionSetting.ExemptType))
            {
                return (TResult)GetEmptyItemFieldsPermission(validationContext);
            }

            // One handler chain is created here and reused for every part id in the loop below.
            PermissionPartModule.IPartColumnPermissionHandler partColumnPermissionHandler =
                PermissionPartModule.PartColumnPermissionHandlerChainGenerator.CreatePartColumnPermissionHandler();

            // Parts are merged in the order FindAllPartIds yields them; because Type values are
            // ORed, the final flags do not depend on that order, but fields first seen in a later
            // part are appended after earlier ones.
            foreach (Guid partId in validationContext.ColumnPermissionSettingRepository.FindAllPartIds())
            {
                TResult columnPermission = partColumnPermissionHandler.AnalyzeFields<TResult>(new PermissionPartModule.PartValidationContext(validationContext, partId));

                #region Merge ItemFieldsPermission
                if (listFieldsMayBe is ItemFieldsPermission)
                {
                    // The cast through object is needed because TResult is an unconstrained
                    // generic parameter, which C# does not convert directly to a class type.
                    MergeItemFieldsPermission(((ItemFieldsPermission)listFieldsMayBe).FieldPermissions, ((ItemFieldsPermission)(object)columnPermission).FieldPermissions);
                }
                else if (listFieldsMayBe is ListFieldsMayBeStatus)
                {
                    MergeItemFieldsPermission(((ListFieldsMayBeStatus)listFieldsMayBe).FieldMayBeStatuses, ((ListFieldsMayBeStatus)(object)columnPermission).FieldMayBeStatuses);
                }
                #endregion

            }

            return (TResult)listFieldsMayBe;
        }

        /// <summary>
        /// Returns false for a null user and for any ExemptType other than SiteAdministrator and
        /// ManagePermissionsUsers.
        /// </summary>
        private bool UserExempted(SPList list, SPUser user, ExemptUserType exemptType)
        {
            bool userExempted = false;
            if (user != null)
            {
                switch (exemptType)
                {
                    case ExemptUserType.SiteAdministrator:
                        {
                            // Either check on its own is enough to exempt the user.
                            userExempted = IsSystemAccount(user) || IsSiteAdmin(user);
                            break;
                        }
                    case ExemptUserType.ManagePermissionsUsers:
                        {
                            // Checked on the related list, so when the securable object is an
                            // item, the permissions of its parent list decide.
                            userExempted = list.DoesUserHavePermissions(user, SPBasePermissions.ManagePermissions);
                            break;
                        }
                    default:
                        break;
                }
            }
            return userExempted;
        }

        private bool IsSystemAccount(SPUser user)
        {
            // Decided only by comparing the user's numeric ID with this constant.
            return user != null ? user.ID.Equals(1073741823) : false;

        }

        private bool IsSiteAdmin(SPUser user)
        {
            return user != null ? user.IsSiteAdmin : false;
        }

        #region merge ItemFieldsPermission
        /// <summary>
        /// Merges newFieldPermissions into oldFieldPermission in place: an id already present has
        /// its entry replaced, taking the new title and the OR of both Type values, and an unseen
        /// id is appended. Example: an old Type with bit 1 and a new Type with bit 2 for the same
        /// field give a Type with both bits.
        /// </summary>
        private void MergeItemFieldsPermission(List<FieldMayBeStatus> oldFieldPermission, List<FieldMayBeStatus> newFieldPermissions)
        {
            foreach (FieldMayBeStatus fieldPermission in newFieldPermissions)
            {
                int index = this.GetIndex(oldFieldPermission, fieldPermission.FieldId);
                if (index != -1)
                {
                    // The entry is replaced as a whole with a new object built from both sides,
                    // not changed field by field.
                    oldFieldPermission[index] = new FieldMayBeStatus()
                    {
                        FieldId = fieldPermission.FieldId,
                        FiledTitle = fieldPermission.FiledTitle,
                        Type = fieldPermission.Type | oldFieldPermission[index].Type
                    };
                }
                else
                {
                    oldFieldPermission.Add(new FieldMayBeStatus()
                    {
                        FieldId = fieldPermission.FieldId,
                        FiledTitle = fieldPermission.FiledTitle,
                        Type = fieldPermission.Type
                    });
                }
            }
        }

        /// <summary>
        /// Same merge for FieldPermission lists, which carry FieldTitle where FieldMayBeStatus has
        /// FiledTitle.
        /// </summary>
        private void MergeItemFieldsPermission(List<FieldPermission> oldFieldPermission, List<FieldPermission> newFieldPermissions)
        {
            foreach (FieldPermission fieldPermission in newFieldPermissions)
            {
                int index = this.GetIndex(oldFieldPermission, fieldPermission.FieldId);
                if (index != -1)
                {
                    oldFieldPermission[index] = new FieldPermission()
                    {
                        FieldId = fieldPermission.FieldId,
                        FieldTitle = fieldPermission.FieldTitle,
                        Type = fieldPermission.Type | oldFieldPermission[index].Type
                    };
                }
                else
                {
                    oldFieldPermission.Add(new FieldPermission()
                    {
                        FieldId = fieldPermission.FieldId,
                        FieldTitle = fieldPermission.FieldTitle,
                        Type = fieldPermission.Type
                    });
                }
            }
        }

        /// <summary>
        /// Linear search that returns the position of the first entry with the given field id, or
        /// -1 when none matches; later entries with the same id are never found.
        /// </summary>
        private int GetIndex(List<FieldPermission> fieldPermissions, Guid fieldId)
        {
            int index = 0;
            bool isFound = false;
            foreach (FieldPermission fieldPermission in fieldPermissions)
            {
                if (fieldPermission.FieldId == fieldId)
                {
                    isFound = true;
                    break;
                }
                index = index + 1;
            }
            if (!isFound)
            {
                index = -1;
            }
            return index;
        }

        /// <summary>
        /// Same search over FieldMayBeStatus entries, returning -1 when the id is absent.
        /// </summary>
        private int GetIndex(List<FieldMayBeStatus> fieldPermissions, Guid fieldId)
        {
            int index = 0;
            bool isFound = false;
            foreach (FieldMayBeStatus fieldPermission in fieldPermissions)
            {
                if (fieldPermission.FieldId == fieldId)
                {
                    isFound = true;
                    break;
                }
                index = index + 1;
            }
            if (!isFound)
            {
                index = -1;
            }
            return index;
        }
        #endregion
    }
}
