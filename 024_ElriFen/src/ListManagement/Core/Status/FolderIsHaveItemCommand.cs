/*
 * Command that reports, as JSON, whether a folder has anything beneath it. The folder comes from
 * the stored path, or from the current list's root folder when the path is empty. The answer rests
 * on a recursive ID query, while the message carries the folder's own ItemCount.
 */
using System.Collections.Generic;
using System.Data;
using Microsoft.SharePoint;
using System.Web.Script.Serialization;
using ElriFen.ListManagement.Core;

namespace ElriFen.ListManagement.Core.Status
{
    public class FolderIsHaveItemCommand : ICommand
    {
        private string folderpath;
        object result;

        public FolderIsHaveItemCommand(string folderpath)
        {
            this.folderpath = folderpath;
        }

        private SPFolder GetFolder()
        {
            if (string.IsNullOrEmpty(folderpath))
            {
                // An empty path means the top of the current list.
                return Microsoft.SharePoint.SPContext.Current.List.RootFolder;
            }
            return Microsoft.SharePoint.SPContext.Current.Web.GetFolder(folderpath);
        }

        public object Execute()
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            SPFolder folder = GetFolder();
            // Succeed is decided by the recursive count, but Message holds folder.ItemCount.
            // ItemCount counts only direct children, so the two numbers can differ.
            if (this.GetAllItemIds(SPContext.Current.List, folder).Count > 0)
            {
                result = serializer.Serialize(new ResultMetaData
                {
                    Succeed = true,
                    Message = folder.ItemCount.ToString()
                });
            }
            else
            {
                result = serializer.Serialize(new ResultMetaData
                {
                    Succeed = false,
                    Message = folder.ItemCount.ToString()
                });
            }
            return result;
        }

        /// <summary>
        /// The 'RecursiveAll' scope returns folders as well as items at every depth. A folder
        /// holding only empty subfolders therefore still counts as non-empty.
        /// BatchCheckinUtility.GetItemIdsInFolder uses 'Recursive' instead.
        /// </summary>
        protected List<int> GetAllItemIds(SPList sourceList, SPFolder folder)
        {
            List<int> itemIDs = new List<int>();
            var query = new SPQuery()
            {
                Folder = folder,
                ViewXml = @"
                <View Scope='RecursiveAll'>
                  <Query>
                  </Query>
                </View>                  
                ",
                ViewFields = "<FieldRef Name='ID' />"
            };
            SPListItemCollectionPosition itemCollectionPosition = new SPListItemCollectionPosition(string.Empty);

            DataTable table = sourceList.GetDataTable(query, SPListGetDataTableOptions.None, out itemCollectionPosition);
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    itemIDs.Add((int)row[0]);
                }
            }
            return itemIDs;
        }
    }
}
