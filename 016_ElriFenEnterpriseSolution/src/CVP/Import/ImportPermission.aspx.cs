/*
 * Imports column or view permissions for one list from an uploaded XML file. OnInit resolves the
 * two permission managers and the resource manager from the shared IocContext, and loads the
 * localized strings dictionary once per request; OKButton_Click and OnPreRender both read that
 * dictionary. On postback, OKButton_Click checks that a file was posted and screens its first two
 * bytes. It then joins the file's top-level elements into one string and passes it to the manager
 * chosen by the Type query value. The outcome reaches the browser as a window.contextSetting
 * object, and OnPreRender publishes the whole dictionary as a global resource object.
 */
using System;
using System.Xml;
using System.Text;
using System.Web.Script.Serialization;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.CVP.SystemInterface.ViewPermissionModule;
using ElriFen.CVP.SystemInterface.ColumnPermissionModule;
using System.Collections.Generic;
using ElriFen.CVP.SystemInterface.ResourceModule;
using ElriFen.CVP.BLL.CommonModule;
using System.Web.UI;

namespace ElriFen.EnterpriseSolution.CVP.Import
{
    public partial class ImportPermission : System.Web.UI.Page
    {
        private IViewPermissionManager ViewPermissionManager { get; set; }
        private IColumnPermissionManager ColumnPermissionManager { get; set; }
        private ICVPResourceManager CVPResourceManager { get; set; }
        private Dictionary<string, string> Resources { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ColumnPermissionManager = (IocContext.GetInstance(Server).ApplicationContext)[IocParams.ColumnPermissionManager] as IColumnPermissionManager;
            ViewPermissionManager = (IocContext.GetInstance(Server).ApplicationContext)[IocParams.ViewPermissionManager] as IViewPermissionManager;
            CVPResourceManager = IocContext.GetInstance(this.Page.Server).ApplicationContext[IocParams.CVPResourceManager] as ICVPResourceManager;
            this.Resources = this.CVPResourceManager.GetResources();

            // Wiring the handler during init lets the postback event stage call it before
            // OnPreRender runs.
            this.OKButton.Click += new EventHandler(OKButton_Click);
        }
        protected void OKButton_Click(object sender, EventArgs eventArgs)
        {
            // Site, Web and List must be valid GUID strings in the query; a missing or malformed
            // value throws before anything is imported.
            Guid siteId = new Guid(Request.QueryString["Site"]);
            Guid webId = new Guid(Request.QueryString["Web"]);
            Guid listId = new Guid(Request.QueryString["List"]);
            string type = Request.QueryString["Type"];
            string resultMsg = string.Empty;

            if (!ConfigFileUpload.HasFile)
            {
                // Resource lookups are guarded with ContainsKey so a key absent from the
                // dictionary cannot throw KeyNotFoundException.
                if (this.Resources.ContainsKey("NoFileError"))
                    resultMsg = this.Resources["NoFileError"];
                this.ErrorLabel.Text = resultMsg;
                return;
            }

            // The decimal values of the first two bytes are concatenated as text and parsed, so
            // bytes 12 and 34 give the string "1234" and the number 1234; the case labels are
            // compared against that number, and the literal 06063 is simply 6063 because C# has no
            // octal literals.
            int firstTwoBytes = Int32.Parse(ConfigFileUpload.FileBytes[0] + ConfigFileUpload.FileBytes[1].ToString());

            switch (firstTwoBytes)
            {
                case 600:
                case 06063:
                    bool importSucceed = false;
                    using (XmlTextReader xmlSubTreeReader = new XmlTextReader(ConfigFileUpload.FileContent))
                    {
                        // With no resolver, external DTDs and entities referenced by the upload
                        // are not fetched while reading.
                        xmlSubTreeReader.XmlResolver = null;
                        StringBuilder builder = new StringBuilder();
                        while (!xmlSubTreeReader.EOF)
                        {
                            // ReadOuterXml returns a whole element and moves past it, so only
                            // top-level elements are collected and declarations, comments and
                            // whitespace are passed over; the else branch is needed because
                            // otherwise the reader would never move past those nodes and the loop
                            // would not end.
                            if (xmlSubTreeReader.NodeType == XmlNodeType.Element) builder.Append(xmlSubTreeReader.ReadOuterXml());
                            else xmlSubTreeReader.Read();
                        }

                        if (type == "Column")
                        {
                            importSucceed = ColumnPermissionManager.ImportColumnPermission(siteId, webId, listId, builder.ToString());
                        }
                        else if (type == "View")
                        {
                            importSucceed = ViewPermissionManager.ImportViewPermission(siteId, webId, listId, builder.ToString());
                        }
                        if (!importSucceed)
                        {
                            this.ErrorLabel.Text = resultMsg;
                        }
                    }
                    // ToLower turns the Boolean's "True" or "False" into the JavaScript literal
                    // true or false; a Type other than Column or View leaves importSucceed false.
                    ClientScript.RegisterClientScriptBlock(this.GetType(), "ContextSetting", string.Format("window.contextSetting = {{ success: {0}, upload: true }};", importSucceed.ToString().ToLower()), true);
                    break;
                default:
                    if (this.Resources.ContainsKey("NotXMLError"))
                    {
                        this.ErrorLabel.Text = this.Resources["NotXMLError"];
                    }
                    break;
            }
        }


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (this.Resources.ContainsKey("ImportNote"))
            {
                this.ImportNote.Text = this.Resources["ImportNote"];
            }
            this.OKButton.Text = global::Resources.UIResource.CVPImportDialog_Ok;
            this.CancelButton.Text = global::Resources.UIResource.CVPImportDialog_Cancel;
            var jsSerializer = new JavaScriptSerializer();
            ClientScript.RegisterClientScriptBlock(this.GetType(), "resource", string.Format("resource = {0};", jsSerializer.Serialize(this.Resources)), true);
        }
    }
}
