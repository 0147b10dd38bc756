/*
 * Adds a single upload-and-edit menu item to the ribbon when the signed-in user may add items to
 * the current list. The item calls a client-side handler on click. A client-side HiddenScript
 * decides in the browser whether the item is hidden.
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
    public class CustomUploadAndEdit : WebControl
    {
        protected override void OnLoad(EventArgs e)
        {
            this.EnsureChildControls();
            base.OnLoad(e);
        }

        protected override void CreateChildControls()
        {
            // Both conditions must hold. A signed-in user without the AddListItems right on
            // SPContext.Current.List gets no item.
            if (SPContext.Current.Web.CurrentUser != null && SPContext.Current.List.DoesUserHavePermissions(SPBasePermissions.AddListItems, true))
            {               

                MenuItemTemplate importFileItem = new MenuItemTemplate();
                importFileItem.ID = "CustomActionUploadAndEdit";
                importFileItem.Text = PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataUploadAndEditText;
                importFileItem.Description = PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataUploadAndEditDescription;
                importFileItem.Sequence = 803;
                importFileItem.ClientOnClickScript = "ElriFen.ListManagement.BatchEdit.PictureUploadAndEditHandler()";
                // The browser evaluates this expression. It is false only when getIsIE() is true
                // and getIsIE64() is false. For example, IE true and IE64 true gives !(true &&
                // false), which is true.
                importFileItem.HiddenScript = "!(ElriFen.ListManagement.getIsIE() && !ElriFen.ListManagement.getIsIE64())";
                importFileItem.ImageUrl = "/_layouts/15/ElriFen.ListManagement.BatchEdit/img/import32.png";
               


                // The item is added straight to this control, with no SubMenuTemplate around it,
                // unlike the other ribbon controls.
                this.Controls.Add(importFileItem);
            }
        }
        protected override void Render(HtmlTextWriter output)
        {
            this.RenderChildren(output);
        }
    }
}
