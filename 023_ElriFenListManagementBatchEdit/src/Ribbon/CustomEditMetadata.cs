/*
 * Builds a ribbon submenu of batch-edit actions for the current list, and only when a user is
 * signed in. OnLoad forces CreateChildControls to run, which fills a SubMenuTemplate with
 * MenuItemTemplate entries. Each entry runs a named client-side handler when clicked. The group
 * always holds the classify and one-by-one items. The edit-all item is added only when
 * ProjectGlobal.UserIsHasEditAllPermission approves the current list. Render writes only the child
 * controls and no tag for the control itself.
 */
using System;
using System.Collections.Generic;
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
    public class CustomEditMetadata : WebControl
    {
        /// <summary>
        /// Builds the child controls during Load rather than waiting for the later on-demand call,
        /// so the menu exists before base.OnLoad and any later page stage reads Controls.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            this.EnsureChildControls();
            base.OnLoad(e);
        }

        protected override void CreateChildControls()
        {
            // Anonymous requests get no menu at all: Controls stays empty and Render outputs
            // nothing.
            if (SPContext.Current.Web.CurrentUser != null )
            {
                SubMenuTemplate itemsGroup = new SubMenuTemplate();
                itemsGroup.ID = "CustomActionMassEdit";
                itemsGroup.Description = PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataMassEditDescription;
                itemsGroup.Text = PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataMassEditTitle;
                // Sequence places this group among sibling ribbon entries; the three items below
                // use 1, 2 and 3, so they appear as classify, one-by-one, edit all.
                itemsGroup.Sequence = 10;
                itemsGroup.ImageUrl = "/_layouts/15/ElriFen.ListManagement.BatchEdit/img/edit-Metadata.png";

                //Classify
                MenuItemTemplate editMetadataItem = new MenuItemTemplate();
                editMetadataItem.ID = "CustomActionEditMetadata";
                editMetadataItem.Text = PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataSplitButtonMetadataText;
                editMetadataItem.Description = PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataSplitButtonMetadataDescripttion;
                editMetadataItem.Sequence = 1;
                // Clicking runs this JavaScript call in the browser, so a function with this exact
                // dotted name must be defined on the page.
                editMetadataItem.ClientOnClickScript = "ElriFen.ListManagement.BatchEdit.PictureClassifyHandler()";
                editMetadataItem.ImageUrl = "/_layouts/15/ElriFen.ListManagement.BatchEdit/img/edit-Metadata.png";
                
                //One by One
                MenuItemTemplate onebyoneItem = new MenuItemTemplate();
                onebyoneItem.ID = "CustomActionOneByOne";
                onebyoneItem.Text = PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataSplitButtonEditOnebyOneText;
                onebyoneItem.Description = PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataSplitButtonEditOnebyOneDescription;
                onebyoneItem.Sequence = 2;
                onebyoneItem.ClientOnClickScript = "ElriFen.ListManagement.BatchEdit.PictureClassifyOneByOneHandler()";
                onebyoneItem.ImageUrl = " /_layouts/15/ElriFen.ListManagement.BatchEdit/img/edit-OnebyOne.png";
                
                //Edit All
                MenuItemTemplate editAllItem = new MenuItemTemplate();
                editAllItem.ID = "CustomActionEditAll";
                editAllItem.Text = PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataEditAllText;
                editAllItem.Description = PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataEditAllDescription;
                editAllItem.Sequence = 3;
                editAllItem.ClientOnClickScript = "ElriFen.ListManagement.BatchEdit.ClassifyAllHandler();";
                editAllItem.ImageUrl = "/_layouts/15/ElriFen.ListManagement.BatchEdit/img/edit-All.png";
                var itemCount = SPContext.Current.List.ItemCount;

                // Only these two items are unconditional; adding them before the permission check
                // keeps their order whatever the check returns.
                itemsGroup.Controls.Add(editMetadataItem);
                itemsGroup.Controls.Add(onebyoneItem);

                // When this returns false the edit-all item is built but never attached, so it
                // neither renders nor appears in the group.
                if (ProjectGlobal.UserIsHasEditAllPermission(SPContext.Current.List))
                    itemsGroup.Controls.Add(editAllItem);
                this.Controls.Add(itemsGroup);

            }
        }
        /// <summary>
        /// Skips the WebControl begin/end tags so that only the submenu markup reaches the output.
        /// </summary>
        protected override void Render(HtmlTextWriter output)
        {
            this.RenderChildren(output);
        }
    }
}
