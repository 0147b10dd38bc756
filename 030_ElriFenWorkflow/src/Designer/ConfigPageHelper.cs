/*
 * Backs a workflow designer configuration dialog page: the constructor reads the workflow and
 * sequence-activity IDs from the query string and hooks the page's PreRender. Each data method
 * creates a fresh WorkflowRepository and reads or writes the draft workflow or the activity node
 * addressed by those two IDs, with activity settings kept as serialized text in
 * ActivityParameterEntity. CloseWindow and ReturnValue only set fields that the PreRender handler
 * writes into hidden fields, so they take effect only when called before PreRender. A startup
 * script then closes the modal dialog with OK and the return value.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Microsoft.SharePoint;
using System.Xml.Serialization;
using Microsoft.SharePoint.WebControls;
using ElriFen.Web;
using ElriFen.Workflow.Model;
using ElriFen.Workflow.Common;
using ElriFen.SharePoint.WebControls;

namespace ElriFen.Workflow.Designer
{
    public class ConfigPageHelper
    {
  
        private LayoutsPageBase page;

        string workflowId = null;

        string webUrl = null;

    
        /// <summary>
        /// Tells an explicitly set ReturnValue, even null, apart from none; when unset, PreRender
        /// re-emits the posted _returnValue instead.
        /// </summary>
        bool returnValueSetted = false;
        string returnValue = null;

        string sequenceActivityId = null;

        bool closeWindow = false;

        /// <summary>
        /// Subscribes to PreRender at once, so the helper has to be built before the page's
        /// PreRender fires.
        /// </summary>
        public ConfigPageHelper(LayoutsPageBase page)
        {
            this.page = page;
            this.page.PreRender += new EventHandler(Page_PreRender);
            this.workflowId = page.Request.QueryString["workflowID"];
            this.sequenceActivityId = page.Request.QueryString["sequenceActivityID"];
        }

        public string WorkflowID
        {
            get {
                return this.workflowId;
            }
        }

        public string ReturnValue
        {
            get
            {
                return this.returnValue;
            }

            set
            {
                this.returnValue = value;
                this.returnValueSetted = true;
            }
        }

        /// <summary>
        /// Loads the draft workflow on each access; ListId must be GUID text, or the Guid
        /// constructor throws.
        /// </summary>
        public Guid ListID
        {
            get
            {
                WorkflowRepository repo=new WorkflowRepository();
                Model.Workflow workflow= repo.GetWorkflow(this.workflowId,VersionType.Draft);

                return new Guid(workflow.ListId);           
            }
        }



        public void CloseWindow()
        {
            this.closeWindow = true;
        }

       

        public ActivityNode GetActivityNode()
        {
            WorkflowRepository repo=new WorkflowRepository();
            return repo.GetActivityNode(this.workflowId,this.sequenceActivityId);
        }

        public void UpdateActivityNode(ActivityNode activity)
        {
            WorkflowRepository repo=new WorkflowRepository();
            repo.UpdateActivity(this.workflowId, this.sequenceActivityId, activity);
        }


        /// <summary>
        /// Returns null when the node is missing or has no parameter text; otherwise deserializes
        /// ActivityParameterEntity as T, and the cast throws if the stored object is not a T.
        /// </summary>
        public T GetActivityConfig<T>() where T : class
        {
            T result= default(T);
            
            WorkflowRepository repo=new WorkflowRepository();
            ActivityNode activity= repo.GetActivityNode(this.workflowId,this.sequenceActivityId);
            if (activity != null && !string.IsNullOrEmpty(activity.ActivityParameterEntity))
            {
                result=(T)SerializeUtil.Deserialize(typeof(T),activity.ActivityParameterEntity);
            }

            return result;
        }

        public List<Variable> GetVariables()
        {
            WorkflowRepository repo = new WorkflowRepository();
            Model.Workflow workflow = repo.GetWorkflow(this.workflowId,VersionType.Draft);
            if (workflow != null)
            {
                return workflow.Variables;
            }
            return null;
        }

        /// <summary>
        /// Replaces the draft's entire variable list before saving, so callers pass the full list,
        /// not only changes.
        /// </summary>
        public void SaveVariables(List<Variable> variables)
        { 
            WorkflowRepository repo = new WorkflowRepository();
            Model.Workflow workflow = repo.GetWorkflow(this.workflowId, VersionType.Draft);

            workflow.Variables = variables;

            repo.SaveWorkflow(workflow);

        }
         
        /// <summary>
        /// Fills in WorkflowId only when the config lacks one, then serializes the whole config
        /// into the node and saves it; returns false, saving nothing, when the node is not found.
        /// </summary>
        public bool SaveActivityConfig<T>(T config) where T : ActivityConfigBase
        {
            if (string.IsNullOrEmpty(config.WorkflowId))
            {
                config.WorkflowId = this.WorkflowID;
            }




            WorkflowRepository repo=new WorkflowRepository();
            ActivityNode activity= repo.GetActivityNode(this.workflowId,this.sequenceActivityId);

            if (activity == null)
            {
                return false;
            }

            activity.ActivityParameterEntity= SerializeUtil.Seralize(config);

            repo.UpdateActivity(this.workflowId,this.sequenceActivityId,activity);

            return true;
        }


        #region private Method

        /// <summary>
        /// Runs after page code has had the chance to call CloseWindow or set ReturnValue, so the
        /// hidden fields carry their final values.
        /// </summary>
        void Page_PreRender(object sender, EventArgs e)
        {

            ScriptLink.RegisterScriptAfterUI(this.page, "SP.Core.js", false, true);
            ScriptLink.RegisterScriptAfterUI(this.page, "CUI.js", false, true);
            ScriptLink.RegisterScriptAfterUI(this.page, "core.js", true, false);
            ScriptLink.RegisterScriptAfterUI(this.page, "SP.Ribbon.js", false, true);
            ScriptLink.RegisterScriptAfterUI(this.page, "SP.Runtime.js", false, true);
            ScriptLink.RegisterScriptAfterUI(this.page, "SP.js", false, true);
            CssRegistration.Register("forms.css");

            string jqueryJsScriptPath = this.page.Web.Url + "/_layouts/ElriFen.Workflow/JSLibrary/jquery-1.5.2.min.js";
            this.page.ClientScript.RegisterClientScriptInclude("jquery", jqueryJsScriptPath);

            this.page.ClientScript.RegisterClientScriptInclude("jqueryResources", MakeWebRelatedSuffixedJSUrl("/_layouts/ElriFen.Workflow/JSLibrary/jquery.ui.resource.js"));
           
            string coreJsScriptPath = MakeWebRelatedSuffixedJSUrl("_layouts/ElriFen.Workflow/JSLibrary/CoreLib.js");
            this.page.ClientScript.RegisterClientScriptInclude("corelib", coreJsScriptPath);
            this.page.ClientScript.RegisterHiddenField("_closeWindow", closeWindow.ToString().ToLower());
            // Uses an explicitly set ReturnValue; otherwise re-emits the posted _returnValue, or
            // an empty string, so the value survives postbacks.
            this.page.ClientScript.RegisterHiddenField("_returnValue",returnValueSetted? this.ReturnValue: this.page.Request.Form["_returnValue"]==null ?string.Empty:this.page.Request.Form["_returnValue"]);
            
            // On document ready, closes the dialog with OK and the _returnValue text when
            // _closeWindow is 'true'; it uses jQuery, which is included above.
            string script = @"
                   <script language='javascript' type='text/javascript'>
                        $(function(){
                            var needClose=$('#_closeWindow').val();
                            if(needClose=='true')
                            {
                                SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.OK, $('#_returnValue').val());
                            }
                        });
                    </script>
                    ";

            this.page.ClientScript.RegisterStartupScript(this.GetType(),"onload",script);
            // Exposes the current web URL, path-encoded and with trailing backslashes trimmed, as
            // a global webUrl variable for client script.
            webUrl = System.Web.HttpUtility.UrlPathEncode(SPContext.Current.Web.Url.TrimEnd("\\".ToCharArray()));
            if (!this.page.ClientScript.IsClientScriptBlockRegistered(this.GetType(), "currentWebUrl"))
            {
                this.page.ClientScript.RegisterClientScriptBlock(this.GetType(),"currentWeburl", string.Format("var webUrl='{0}';", this.webUrl), true);

            }
            
        }

        /// <summary>
        /// Joins the web URL and the given path with a slash and passes it, with the executing
        /// assembly, to UrlUtility.MakeSuffixedJavascriptUrl.
        /// </summary>
        private string MakeWebRelatedSuffixedJSUrl(string originalUrl)
        {

            string modifiedUrl = UrlUtility.MakeSuffixedJavascriptUrl(string.Format("{0}/{1}", this.page.Web.Url, originalUrl),
                                              System.Reflection.Assembly.GetExecutingAssembly());
            return modifiedUrl;
        }

        #endregion
    }

}
