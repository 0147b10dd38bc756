using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.ListTransfer.ItemCopy.Model;

namespace ElriFen.ListTransfer.ItemCopy
{
    /// <summary>
    /// Static permission and attachment helpers used while copying items between lists. Every
    /// permission check asks SharePoint directly and returns false instead of throwing when the
    /// user name cannot be resolved.
    /// </summary>
    internal class ItemCopyUtility
    {
        /// <summary>
        /// Gets the list URL.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        internal static string GetListRelativeUrl(SPList list)
        {
            // Returns the root folder's server-relative URL, so the result is a path with no host
            // part.
            return list.RootFolder.ServerRelativeUrl;
        }

        /// <summary>
        /// Determines whether the specified user can view, add and edit items of the specified list.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="list">The list.</param>
        /// <returns>
        ///     <c>true</c> if the specified user has the permissions; otherwise, <c>false</c>.
        /// </returns>
        internal static bool DoesUserHavePermissions(SPUser user, SPList list)
        {
            // All three rights must be held. A user who can view and add items but not edit them
            // gets false.
            return list.DoesUserHavePermissions(user, SPBasePermissions.ViewListItems | SPBasePermissions.AddListItems | SPBasePermissions.EditListItems);
        }

        /// <summary>
        /// Determines whether the specified user can view, add and edit the specified item.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="item">The item.</param>
        /// <returns>
        ///     <c>true</c> if the specified user has the permissions; otherwise, <c>false</c>.
        /// </returns>
        internal static bool DoesUserHavePermissions(SPUser user, SPListItem item)
        {
            // Checks the rights on this one item, so permissions set on the item itself can give a
            // different answer than the list-level check.
            return item.DoesUserHavePermissions(user, SPBasePermissions.ViewListItems | SPBasePermissions.AddListItems | SPBasePermissions.EditListItems);
        }

        /// <summary>
        /// Determines whether the specified user can view, add and edit items of the specified list.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="list">The list.</param>
        /// <returns>
        ///     <c>true</c> if the specified user has the permissions; otherwise, <c>false</c>.
        /// </returns>
        internal static bool DoesUserHavePermissions(string userName, SPList list)
        {
            bool hasPermission = false;
            // EnsurePeople resolves the name against the list's parent web. A name it cannot
            // resolve leaves the result false.
            SPPrincipal principal = Foundation.SharePoint.PeopleUtility.EnsurePeople(list.ParentWeb, userName);
            if (principal != null)
            {
                // The principal is cast with "as", so a principal that is not an SPUser is passed
                // on as null.
                SPUser user = principal as SPUser;
                hasPermission = list.DoesUserHavePermissions(user, SPBasePermissions.ViewListItems | SPBasePermissions.AddListItems | SPBasePermissions.EditListItems);
            }
            return hasPermission;
        }



        /// <summary>
        /// Checks only ViewListItems, resolving the name against the list's parent web.
        /// </summary>
        internal static bool DoesUserHaveViewItemsPermission(string userName, SPList list)
        {
            bool hasPermission = false;
            SPPrincipal principal = Foundation.SharePoint.PeopleUtility.EnsurePeople(list.ParentWeb, userName);
            if (principal != null)
            {
                SPUser user = principal as SPUser;
                hasPermission = list.DoesUserHavePermissions(user, SPBasePermissions.ViewListItems);
            }
            return hasPermission;
        }

        /// <summary>
        /// Determines whether the specified user can view items of the specified list.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="list">The list.</param>
        /// <returns>
        ///     <c>true</c> if the specified user can view items; otherwise, <c>false</c>.
        /// </returns>
        internal static bool DoesUserHaveViewItemsPermission(SPUser user, SPList list)
        {
            return list.DoesUserHavePermissions(user, SPBasePermissions.ViewListItems);
        }

        /// <summary>
        /// Determines whether the specified user can view the specified item.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="item">The item.</param>
        /// <returns>
        ///     <c>true</c> if the specified user can view the item; otherwise, <c>false</c>.
        /// </returns>
        internal static bool DoesUserHaveViewItemsPermission(string userName, SPListItem item)
        {
            bool hasPermission = false;
            // Resolves the name against the item's own web, not a list's parent web.
            SPPrincipal principal = Foundation.SharePoint.PeopleUtility.EnsurePeople(item.Web, userName);
            if (principal != null)
            {
                SPUser user = principal as SPUser;
                hasPermission = item.DoesUserHavePermissions(user, SPBasePermissions.ViewListItems);
            }
            return hasPermission;
        }

        /// <summary>
        /// Checks only AddListItems; view and edit rights are not required.
        /// </summary>
        internal static bool DoesUserHaveAddItemsPermission(string userName, SPList list)
        {
            bool hasPermission = false;
            SPPrincipal principal = Foundation.SharePoint.PeopleUtility.EnsurePeople(list.ParentWeb, userName);
            if (principal != null)
            {
                SPUser user = principal as SPUser;
                hasPermission = list.DoesUserHavePermissions(user, SPBasePermissions.AddListItems);
            }
            return hasPermission;
        }

        /// <summary>
        /// Checks EditListItems on the single item, so permissions set on the item itself apply.
        /// </summary>
        internal static bool DoesUserHaveEditItemsPermission(string userName, SPListItem item)
        {
            bool hasPermission = false;
            SPPrincipal principal = Foundation.SharePoint.PeopleUtility.EnsurePeople(item.Web, userName);
            if (principal != null)
            {
                SPUser user = principal as SPUser;
                hasPermission = item.DoesUserHavePermissions(user, SPBasePermissions.EditListItems);
            }
            return hasPermission;
        }


        /// <summary>
        /// Determines whether the specified user can delete items of the specified list.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="list">The list.</param>
        /// <returns>
        ///     <c>true</c> if the specified user can delete items; otherwise, <c>false</c>.
        /// </returns>
        internal static bool DoesUserHaveDeleteItemsPermission(Microsoft.SharePoint.SPUser user, Microsoft.SharePoint.SPList list)
        {
            return list.DoesUserHavePermissions(user, Microsoft.SharePoint.SPBasePermissions.DeleteListItems);
        }

        /// <summary>
        /// Checks only DeleteListItems, resolving the name against the list's parent web.
        /// </summary>
        internal static bool DoesUserHaveDeleteItemsPermission(string userName, SPList list)
        {
            bool hasPermission = false;
            SPPrincipal principal = Foundation.SharePoint.PeopleUtility.EnsurePeople(list.ParentWeb, userName);
            if (principal != null)
            {
                SPUser user = principal as SPUser;
                hasPermission = list.DoesUserHavePermissions(user, SPBasePermissions.DeleteListItems);
            }
            return hasPermission;
        }

        

        
        
        /// <summary>
        /// Determines whether the specified user can view items of the specified list.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="list">The list.</param>
        /// <returns>
        ///     <c>true</c> if the specified user can view items; otherwise, <c>false</c>.
        /// </returns>
        internal static bool CanUserViewItems(SPUser user, SPList list)
        {
            // Gives the same result as DoesUserHaveViewItemsPermission(SPUser, SPList).
            return list.DoesUserHavePermissions(user, SPBasePermissions.ViewListItems);
        }

        /// <summary>
        /// Gets the list item attachments.
        /// </summary>
        /// <param name="listItem">The list item.</param>
        /// <returns></returns>
        internal static AttachmentInfo[] GetListItemAttachments(SPListItem listItem)
        {
            // Returns an empty array when the item has no attachments.
            List<AttachmentInfo> result = new List<AttachmentInfo>();

            int attachmentCount = listItem.Attachments.Count;

            // Walks the attachments from last to first, so the result is in reverse attachment
            // order.
            for (int i = (attachmentCount - 1); i >= 0; i--)
            {
                // UrlPrefix is the attachment folder URL and each entry is a bare file name, so
                // the two are joined to form the file URL.
                SPFile attachmentFile = listItem.Web.GetFile(listItem.Attachments.UrlPrefix + listItem.Attachments[i]);
                // Each AttachmentInfo holds an open stream. The caller must read and dispose it.
                AttachmentInfo attachmentInfo = new AttachmentInfo(attachmentFile.OpenBinaryStream(), attachmentFile.Name);

                result.Add(attachmentInfo);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Reads the stream into a byte array.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="initialLength">The initial length.</param>
        /// <returns></returns>
        internal static byte[] Stream2Byte(System.IO.Stream stream, int initialLength)
        {
            // A zero or negative hint falls back to a 32768-byte starting buffer.
            if (initialLength < 1)
            {
                initialLength = 32768;
            }
            byte[] buffer = new byte[initialLength];
            int position = 0;
            int bytesRead = 0;

            while ((bytesRead = stream.Read(buffer, position, buffer.Length - position)) > 0)
            {
                position += bytesRead;

                // When the buffer is full, one more byte is read to tell a stream that ends
                // exactly here apart from one that continues.
                if (position == buffer.Length)
                {
                    int nextByte = stream.ReadByte();

                    if (nextByte == -1)
                    {
                        // The stream ended exactly at the buffer size, so the full buffer is
                        // returned without a trimming copy.
                        return buffer;
                    }

                    // The buffer doubles when more data follows. Example: with a hint of 4 and 6
                    // bytes of data, the buffer grows to 8 and is trimmed to 6.
                    byte[] newBuffer = new byte[buffer.Length * 2];
                    Array.Copy(buffer, newBuffer, buffer.Length);
                    // The probe byte has already been taken from the stream, so it is stored
                    // before reading resumes.
                    newBuffer[position] = ((byte)nextByte);

                    buffer = newBuffer;
                    position++;
                }
            }
            // The result is trimmed to the bytes actually read, so the array length equals the
            // stream length.
            byte[] fineBuffer = new byte[position];

            Array.Copy(buffer, fineBuffer, position);

            return fineBuffer;
        }
    }
}
