/*
 * Adds one copy command to a list toolbar menu, titled and described for documents in document
 * libraries and for items elsewhere. Clicking it runs client script on the
 * ElriFen_ListTransfer_Ribbon object. Webs with UIVersion above 3 call copyItems, except for
 * survey lists. Otherwise the script calls copyItemSelect with a JSON object of list ID, view ID,
 * the request's RootFolder value and web URL.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.ListTransfer.Resource;

namespace ElriFen.ListTransfer.WebControls
{
    public class CopyActionItem : ToolBarMenuButton
    {
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            var item = new MenuItemTemplate();
            // The item is added to Controls before its properties are assigned; GetRedirectUrl
            // reads Web, List and the page request.
            Controls.Add(item);
            item.ID = Constants.CopyActionItemV3Id;
            item.Text = ActionTitle;
            item.Description = ActionDescription;
            item.ImageUrl = Constants.Copy32ImageUrl;
            item.ClientOnClickNavigateUrl = GetRedirectUrl();
        }
        private string ActionTitle
        {
            get
            {
                var title = ElriFenListTransferRes.CopyActionItem_Title;
                if (List != null && List.BaseType == SPBaseType.DocumentLibrary)
                {
                    title = ElriFenListTransferRes.CopyActionDocument_Title;
                }
                return title;
            }
        }
        private string ActionDescription
        {
            get
            {
                var title = ElriFenListTransferRes.CopyActionItem_Description;
                if (List != null && List.BaseType == SPBaseType.DocumentLibrary)
                {
                    title = ElriFenListTransferRes.CopyActionDocument_Description;
                }
                return title;
            }
        }
        private string GetRedirectUrl()
        {
            // Stays empty when no web or list context is available, leaving the menu item with no
            // click action.
            string url = string.Empty;

            if (Web != null && List != null)
            {
                if (Web.UIVersion > 3 && List.BaseTemplate != SPListTemplateType.Survey)
                {
                    url = @"javascript:ElriFen_ListTransfer_Ribbon.copyItems();";
                }
                else
                {
                    // Serializes as {"ListId":...,"ViewId":...,"RootFolder":...,"WebUrl":...}.
                    // RootFolder is null when the request has no such parameter.
                    var selectArguments = new { ListId = List.ID.ToString(), ViewId = ViewId.ToString(), RootFolder = this.Page.Request["RootFolder"], WebUrl = Web.Url };
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    url = string.Format("javascript:ElriFen_ListTransfer_Ribbon.copyItemSelect({0})", serializer.Serialize(selectArguments));
                }
            }

            return url;
        }
    }
}
