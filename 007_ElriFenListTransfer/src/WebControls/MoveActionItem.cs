/*
 * Adds a move entry to a toolbar menu button, with title and description chosen by whether the
 * current list is a document library, and a click that runs client script. The script either acts
 * on the ribbon selection or opens an item picker given the list, view, root folder and web URL
 * serialized as JSON.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using System.Web.Script.Serialization;
using ElriFen.ListTransfer.Resource;
namespace ElriFen.ListTransfer.WebControls
{
    public class MoveActionItem : ToolBarMenuButton
    {
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            MenuItemTemplate moveMenuItem = new MenuItemTemplate();
            base.Controls.Add(moveMenuItem);
            moveMenuItem.ID = Constants.MoveActionItemV3Id;
            moveMenuItem.Text = this.ActionTitle;
            moveMenuItem.Description = this.ActionDescription;
            moveMenuItem.ImageUrl = Constants.Move32ImageUrl;
            moveMenuItem.ClientOnClickNavigateUrl = this.GetRedirectUrl();
        }
        /// <summary>
        /// Item wording is the fallback when there is no list or the list is not a document
        /// library; ActionDescription follows the same rule.
        /// </summary>
        private string ActionTitle
        {
            get
            {
                string title = ElriFenListTransferRes.MoveActionItem_Title;
                if (base.List != null && base.List.BaseType == SPBaseType.DocumentLibrary)
                {
                    title = ElriFenListTransferRes.MoveActionDocument_Title;
                }
                return title;
            }
        }
        private string ActionDescription
        {
            get
            {
                string title = ElriFenListTransferRes.MoveActionItem_Description;
                if (base.List != null && base.List.BaseType == SPBaseType.DocumentLibrary)
                {
                    title = ElriFenListTransferRes.MoveActionDocument_Description;
                }
                return title;
            }
        }
        private string GetRedirectUrl()
        {
            string url = string.Empty;
            // Without both a web and a list no script is attached and the URL stays empty.
            if (base.Web != null && base.List != null)
            {
                // Webs with UI version above 3 use the ribbon selection, except picture libraries
                // and surveys, which open the item picker.
                if (base.Web.UIVersion > 3 && base.List.BaseTemplate != SPListTemplateType.PictureLibrary
                    && base.List.BaseTemplate != SPListTemplateType.Survey)
                {
                    url = "javascript:ElriFen_ListTransfer_Ribbon.moveItems();";
                }
                else
                {
                    // rootFolder is the raw RootFolder request value and is null when absent; the
                    // serializer emits it as JSON null and escapes every string, so the object can
                    // sit directly inside the script call.
                    var selectArguments = new
                    {
                        listId = base.List.ID.ToString(),
                        viewId = base.ViewId.ToString(),
                        rootFolder = base.Page.Request["RootFolder"],
                        webUrl = base.Web.Url
                    };
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    url = string.Format("javascript:ElriFen_ListTransfer_Ribbon.moveItemSelect({0})", serializer.Serialize(selectArguments));
                }
            }
            return url;
        }
    }
}
