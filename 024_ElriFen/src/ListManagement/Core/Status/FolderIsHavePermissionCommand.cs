/*
 * Three JSON-returning commands that answer ribbon and UI state questions about the current list.
 * One checks the user's add, edit or manage permission on a folder or the list. One checks whether
 * selected items, or everything under a folder, are checked out. One decides whether a named
 * ribbon control stays enabled. Each builds a ResultMetaData, sets Succeed, and returns it
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using ElriFen.SharePoint.WebControls;
using System.Web.UI.HtmlControls;

namespace ElriFen.ListManagement.Core.Status
{
    public class FolderIsHavePermissionCommand : ICommand
    {
        private string folderpath;
        object result;
        string permission;

        public FolderIsHavePermissionCommand(string folderpath, string permission)
        {
            this.folderpath = folderpath;
            this.permission = permission;
        }

        private SPFolder GetFolder()
        {
            if (string.IsNullOrEmpty(folderpath))
            {
                return Microsoft.SharePoint.SPContext.Current.List.RootFolder;
            }
            return Microsoft.SharePoint.SPContext.Current.Web.GetFolder(folderpath);
        }

        public object Execute()
        {
            SPFolder folder = this.GetFolder();

            ResultMetaData metaData = new ResultMetaData { Succeed = false };
            // Permission names are matched case-sensitively. Any unknown value leaves Succeed
            // false.
            switch (permission)
            {
                case "add":
                    // Only an exact empty string checks the list itself. A null path is not equal
                    // to "", so it reaches the folder checks with the root folder, whose Item is
                    // null, and gives false.
                    if (folderpath == "")
                    {
                        if (SPContext.Current.List.DoesUserHavePermissions(SPBasePermissions.AddListItems))
                        {
                            metaData.Succeed = true;
                        }
                        break;
                    }
                    if (folder.Item == null)
                    {
                        break;
                    }
                    if (folder.Item.DoesUserHavePermissions(SPBasePermissions.AddListItems))
                    {
                        metaData.Succeed = true;
                    }
                    break;
                case "edit":
                    // Edit falls back to the list permission when the folder has no item, for
                    // example the root folder.
                    if (folder.Item != null)
                    {
                        if (folder.Item.DoesUserHavePermissions(SPBasePermissions.EditListItems))
                        {
                            metaData.Succeed = true;
                        }
                        break;
                    }
                    if (SPContext.Current.List.DoesUserHavePermissions(SPBasePermissions.EditListItems))
                    {
                        metaData.Succeed = true;
                    }
                    break;
                case "ListManager":
                    if (SPContext.Current.List.DoesUserHavePermissions(SPBasePermissions.ManageLists))
                    {
                        metaData.Succeed = true;
                    }
                    break;
                default:
                    break;
            }
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Serialize(metaData);
        }
    }

    /// <summary>
    /// Succeed stays true unless the list requires checkout and some targeted file is not checked
    /// out.
    /// </summary>
    public class IsAllItemsCheckedOut : ICommand
    {
        private string folderpath;
        private string args;
        public IsAllItemsCheckedOut(string folderpath, string args)
        {
            this.folderpath = folderpath;
            this.args = args;
        }

        public object Execute()
        {
            ResultMetaData metaData = new ResultMetaData { Succeed = true };
            // The check is a text search of the list's property XML. An index of 0 is not counted
            // as found.
            if (SPContext.Current.List.PropertiesXml.IndexOf("RequireCheckout=\"True\"") > 0)
            {
                bool IsFolderCheckedOut = true;
                if (args == "All")
                {
                    SPFolder folder;
                    if (string.IsNullOrEmpty(folderpath))
                    {
                        folder = Microsoft.SharePoint.SPContext.Current.List.RootFolder;
                    }
                    else
                    {
                        folder = Microsoft.SharePoint.SPContext.Current.Web.GetFolder(folderpath);
                    }
                    IsFolderCheckedOut = this.isFolderFilsCheckedOut(folder);
                }
                else
                {
                    // args has the form "ids itemfolderseperate folder-ids", with '|' between IDs.
                    // For example, "3|5|itemfolderseperate|7|9" gives item IDs 3 and 5. Folder IDs
                    // start one character after the marker, skipping the '|' that follows it,
                    // which gives 7 and 9. If the marker is missing, IndexOf returns -1 and
                    // Substring throws.
                    string[] itemstrList = args.Substring(0, args.IndexOf("itemfolderseperate")).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    string folderIdsText = ((args.IndexOf("itemfolderseperate") + 1 + "itemfolderseperate".Length) < args.Length) ? args.Substring(args.IndexOf("itemfolderseperate") + 1 + "itemfolderseperate".Length) : "";

                    string[] folderstrList = string.IsNullOrEmpty(folderIdsText) ? null : folderIdsText.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    List<int> itemids = Array.ConvertAll<string, int>(itemstrList, Convert.ToInt32).ToList();
                    if (folderstrList != null && folderstrList.Length > 0)
                    {
                        List<int> folderids = Array.ConvertAll<string, int>(folderstrList, Convert.ToInt32).ToList();
                        // Union drops IDs that were both selected directly and found under a
                        // selected folder, or found in nested folders.
                        itemids = itemids.Union(BatchCheckinUtility.GetItemIdsInFolder(SPContext.Current.List, folderids.ToArray())).ToList();
                    }

                    foreach (int id in itemids)
                    {
                        // Any item whose file is not checked out makes the result false, and the
                        // loop stops there.
                        if (SPContext.Current.List.GetItemById(id).File.CheckOutType == SPFile.SPCheckOutType.None)
                        {
                            IsFolderCheckedOut = false;
                            break;
                        }
                    }
                }
                metaData.Succeed = IsFolderCheckedOut;
            }
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Serialize(metaData);
        }

        /// <summary>
        /// Checks the folder's files first, then its subfolders depth-first, skipping any subfolder
        /// named "Forms". It stops at the first file that is not checked out. An empty folder
        /// counts as fully checked out.
        /// </summary>
        protected bool isFolderFilsCheckedOut(SPFolder folder)
        {
            bool result = true;
            foreach (SPFile subFile in folder.Files)
            {
                if (subFile.CheckOutType == SPFile.SPCheckOutType.None)
                {
                    result = false;
                    break;
                }
            }

            if (result)
            {
                foreach (SPFolder subFolder in folder.SubFolders)
                {
                    if (subFolder.Name != "Forms")
                    {
                        result = this.isFolderFilsCheckedOut(subFolder);
                        if (!result)
                            break;
                    }

                }
            }
            return result;
        }
    }

    /// <summary>
    /// Succeed defaults to true, so every control name other than "UploadAndEdit" is reported as
    /// enabled. The list checked is SPContext.Current.List, not the stored list name.
    /// </summary>
    public class ListIsEnabledRibbonControl : ICommand
    {
        private string currentlist;
        object result;
        string controlname;
        public ListIsEnabledRibbonControl(string currentList, string controlName)
        {
            this.currentlist = currentList;
            this.controlname = controlName;
        }

        public object Execute()
        {
            ResultMetaData metaData = new ResultMetaData { Succeed = true };


            switch (this.controlname)
            {
                case "UploadAndEdit":
                    if (SPContext.Current.List.SchemaXml.Contains("ServerTemplate=\"2100\""))
                    {
                        metaData.Succeed = false;
                    }
                    break;
                default:
                    break;
            }

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Serialize(metaData);
        }

    }
}
