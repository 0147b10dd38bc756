/*
 * Enforces the column-level edit permissions that PermissionSetting configures for a list. On
 * ItemUpdating it compares each incoming field value with the stored one. For a field the user may
 * not edit, it writes the stored value back into AfterProperties, so that change is dropped while
 * the update itself goes on. Attachment adds and deletes are cancelled outright when the user may
 * not edit the attachment token. Site administrators and lists whose setting is disabled are never
 * restricted, and a user who cannot be resolved is checked like a normal user. The static
 * EnsureEventHandler and DeleteEventHandler add and remove this class's four receiver
 * registrations on a list.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using System.Collections;
using System.Web;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.PermissionBoost
{
    public class ColumnPermissionEventReceiver : SPItemEventReceiver 
    {
        /// <summary>
        /// The full type name serves as the receiver class both when registering and when matching
        /// registrations to remove.
        /// </summary>
        static readonly string ClassName = typeof(ColumnPermissionEventReceiver).FullName;
        #region Event Receiver handlers

        /// <summary>
        /// A list item is updating.
        /// </summary>
        public override void ItemUpdating(Microsoft.SharePoint.SPItemEventProperties properties)
        {
            base.ItemUpdating(properties);
            // Updates are always checked in Edit mode.
            ImplementColumnPermission(properties, SPControlMode.Edit);
        }

        /// <summary>
        /// Adding an attachemnt to a item.
        /// </summary>
        public override void ItemAttachmentAdding(Microsoft.SharePoint.SPItemEventProperties properties)
        {
            base.ItemAttachmentAdding(properties);
            // Defaults to allowed, so an exception leaves the attachment change permitted.
            bool canEdit = true;
            try
            {
                canEdit = CheckAttachmentsPermission(properties);
            }
            catch (Exception) 
            {
                // When roll-back a site, this receiver will raise an exception because
                // it will be called before the permission manage web service.
            }
            // Only a false result from the check blocks the attachment change.
            properties.Cancel = !canEdit;
        }

        /// <summary>
        /// Delete an attachment of an item.
        /// </summary>
        public override void ItemAttachmentDeleting(Microsoft.SharePoint.SPItemEventProperties properties)
        {
            base.ItemAttachmentDeleting(properties);
            bool canEdit = true;
            try
            {
                canEdit = CheckAttachmentsPermission(properties);
            }
            catch (Exception)
            {
                // When roll-back a site, this receiver will raise an exception because
                // it will be called before the permission manage web service.
            }
            properties.Cancel = !canEdit;
            
        }

        /// <summary>
        /// Check if the attachments are allowed to change by current user.
        /// </summary>
        private bool CheckAttachmentsPermission(Microsoft.SharePoint.SPItemEventProperties properties)
        {
            bool canEdit = true;
            try
            {
                SPList list = ProjectGlobal.GetListFormEventProperties(properties);
                PermissionSetting setting = ProjectGlobal.GetColumnPermissionSetting(list);
                SPUser currentUser = GetUserFromProperties(properties);
                if (setting.Enabled)
                {
                    // A null user enters this branch and is checked like any non-administrator.
                    if (currentUser == null || !currentUser.IsSiteAdmin)
                    {
                        SPListItem currentItem = GetListItemFromProperties(properties);
                        // An item that GetListItemFromProperties creates for an event without a
                        // list item has ID 0, so unsaved items are not checked and stay editable.
                        if (currentItem.ID > 0)
                        {
                            // The attachment area is checked as a pseudo-field named by
                            // FormPermissionSetting.AttachmentFieldToken.
                            canEdit = setting.CanEditField(currentItem, FormPermissionSetting.AttachmentFieldToken, currentUser, SPControlMode.Edit);
                        }
                    }
                }
            }
            catch (Exception) 
            {
                // no handler.
            }
            return canEdit;
        }

        #endregion

        /// <summary>
        /// Remove the event handler of the list.
        /// </summary>
        public static void DeleteEventHandler(SPList list)
        {
            if (list != null)
            {
                for (int i = 0; i < list.EventReceivers.Count; i++)
                {
                    SPEventReceiverDefinition eventReceiver = list.EventReceivers[i];
                    // Only registrations from this assembly and class are touched; other receivers
                    // on the list stay in place.
                    if (eventReceiver.Assembly.Equals(ProjectGlobal.PermissionGrantAssemblyName)
                        && eventReceiver.Class.Equals(ClassName))
                    {
                        if (eventReceiver.Type == SPEventReceiverType.ItemUpdating
                            || eventReceiver.Type == SPEventReceiverType.ItemAdding
                            || eventReceiver.Type == SPEventReceiverType.ItemAttachmentAdding
                            || eventReceiver.Type == SPEventReceiverType.ItemAttachmentDeleting)
                        {
                            eventReceiver.Delete();
                            // Stepping back after Delete keeps the loop on the entry that moved
                            // into the deleted slot.
                            i--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check the list's event receiver
        /// </summary>
        public static void EnsureEventHandler(SPList list)
        {
            try
            {
                bool itemAdding = false;
                bool itemUpdating = false;
                bool itemAttachmentAdding = false;
                bool itemAttachmentDeleting = false;
                // Each flag records whether a registration of that type already exists, so
                // repeated calls add no duplicates.
                foreach (SPEventReceiverDefinition eventReceiver in list.EventReceivers)
                {
                    if (eventReceiver.Assembly.Equals(ProjectGlobal.PermissionGrantAssemblyName)
                        && eventReceiver.Class.Equals(ClassName))
                    {
                        if (eventReceiver.Type == SPEventReceiverType.ItemAdding)
                        {
                            itemAdding = true;
                            continue;
                        }
                        if (eventReceiver.Type == SPEventReceiverType.ItemUpdating)
                        {
                            itemUpdating = true;
                            continue;
                        }
                        if (eventReceiver.Type == SPEventReceiverType.ItemAttachmentAdding)
                        {
                            itemAttachmentAdding = true;
                            continue;
                        }
                        if (eventReceiver.Type == SPEventReceiverType.ItemAttachmentDeleting)
                        {
                            itemAttachmentDeleting = true;
                            continue;
                        }
                    }
                }
                if (!itemAdding)
                {
                    // Unsafe updates on the parent web are enabled before each registration is
                    // added.
                    list.ParentWeb.AllowUnsafeUpdates = true;
                    list.EventReceivers.Add(SPEventReceiverType.ItemAdding, ProjectGlobal.PermissionGrantAssemblyName, ClassName);
                }
                if (!itemUpdating)
                {
                    list.ParentWeb.AllowUnsafeUpdates = true;
                    list.EventReceivers.Add(SPEventReceiverType.ItemUpdating, ProjectGlobal.PermissionGrantAssemblyName, ClassName);
                }
                if (!itemAttachmentAdding)
                {
                    list.ParentWeb.AllowUnsafeUpdates = true;
                    list.EventReceivers.Add(SPEventReceiverType.ItemAttachmentAdding, ProjectGlobal.PermissionGrantAssemblyName, ClassName);
                }
                if (!itemAttachmentDeleting)
                {
                    list.ParentWeb.AllowUnsafeUpdates = true;
                    list.EventReceivers.Add(SPEventReceiverType.ItemAttachmentDeleting, ProjectGlobal.PermissionGrantAssemblyName, ClassName);
                }
            }
            catch (Exception) 
            {
                // No handler.
            }
        }

        /// <summary>
        /// Get current edit list item from event properties.
        /// </summary>
        private static SPListItem GetListItemFromProperties(SPItemEventProperties properties)
        {
            SPListItem currentItem = null;
            if (properties.ListItem != null)
            {
                currentItem = properties.ListItem;
            }
            else 
            {
                SPList list = ProjectGlobal.GetListFormEventProperties(properties);
                // With no existing item, a new unsaved item is created only so the permission
                // check has an item to evaluate; it is never updated here.
                currentItem = list.Items.Add();
            }
            return currentItem;
        }

        /// <summary>
        /// Validate the columns permissions, if invalidate, use the default value.
        /// </summary>
        private void ImplementColumnPermission(SPItemEventProperties properties, SPControlMode controlMode)
        {
            SPList list = ProjectGlobal.GetListFormEventProperties(properties);
            if (list != null)
            {
                PermissionSetting setting = ProjectGlobal.GetColumnPermissionSetting(list);
                SPUser currentUser = GetUserFromProperties(properties);
                if (setting.Enabled)
                {
                    // Site Administrators can edit all field.
                    if (currentUser == null || !currentUser.IsSiteAdmin)
                    {
                        SPListItem currentItem = GetListItemFromProperties(properties);
                        // AfterProperties is copied first, so the loop enumerates the copy while
                        // it assigns into AfterProperties.
                        Hashtable properyUpdateValues = GetPropertisValusAsHashTable(properties);
                        foreach (object keyName in properyUpdateValues.Keys)
                        {
                            string keyNameStr = keyName.ToString();
                            // Keys that do not map to a field of the list are left untouched.
                            SPField field = ProjectGlobal.GetFieldByInternalName(list, keyNameStr);
                            if (field != null && !setting.CanEditField(currentItem, field.Title, currentUser, controlMode))
                            {
                                // Get the original field value from the list item.
                                object originalValue = null;
                                try
                                {
                                    // Reading the stored value fails when the event has no list
                                    // item; the catch leaves null, which then becomes an empty
                                    // string.
                                    originalValue = properties.ListItem[field.Id];
                                }
                                catch (Exception)
                                {
                                }
                                if (originalValue == null)
                                {
                                    originalValue = string.Empty;
                                }
                                else if (field is SPFieldDateTime)
                                {
                                    // Date values are reformatted by
                                    // ProjectGlobal.FormatDateTimeStrings so they compare as
                                    // strings with the incoming text.
                                    originalValue = ProjectGlobal.FormatDateTimeStrings(originalValue.ToString());
                                }
                                else
                                {
                                    originalValue = originalValue.ToString();
                                }
                                // Compare the before value to after value, if author want's to change the value and now he/she don't have the permission
                                // want to edit current field, change the query string's corresponding value.
                                string afterValue = properyUpdateValues[keyName].ToString();
                                // Only a changed value is reverted, and resubmitting the same
                                // value passes through; stored "Open" and incoming "Closed" on a
                                // locked field sends "Open" back.
                                if (!originalValue.Equals(afterValue))
                                {
                                    properties.AfterProperties[keyName.ToString()] = originalValue;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create SPUser object from event properties, because some of them want to elevate the user.
        /// </summary>
        private static SPUser GetUserFromProperties(SPItemEventProperties properties)
        {
            SPUser currentUser = null;
            try
            {
                using (SPWeb web = properties.OpenWeb())
                {
                    // The user is looked up in the web's AllUsers by the login name the event
                    // carries; any failure returns null.
                    currentUser = web.AllUsers[properties.UserLoginName];
                }
            }
            catch (Exception)
            { 
            }
            return currentUser;
        }

        /// <summary>
        /// Get Properties
        /// </summary>
        private static Hashtable GetPropertisValusAsHashTable(SPItemEventProperties properties)
        {
            Hashtable result = new Hashtable();
            // Copies every after-property entry into a plain Hashtable, keeping keys and values as
            // they are.
            IEnumerator ie = properties.AfterProperties.GetEnumerator();
            while (ie.MoveNext())
            {
                DictionaryEntry entry = (DictionaryEntry)ie.Current;
                result.Add(entry.Key, entry.Value);
            }
            return result;
        }
    }
}
