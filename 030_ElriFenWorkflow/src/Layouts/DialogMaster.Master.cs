/*
 * Master page code for the workflow step dialogs. On every load it passes the WorkflowID query
 * value to the variable picker, hiding the picker when the value is absent, and before rendering
 * it makes sure the form carries the postback fields. Its ribbon helpers work together: AddRibbon
 * loads the tab and template XML from the Ribbon layouts folder, localizes the tab's resource
 * tokens through ResourceRibbonXML and makes the workflow tab the initial one, while AddTabEvents
 * registers the two variable commands and the page component script.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using Microsoft.SharePoint.WebControls;
using System.Collections.Generic;
using Microsoft.SharePoint;
using System.Xml;
using Microsoft.SharePoint.Client.Workflow;
using System.Text.RegularExpressions;
using ElriFen.Workflow.Designer;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Controls.Data;


namespace ElriFen.Workflow.Layouts
{
    public partial class DialogMaster : System.Web.UI.MasterPage
    {
        /// <summary>
        /// Virtual folder of the ribbon XML; GetRibbonPath maps file names under it to physical
        /// paths with Server.MapPath.
        /// </summary>
        private static readonly string RibbonPath = "/_layouts/ElriFen.Workflow/Ribbon/";

        protected void Page_Load(object sender, EventArgs e)
        {
            SetControlResource();
            SetControlProperty();
        }

        private void SetControlProperty()
        {
            // Without WorkflowID in the query the picker is hidden and never given a workflow.
            if (string.IsNullOrEmpty(Page.Request.QueryString["WorkflowID"]))
            {
                variablePicker1.Visible = false;
                return;
            }
            
            variablePicker1.WorkflowID = Page.Request.QueryString["WorkflowID"];
        }

        private void SetControlResource()
        {
     
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // As SharePoint's pages do, the form carries the postback fields (__EVENTTARGET, __EVENTARGUMENT) the
            // variable picker and the step dialogs read on a post.
            Page.ClientScript.GetPostBackEventReference(this, string.Empty);
        }
  

        private string GetRibbonPath(string ribbonName)
        {
            return Server.MapPath(string.Format("{0}{1}",RibbonPath,ribbonName));
        }

        private void AddRibbon()
        {         
           SPRibbon ribbon = SPRibbon.GetCurrent(Page);           
           XmlDocument ribbonExtensions = new XmlDocument();

           // The tab definition passes through ResourceRibbonXML before it is registered, so its
           // resource tokens become localized text; the same document is then reloaded with the
           // template file, which is registered unchanged.
           ribbonExtensions.Load(GetRibbonPath("ActivityMaster_TabDefinition.xml"));
           string localizedRibbon = ResourceRibbonXML(ribbonExtensions);
           ribbonExtensions.LoadXml(localizedRibbon);
           ribbon.RegisterDataExtension(ribbonExtensions.FirstChild, "Ribbon.Tabs._children");

           ribbonExtensions.Load(GetRibbonPath("ActivityMaster_Template.xml"));
           ribbon.RegisterDataExtension(ribbonExtensions.FirstChild, "Ribbon.Templates._children");

           ribbon.Minimized = false;
           ribbon.CommandUIVisible = true;

           if (!ribbon.IsTabAvailable("Ribbon.ElriFen.Workflow"))
               ribbon.MakeTabAvailable("Ribbon.ElriFen.Workflow");


           ribbon.InitialTabId = "Ribbon.ElriFen.Workflow";
        }

        private void AddTabEvents()
        {
            List<Microsoft.SharePoint.WebControls.IRibbonCommand> CommandList = new List<IRibbonCommand>();
            CommandList.Add(new SPRibbonCommand("Ribbon.ElriFen.Workflow.Variables.CreateVariables.Click", "ElriFen.Workflow.MasterRibbon.createVariable('true')", "true"));
            CommandList.Add(new SPRibbonCommand("Ribbon.ElriFen.Workflow.Variables.ManageVariables.Click", "manageVariables()", "true"));

            SPRibbonScriptManager manager = new SPRibbonScriptManager();
            manager.RegisterGetCommandsFunction(Page, "getGlobalCommands", CommandList);
            manager.RegisterCommandEnabledFunction(Page, "commandEnabled", CommandList);
            manager.RegisterHandleCommandFunction(Page, "handleCommand", CommandList);  

            // RegisterInitializeFunction is not public on SPRibbonScriptManager, so it is found
            // and invoked through reflection to load Ribbon.js and run the page component's
            // initialize call.
            MethodInfo methodInfo = typeof(SPRibbonScriptManager).GetMethod(
        "RegisterInitializeFunction", BindingFlags.NonPublic | BindingFlags.Instance);
            methodInfo.Invoke(manager, new object[]{ Page,
                                                    "InitPageComponent",
                                                    "/_layouts/ElriFen.Workflow/JSLibrary/Ribbon.js",
                                                    false, 
                                                    "ElriFen.Workflow.PageComponent.initialize()"});
        }

        private string ResourceRibbonXML(XmlDocument ribbon)
        {          
            string ribbonStr = ribbon.OuterXml;

            // Matches a quoted token such as "$Resources:...Core,Tab_Title" and captures the key
            // after the comma; each match is replaced by the Core text for that key with the
            // quotes kept, so attribute values stay quoted.
            string pattern =@"""\$Resources:PRIBENIX.ElriFen.Workflow.Core,(?<key>[a-zA-Z0-9_]+)""";

            Regex findKeyReg = new Regex(pattern);
            return findKeyReg.Replace(ribbonStr, m => {
                string key = m.Groups["key"].Value; 
                return "\""+ProjectGlobal.ResourceManager.Core.GetText(key)+"\""; });
        }
    }
}
