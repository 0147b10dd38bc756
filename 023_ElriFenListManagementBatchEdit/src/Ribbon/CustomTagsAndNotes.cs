/*
 * Builds a one-item ribbon submenu that opens the tags-and-notes action, for signed-in users only.
 * It follows the same pattern as the other ribbon controls here. OnLoad forces child creation,
 * CreateChildControls assembles a SubMenuTemplate holding one MenuItemTemplate, and Render emits
 * only those children.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

using Microsoft.Web.CommandUI;
using System.Web.UI.WebControls.WebParts;
using System.Linq.Expressions;
using ElriFen.ListManagement.BatchEdit;
using ElriFen.ListManagement.BatchEdit.Resource;


namespace ElriFen.ListManagement.BatchEdit.Ribbon
{
    public class CustomTagsAndNotes : WebControl
    {
        protected override void OnLoad(EventArgs e)
        {
            this.EnsureChildControls();
            base.OnLoad(e);
        }

        protected override void CreateChildControls()
        {
            // No user means no submenu is added and the control renders empty.
            if (SPContext.Current.Web.CurrentUser != null)
            {
                SubMenuTemplate itemsGroup = new SubMenuTemplate();
                itemsGroup.ID = "CustomActionCustomTagsAndNotes";
                itemsGroup.Description = PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.Ribbon_TagsAndNotesGroup;
                itemsGroup.Text = PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.Ribbon_TagsAndNotesGroup;
              
                // Sequence 12 orders this group after entries with lower values such as the
                // metadata group's 10. ImageUrl is set to an empty string, so the group itself
                // gets no icon.
                itemsGroup.Sequence = 12;
                itemsGroup.ImageUrl = "";

                MenuItemTemplate tagsAndNotesItem = new MenuItemTemplate();
                tagsAndNotesItem.ID = "CustomActionTagsAndNotes";
                tagsAndNotesItem.Text = PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.Ribbon_TagsAndNotes;
                tagsAndNotesItem.Description = PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.Ribbon_TagsAndNotes;
                tagsAndNotesItem.Sequence = 2;
                // Clicking calls this client-side function path, so the page script must define it
                // under exactly this name.
                tagsAndNotesItem.ClientOnClickScript = "ListManagementButton.SharePoint.Ribbon.CustomTabDocLib.TagsAndNotesGroup.Controls.TagAndNoteActivity()";
                tagsAndNotesItem.ImageUrl = "/_layouts/15/ElriFen.ListManagement.BatchEdit/img/tag32.png";

                itemsGroup.Controls.Add(tagsAndNotesItem);
                this.Controls.Add(itemsGroup);

            }
        }
        /// <summary>
        /// Writes the submenu without any wrapping element of the control's own.
        /// </summary>
        protected override void Render(HtmlTextWriter output)
        {
            this.RenderChildren(output);
        }
    }
}
