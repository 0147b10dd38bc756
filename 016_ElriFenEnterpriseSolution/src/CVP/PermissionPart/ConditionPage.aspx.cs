/*
 * Hosts an advanced condition editor for one list and wires it to a condition configuration built
 * from the query string. OnInit reads the list identity and optional settings, asks the condition
 * manager for a ConditionConfig, and hooks that config's syntax check to the page's
 * ConditionManager. It also hands the editor its configuration and manager. Page_Load then loads
 * the config and binds it as the editor's data source, so OnInit must have run first. OnPreRender
 * emits the client globals and a validation function that makes an asynchronous callback to this
 * page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using Resources;
using ElriFen.CVP.SystemInterface.ConditionModule;
using ElriFen.CVP.SystemInterface.ResourceModule;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.SharePoint.WebControls;

namespace ElriFen.EnterpriseSolution.CVP.PermissionPart
{
    public partial class ConditionPage : System.Web.UI.Page, ICallbackEventHandler
    {
        private IConditionManager CVPConditionManager { get; set; }
        private ICVPResourceManager CVPResourceManager { get; set; }
        protected ConditionManager ConditionManager;
        protected AdvancedConditionEditor AdvancdeCondition;
        private Guid extWebId;
        private Guid extListId;
        private ConditionConfig conditionConfig;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            CVPConditionManager = IocContext.GetInstance(this.Page.Server).ApplicationContext[IocParams.ConditionManager] as IConditionManager;
            CVPResourceManager = IocContext.GetInstance(this.Page.Server).ApplicationContext[IocParams.CVPResourceManager] as ICVPResourceManager;
            Guid siteId = new Guid(Request.QueryString["Site"]);
            Guid webId = new Guid(Request.QueryString["Web"]);
            Guid listId = new Guid(Request.QueryString["List"]);

            // The optional external web and list ids stay Guid.Empty unless they are given.
            if (!string.IsNullOrEmpty(Request.QueryString["extwebid"]))
            {
                extWebId = new Guid(Request.QueryString["extwebid"]);
            }
            if (!string.IsNullOrEmpty(Request.QueryString["extlistid"]))
            {
                extListId = new Guid(Request.QueryString["extlistid"]);
            }
            if (!string.IsNullOrEmpty(Request.QueryString["needCurrentList"]))
            {
                // needCurrent starts true from its initializer, but TryParse writes false on
                // failure, so a non-empty value such as "yes" turns it off.
                bool.TryParse(Request.QueryString["needCurrentList"], out this.needCurrent);
            }
            if (!string.IsNullOrEmpty(Request.QueryString["camlValue"]))
            {
                this.camlValue = HttpUtility.HtmlDecode(Request.QueryString["camlValue"]);
            }

            this.conditionConfig = CVPConditionManager.LoadConditionAutoConfig(siteId, webId, listId, this.extWebId, this.extListId, this.needCurrent);
            // This subscription sends every SyntaxCheck raised by the ConditionManager control to
            // this request's config.
            this.ConditionManager.SyntaxCheck += new ConditionManager.SyntaxCheckHandler(this.conditionConfig.ConditionSyntaxCheck);
            this.AdvancdeCondition.Configuration = CVPConditionManager.ConditionConfiguration;
            this.AdvancdeCondition.Manager = this.ConditionManager;
        }

        private bool needCurrent = true;
        private string camlValue = string.Empty;

        protected void Page_Load(object sender, EventArgs e)
        {
            this.conditionConfig.Load();
            this.AdvancdeCondition.DataSource = this.conditionConfig.AdvancedConditionDataSource;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Startup scripts are emitted in registration order, so this block, which creates
            // SPB.CVP, must stay ahead of the one that sets conditionEditorId.
            ClientScript.RegisterStartupScript(this.GetType(), "PageResources", string.Format("var SPB={{}}; SPB.CVP={{}}; SPB.CVP.resources = {0};", this.MakeResource()), true);
            ClientScript.RegisterStartupScript(this.GetType(), "conditionEditor", string.Format("SPB.CVP.conditionEditorId = '{0}';", this.AdvancdeCondition.ClientID), true);
            // The generated call passes the client variables argument and context, sends results
            // to advancedValidateCallBack and errors to advancedValidateError, and runs
            // asynchronously; it is wrapped as conditionPageValidate().
            string callbackReference = ClientScript.GetCallbackEventReference(this, "argument", "advancedValidateCallBack", "context", "advancedValidateError", true);
            ClientScript.RegisterClientScriptBlock(this.GetType(), "validateCallBack", string.Format("function {0}() {{{1}}}", "conditionPageValidate", callbackReference), true);
        }

        private string MakeResource()
        {
            var cultureResource = new
            {
                Ok = UIResource.CVPImportDialog_Ok,
                Cancel = UIResource.CVPImportDialog_Cancel
            };
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            return jsonSerializer.Serialize(cultureResource);
        }

        public String GetCallbackResult()
        {
            return String.Empty;
        }

        /// <summary>
        /// The callback ignores its argument, and GetCallbackResult returns the same result for
        /// every call.
        /// </summary>
        public void RaiseCallbackEvent(String eventArgument)
        {
        }
    }
}
