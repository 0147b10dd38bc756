/*
 * Adds a paste entry to a SharePoint list toolbar menu. Its client click runs
 * ElriFen_ListTransfer_Ribbon.paste with a JSON object describing the current list and web. The
 * object holds only ListId and WebUrl on sites with a UI version above 3, except in picture
 * libraries. Those libraries and older UI versions also receive the view id and the RootFolder
 * request value.
 */
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Security.Permissions;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using System.Web.Script.Serialization;
using System.Web.Compilation;
using System.ComponentModel;
using ElriFen.ListTransfer.Resource;

namespace ElriFen.ListTransfer.WebControls
{
    public class PasteActionItem : ToolBarMenuButton
    {
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            MenuItemTemplate item = new MenuItemTemplate();
            Controls.Add(item);
            item.ID = Constants.PasteActionItemV3Id;
            item.Text = ElriFenListTransferRes.PasteActionItem_Title;
            item.Description = ElriFenListTransferRes.PasteActionItem_Description;
            item.ImageUrl = Constants.Paste32ImageUrl;
            // Without a current web or list, the URL is empty, so the item has no click action.
            item.ClientOnClickNavigateUrl = GetRedirectUrl();
        }

        /// <summary>
        /// 获取点击按钮之后要定向的页面Url。
        /// </summary>
        /// <returns></returns>
        private string GetRedirectUrl()
        {
            string url = string.Empty;
            if (Web != null && List != null)
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                // Picture libraries always take the older form, even on newer sites.
                if (Web.UIVersion > 3 && List.BaseTemplate != SPListTemplateType.PictureLibrary)
                {
                    var qryObject = new { ListId = List.ID.ToString(), WebUrl = Web.Url };
                    // The anonymous object is serialized as a JSON object literal and passed to
                    // the script function as its single argument.
                    url = string.Format("javascript:ElriFen_ListTransfer_Ribbon.paste({0});", js.Serialize(qryObject));
                }
                else
                {
                    // RootFolder comes from the current request and is serialized as null when the
                    // request has no such value.
                    var qryObject = new { ListId = List.ID.ToString(), ViewId = ViewId.ToString(), RootFolder = Page.Request["RootFolder"], WebUrl = Web.Url };
                    url = string.Format("javascript:ElriFen_ListTransfer_Ribbon.paste({0})", js.Serialize(qryObject));
                }
            }

            return url;
        }

    }
}
