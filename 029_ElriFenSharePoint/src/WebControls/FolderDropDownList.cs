using System;
using System.Text;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using System.Web;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// Class for displaying folders in a drop down list.
    /// </summary>
    public class FolderDropDownList : DropDownList
    {
        /// <summary>
        /// Gets or sets the root folder.
        /// </summary>
        /// <value>The root folder.</value>
        public SPFolder RootFolder
        {
            get { return rootFolder; }
            set
            {
                rootFolder = value;
                // Save the selection before clearing, because Clear drops it; it is restored only
                // when the same folder id exists in the rebuilt list.
                string selectedValue = this.SelectedValue;
                this.Items.Clear();
                if (rootFolder != null)
                {
                    // The root is added at level 0, so its text carries no dashes.
                    this.AddFolder(rootFolder, 0);
                    if (selectedValue != null && this.Items.FindByValue(selectedValue) != null)
                    {
                        this.SelectedValue = selectedValue;
                    }
                }
            }
        }  // FolderDropDownList.RootFolder.

        private SPFolder rootFolder;

        /// <summary>
        /// Adds the folder.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="level">The level.</param>
        private void AddFolder(SPFolder folder, int level)
        {
            ListItem item = new ListItem();
            // SelectedFolderId parses this text form of UniqueId back into a Guid.
            item.Value = String.Format("{0}", folder.UniqueId);
            StringBuilder valueBuilder = new StringBuilder();
            // Each level prefixes "--", so a folder at level 2 reads "----Name".
            if (level > 0)
            {
                for (int i = 0; i < level; i++)
                {
                    valueBuilder.Append("--");
                }
            }
            // The root shows its list's title; if the list lookup throws or finds nothing, the
            // folder name is used instead.
            if (folder == this.RootFolder)
            {
                SPList list = null;
                try
                {
                    list = folder.ParentWeb.Lists[folder.ParentListId];
                }
                catch { }
                if (list != null)
                {
                    valueBuilder.Append(list.Title);
                }
                else
                {
                    valueBuilder.Append(folder.Name);
                }
            }
            else
            {
                valueBuilder.Append(folder.Name);
            }

            item.Text = valueBuilder.ToString();
            this.Items.Add(item);
            // Depth-first, so each subfolder appears right after its parent; only existing
            // subfolders with a "vti_listbasetype" property are listed.
            foreach (SPFolder subFolder in folder.SubFolders)
            {
                if (subFolder.Exists && subFolder.Properties.ContainsKey("vti_listbasetype"))
                {
                    AddFolder(subFolder, level + 1);
                }
            }
        } // FolderDropDownList.AddFolder(...).

        /// <summary>
        /// Gets the name of the selected folder.
        /// </summary>
        /// <value>The name of the selected folder.</value>
        public string SelectedFolderName
        {
            get
            {
                string name = this.SelectedItem != null ? this.SelectedItem.Text : String.Empty;
                // take care of level names
                while (name.StartsWith("--"))
                {
                    name = name.Substring(2);
                }
                return name;
            }
        } // FolderDropDownList.SelectedFolderName.

        /// <summary>
        /// Gets the selected folder id.
        /// </summary>
        /// <value>The selected folder id.</value>
        public Guid SelectedFolderId
        {
            get
            {
                // Guid.Empty when nothing is selected.
                return !String.IsNullOrEmpty(this.SelectedValue) ? new Guid(this.SelectedValue) : Guid.Empty;
            }
        } // FolderDropDownList.SelectedFolderId.

        /// <summary>
        /// Raises the <see cref="E:PreRender"/> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        } // FolderDropDownList.OnPreRender(...).
    } // class FolderDropDownList.
} // namespace ElriFen.SharePoint.WebControls.
