/*
 * Adds one settings menu item whose click runs the client function
 * ElriFen.ListManagement.SettingHandler. The item is added only for a signed-in user who can
 * manage the current list. The control writes no markup of its own besides that item.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using ElriFen.ListManagement.Core;
using ElriFen.ListManagement.Basic.Resource;
using Microsoft.SharePoint.Utilities;


namespace ElriFen.ListManagement.Ribbon
{
    public class CustomSetting : WebControl
    {
        protected override void OnLoad(EventArgs e)
        {
            // Building the children during load, rather than on demand at render, makes the menu
            // item exist early in the page lifecycle.
            EnsureChildControls();         
            base.OnLoad(e);
        }
        protected override void CreateChildControls()
        {
            var currentUser = SPContext.Current.Web.CurrentUser;
            // An anonymous visitor has no CurrentUser, so the item is never added for them.
            if (currentUser != null && SPContext.Current.List.DoesUserHavePermissions(SPBasePermissions.ManageLists, true))
            {
                MenuItemTemplate settingMenuItem = new MenuItemTemplate
                {
                    ID = "ElriFen.ListManagement.Basic.CustomActionSetting",
                    Text = Common.ActionDocumentSettings_Title,
                    Description = Common.RibbonGroupSettingDescription,
                    Sequence = 803,
                    ClientOnClickScript = "ElriFen.ListManagement.SettingHandler()",
                    ImageUrl = "/_layouts/15/ElriFen.ListManagement.Basic/img/settings32.png"
                };
                Controls.Add(settingMenuItem);
            }
        }
        /// <summary>
        /// Renders only the child controls, so no wrapping tag from WebControl is written.
        /// </summary>
        protected override void Render(HtmlTextWriter output)
        {
            RenderChildren(output);
        }
    }
}
