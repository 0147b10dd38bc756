/*
 * Layouts page that builds a tree of webs and lists for the list named in the query string and
 * hands it to client script. During pre-render it writes one global JavaScript object. The object
 * holds the master page's OK button client id, when that button was found in CreateChildControls,
 * and the tree serialized as JSON text. The page's script reads both from that object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.ListTransfer.Data;
using ElriFen.ListTransfer.Service;

namespace ElriFen.ListTransfer.Pages
{
    public class SiteTreePage : LayoutsPageBase
    {
        protected Button OkButton;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            OkButton = Master.FindControl("OkButton") as Button;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The parent URL is the web URL, a slash and the list's root folder URL; the tree
            // service builds the tree from this location and the current list.
            string parentUrl = string.Format("{0}/{1}", Web.Url, CurrentList.RootFolder.Url);
            StringBuilder sb = new StringBuilder("var SPBListTransferContext_SiteTreePage_Var = {");

            if (OkButton != null)
            {
                sb.AppendFormat(" {0}:'{1}',", "OkButtonId", OkButton.ClientID);
            }

            Data.TreeNode rootNode = SiteTreeService.Instance.GetTreeWebAndList(parentUrl, CurrentList);

            JavaScriptSerializer srializer = new JavaScriptSerializer();

            // The serialized JSON is emitted as a script string literal, so the client receives a string
            // and must parse it again.
            sb.AppendFormat(" {0}:{1},",
                    "SiteTreeContent",
                    srializer.Serialize(srializer.Serialize(rootNode)));

            // The closing end:'' entry lets every earlier entry end with a comma without leaving a
            // stray comma before the closing brace.
            sb.Append(" end:''};");


            ClientScript.RegisterClientScriptBlock(this.Page.GetType(),
                 "SPBListTransferContext_SiteTreePage_Var", sb.ToString(), true);

        }

        private SPList _currentList;
        public SPList CurrentList
        {
            get
            {
                // The list is resolved once per page instance from the List query parameter, which
                // must hold a GUID. A missing or malformed value makes the Guid constructor throw.
                if (_currentList == null)
                {
                    string listId = Request.QueryString["List"];
                    _currentList = this.Web.Lists[new Guid(listId)];
                }

                return _currentList;
            }
        }

        public string PageTitle
        {
            get
            {
                return Resource.ElriFenListTransferRes.SiteTreePage_Title;
            }
        }

        public string Description
        {
            get
            {
                return Resource.ElriFenListTransferRes.SiteTreePage_Description;
            }
        }
    }
}
