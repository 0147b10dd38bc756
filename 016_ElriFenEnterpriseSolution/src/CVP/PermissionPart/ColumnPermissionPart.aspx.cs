/*
 * Prepares the page that creates or edits a column permission part by emitting one JavaScript
 * object, SPBCVP, holding everything the client needs. OnInit resolves the resource, common and
 * column permission managers and reads the Site, Web and List ids from the query string. Page_Load
 * then builds the object from those ids and the managers' answers and registers it as a script
 * block.
 */
using System;
using System.Text;
using System.Web.Script.Serialization;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.CVP.SystemInterface.ColumnPermissionModule;
using ElriFen.CVP.SystemInterface.ResourceModule;
using ElriFen.CVP.SystemInterface.CommonModule;

namespace ElriFen.EnterpriseSolution.CVP.PermissionPart
{
    public partial class ColumnPermissionPart : System.Web.UI.Page
    {
        private Guid siteId;
        private Guid webId;
        private Guid listId;

        private IColumnPermissionManager ColumnPermissionManager { get; set; }
        private ICVPResourceManager CVPResourceManager { get; set; }
        private ICVPCommonManager CVPCommonManager { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            CVPResourceManager = (IocContext.GetInstance(this.Page.Server).ApplicationContext)[IocParams.CVPResourceManager] as ICVPResourceManager;
            CVPCommonManager = (IocContext.GetInstance(Server).ApplicationContext)[IocParams.CVPCommonManager] as ICVPCommonManager;
            ColumnPermissionManager = ColumnPermissionManager = (IocContext.GetInstance(Server).ApplicationContext)[IocParams.ColumnPermissionManager] as IColumnPermissionManager;
            // Site, Web and List are required; a missing or malformed value makes the Guid
            // constructor throw during init.
            siteId = new Guid(Request.QueryString["Site"]);
            webId = new Guid(Request.QueryString["Web"]);
            listId = new Guid(Request.QueryString["List"]);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            RegisterClientContext();
        }

        /// <summary>
        /// Any failure to parse ID, including its absence, maps to Guid.Empty, which makes isEdit
        /// false; a valid ID makes isEdit true and selects that part's config.
        /// </summary>
        private Guid PermissionPartId
        {
            get
            {
                try
                {
                    return new Guid(Request.QueryString["ID"]);
                }
                catch (Exception)
                {
                    return Guid.Empty;
                }
            }
        }

        private void RegisterClientContext()
        {
            var jsSerializer = new JavaScriptSerializer();

            StringBuilder json = new StringBuilder();
            json.Append("var SPBCVP={");
            // Guids are formatted in the hyphenated 32-digit form inside single quotes.
            json.AppendFormat("webID:'{0}',", this.webId);
            json.AppendFormat("listID:'{0}',", this.listId);
            json.AppendFormat("siteID:'{0}',", this.siteId);
            json.AppendFormat("isEdit:{0},", PermissionPartId != Guid.Empty ? "true" : "false");
            // These manager results are inserted verbatim, not serialized, so each one must
            // already return valid JavaScript or JSON text.
            json.AppendFormat("fieldsInfo:{0},", CVPCommonManager.GetFieldsInfoOfList(this.siteId, this.webId, this.listId));
            json.AppendFormat("mainPageUrl:'ColumnPermissionMainForm.aspx?List={0}',", this.listId);
            // Only the resource dictionary is serialized here, becoming a JSON object.
            json.AppendFormat("resource:{0},", jsSerializer.Serialize(CVPResourceManager.GetResources()));
            json.AppendFormat("websInfo:{0},", CVPCommonManager.GetWebsInfoOfSite(this.siteId));
            json.AppendFormat("partNames:{0},", ColumnPermissionManager.GetAllColumnPermissionParts(this.siteId, this.webId, this.listId));
            // The last member has no trailing comma, so any member added after it must add one to
            // the line before.
            json.AppendFormat("permissionPart:{0}", ColumnPermissionManager.GetPermissionPartConfig(this.siteId, this.webId, this.listId, this.PermissionPartId));
            json.Append("};");
            // RegisterClientScriptBlock places the block near the top of the form, ahead of
            // scripts that read SPBCVP.
            ClientScript.RegisterClientScriptBlock(this.GetType(), "spbcvp", json.ToString(), true);
        }
    }
}
