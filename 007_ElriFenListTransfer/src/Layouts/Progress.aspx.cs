/*
 * Code-behind for the copy or move progress page. On first load it sets localized captions on the
 * buttons and the page title. Before rendering, it sends the browser a JSON context object and
 * localized strings through ClientObjectRegister. The values come from the query string
 * (ProgressId, TargetUrl, IsMove) and from the current web and list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Microsoft.SharePoint.WebControls;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ElriFen.ListTransfer.Resource;
using System.Text;
using ElriFen.Web.UI.WebControls;

namespace ElriFen.ListTransfer.Layouts
{
    public class Progress : LayoutsPageBase
    {
        protected ClientObjectRegister ClientScriptRegister;

        protected HtmlInputButton Stop;

        protected HtmlInputButton GoToTarget;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Captions are set only on the first request.
            if (!IsPostBack)
            {
                this.Stop.Value = ElriFenListTransferCopyItemPageRes.Cancel;
                this.GoToTarget.Value = ElriFenListTransferCopyItemPageRes.GoToTarget;
                this.Title = ElriFenListTransferCopyItemPageRes.Processing;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            //If the browser is opened in new page,the session will be null untill the SharePoint object(eg. Web, Site object) is referenced.
            base.RightsCheckMode = RightsCheckModes.NONE;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            StringBuilder script = new StringBuilder("var SPBListTransferContext_Progress_Var = ");
            Dictionary<string,object> context = new Dictionary<string,object>();

            // ProgressId is passed through unchanged and is serialized as null if it is absent.
            context["ProgressId"] = this.Page.Request.QueryString["ProgressId"];
            // The handler URL is the current web URL followed by the layouts path, the project
            // name and ListTransferHandler.ashx.
            context["SourceWebUrl"] = String.Format("{0}/_layouts/15/{1}/ListTransferHandler.ashx", this.Web.Url, ProjectGlobal.ProjectName);

            // TargetUrl must be an absolute URL: new Uri throws on a missing or relative value,
            // which fails the render. AbsoluteUri returns the URL in normalized, escaped form.
            context["Target"] = new Uri(this.Request.QueryString["TargetUrl"]).AbsoluteUri;

            System.Web.Script.Serialization.JavaScriptSerializer jssSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            script.Append(jssSerializer.Serialize(context));

            string isMoveStr = this.Page.Request.QueryString["IsMove"];

            // The script defines a global variable holding the serialized context. The fixed key
            // stops the same block being registered twice for this page type.
            Page.ClientScript.RegisterClientScriptBlock(this.Page.GetType(), "SPBListTransferContext_Progress_Var", script.ToString(), true);

            this.ClientScriptRegister.AddResource("CopyProgress_Complete", ElriFenListTransferCopyItemPageRes.CopyProgress_Complete);
            
            // Any IsMove value other than "True" (case ignored), including a missing one, means
            // copy. All four branches fill the same CopyProgress_Status key, so the client reads a
            // single key. The text differs between document libraries and other lists; for
            // example, IsMove=true on a custom list gives MoveProgress_Status_Items.
            if (!"True".Equals(isMoveStr , StringComparison.OrdinalIgnoreCase))
            {
                // If there is no current list, the is test is false and the items wording is used.
                if (Microsoft.SharePoint.SPContext.Current.List is SPDocumentLibrary)
                {
                    this.ClientScriptRegister.AddResource("CopyProgress_Status", ElriFenListTransferCopyItemPageRes.CopyProgress_Status);
                }
                else
                {
                    this.ClientScriptRegister.AddResource("CopyProgress_Status", ElriFenListTransferCopyItemPageRes.CopyProgress_Status_Items);
                }
            }
            else
            {
                if (Microsoft.SharePoint.SPContext.Current.List is SPDocumentLibrary)
                {
                    this.ClientScriptRegister.AddResource("CopyProgress_Status", ElriFenListTransferCopyItemPageRes.MoveProgress_Status);
                }
                else
                {
                    this.ClientScriptRegister.AddResource("CopyProgress_Status", ElriFenListTransferCopyItemPageRes.MoveProgress_Status_Items);
                }
            }

            this.ClientScriptRegister.AddResource("CopyProgress_Warning", ElriFenListTransferCopyItemPageRes.CopyProgress_Warning);
            this.ClientScriptRegister.AddResource("OK", ElriFenListTransferCopyItemPageRes.OK);
            this.ClientScriptRegister.AddResource("CopyProgress_Comfirm", ElriFenListTransferCopyItemPageRes.CopyProgress_Comfirm);
            this.ClientScriptRegister.AddResource("Complete", ElriFenListTransferCopyItemPageRes.Complete);
            this.ClientScriptRegister.AddResource("Expand", ElriFenListTransferCopyItemPageRes.Expand);
            this.ClientScriptRegister.AddResource("Collapse", ElriFenListTransferCopyItemPageRes.Collapse);
            this.ClientScriptRegister.AddResource("Processing", ElriFenListTransferCopyItemPageRes.Processing);

            this.ClientScriptRegister.AddControl(this.Stop);
        }
    }
}
