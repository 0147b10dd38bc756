/*
 * Lists one page of the current list view's items inside a dialog and lets the user pick items for
 * a transfer. Page_Load reads the page index and view row limit, and those two values drive the
 * lazily loaded item collection and the paging links. Folder rows, the parent-folder link and the
 * paging links all point back to SelectItem.aspx with the current list, view and "op" value.
 * Clicking Next redirects to CopyItem.aspx with the selected ids.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.ListTransfer.Service;
using ElriFen.ListTransfer.Data;
using Microsoft.SharePoint.Taxonomy;
using System.Web;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;
using ElriFen.ListTransfer.Resource;

namespace ElriFen.ListTransfer.Layouts
{
    public class SelectPicture : LayoutsPageBase
    {
        protected global::ElriFen.Web.UI.WebControls.ClientObjectRegister ClientScriptRegister;
        protected global::System.Web.UI.WebControls.Button ButtonNext;
        protected global::System.Web.UI.WebControls.Button ButtonCancel;

        /// <summary>
        /// Zero-based page index, taken from the "page" query value and otherwise 0.
        /// </summary>
        protected uint CurrentPage = 0;
        /// <summary>
        /// Rows per page, copied from the current view's RowLimit.
        /// </summary>
        protected uint PageSize = 0;
        /// <summary>
        /// Last zero-based page index. For example, 20 items with a row limit of 10 gives (20 - 1)
        /// / 10 = 1, so the pages are 0 and 1.
        /// </summary>
        protected int MaxPageNum = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This must run before MaxPageNum is computed, because MaxPageNum divides by PageSize.
            PageSize = this.CurrentList.GetView(SPContext.Current.ViewContext.ViewId).RowLimit;

            if (this.Request.QueryString["page"] != null)
            {
                // A non-numeric or negative value makes uint.Parse throw.
                CurrentPage = uint.Parse(this.Request.QueryString["page"]);
            }

            MaxPageNum = (int)((ViewItemService.Instance.CountOfItems(Web,
               SPContext.Current.ListId, SPContext.Current.ViewContext.ViewId, SPContext.Current.RootFolderUrl) - 1) / PageSize);

            Page.Title = ElriFenListTransferCopyItemPageRes.SelectItem_Title;
            this.ButtonNext.Text = ElriFenListTransferCopyItemPageRes.Next;
            this.ButtonCancel.Text = ElriFenListTransferCopyItemPageRes.Cancel;
        }
        /// <summary>
        /// True when the folder being shown is the list's own root folder.
        /// </summary>
        protected bool IsRootFolder
        {
            get
            {
                return SPContext.Current.List.RootFolder.ServerRelativeUrl == SPContext.Current.RootFolderUrl;
            }
        }
        /// <summary>
        /// Opens the parent of the current folder and resets the page index to 0.
        /// </summary>
        protected string PrevFolderUrl
        {
            get
            {
                return string.Format("SelectItem.aspx?List={0}&View={1}&RootFolder={2}&page={3}&isdlg=1&op={4}",
                               SPContext.Current.ListId.ToString(),
                               SPContext.Current.ViewContext.ViewId.ToString(),
                               HttpUtility.UrlEncode(SPContext.Current.Web.GetFolder(SPContext.Current.RootFolderUrl).ParentFolder.ServerRelativeUrl),
                               0,
                               HttpUtility.UrlEncode(Request.QueryString["op"]));
            }
        }
        /// <summary>
        /// A folder becomes a link that reopens this page inside that folder. The link has no
        /// "page" value, so the page index goes back to 0. Other items return their display HTML
        /// unchanged.
        /// </summary>
        protected string ItemToHtml(FieldValue field)
        {
            if (field.Item.IsFolder)
            {
                return string.Format("<a href='SelectItem.aspx?List={0}&View={1}&RootFolder={2}&isdlg=1&op={3}' target='_self'>{4}</a>",
                               SPContext.Current.ListId.ToString(),
                               SPContext.Current.ViewContext.ViewId.ToString(),
                               HttpUtility.UrlEncode(field.Item.Url),
                               HttpUtility.UrlEncode(Request.QueryString["op"]),
                               field.DispalyAsHtml
                               );
            }
            else
            {
                return field.DispalyAsHtml;
            }
        }




        /// <summary>
        /// Same folder and view, one page further on. For example, page 2 links to page 3.
        /// </summary>
        protected string NextPageUrl
        {
            get
            {
                return string.Format("SelectItem.aspx?List={0}&View={1}&RootFolder={2}&page={3}&isdlg=1&op={4}",
                               SPContext.Current.ListId.ToString(),
                               SPContext.Current.ViewContext.ViewId.ToString(),
                               HttpUtility.UrlEncode(SPContext.Current.RootFolderUrl),
                               (uint)(this.CurrentPage + 1), HttpUtility.UrlEncode(Request.QueryString["op"]));
            }
        }
        /// <summary>
        /// Same folder and view, one page back.
        /// </summary>
        protected string PrevPageUrl
        {
            get
            {
                return string.Format("SelectItem.aspx?List={0}&View={1}&RootFolder={2}&page={3}&isdlg=1&op={4}",
                               SPContext.Current.ListId.ToString(),
                               SPContext.Current.ViewContext.ViewId.ToString(),
                               HttpUtility.UrlEncode(SPContext.Current.RootFolderUrl),
                               (uint)(this.CurrentPage - 1), HttpUtility.UrlEncode(Request.QueryString["op"]));
            }
        }

        private ViewItemCollection viewItemCollection;
        /// <summary>
        /// Loaded on first access and cached for the rest of the request. It must be read after
        /// Page_Load has set CurrentPage, or it holds page 0.
        /// </summary>
        protected ViewItemCollection ItemsCollection
        {
            get
            {
                if (viewItemCollection == null)
                {
                    viewItemCollection = ViewItemService.Instance.GetViewItemCollection(Web, SPContext.Current.ListId,
                       SPContext.Current.ViewContext.ViewId, CurrentPage,
                       SPContext.Current.RootFolderUrl);
                }

                return viewItemCollection;
            }
        }

        protected SPList CurrentList
        {
            get { return SPContext.Current.List; }
        }

        protected string SelectItemDec
        {
            get
            {
                return ElriFenListTransferCopyItemPageRes.SelectItem_File;
            }
        }
        protected string SelectItemError
        {
            get
            {
                return ElriFenListTransferCopyItemPageRes.SelectItem_Error;
            }
        }

        /// <summary>
        /// Builds the CopyItem.aspx URL under the project's _layouts folder. The posted
        /// "SelectedItems" form value becomes the ids parameter, and "op" is passed on unchanged.
        /// Response.Redirect then ends the current request.
        /// </summary>
        protected void ButtonNext_Click(object sender, EventArgs e)
        {
            string targetPageUrl = "{0}/_layouts/{1}/CopyItem.aspx?List={2}&RootFolder={3}&ids={4}&op={5}&IsDlg=1";
            targetPageUrl = string.Format(targetPageUrl, this.Web.Url, ProjectGlobal.ProjectName, SPContext.Current.ListId.ToString(), SPContext.Current.RootFolderUrl, this.Request.Form["SelectedItems"], this.Request.QueryString["op"]);
            this.Response.Redirect(targetPageUrl);
        }

    }
}
