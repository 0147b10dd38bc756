/*
 * Serves a dialog that sends the XML text from a text box to the browser as a downloaded .xml
 * file, named after the xmlName request parameter. OnInit wires the download button. OnPreRender
 * sets the texts and registers scripts, including a startup call to toTextArea with the text box's
 * client ID. The download handler replaces the page output with the text box content as an
 * attachment, then ends the response.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ElriFen.Common;
using ElriFen.SharePoint;
using ElriFen.Web;
using System.Text;
using System.Reflection;
using Microsoft.SharePoint;

namespace ElriFen.PermissionBoost
{
    public class DownloadXMLDialog : PageBase
    {
        protected TextBox XMLContentTextBox;
        protected Button DownloadBtn;
        protected HtmlInputButton CancelBtn;

        private static string PermissionMainControlJS = "PermissionMainControl.js";

        public DownloadXMLDialog()
        {
            RightsCheckMode = RightsCheckModes.OnPreInit;
        }

        private static string FileNameFormat = "attachment;filename=\"{0}\"";

        protected string pageTitle = string.Empty;
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            DownloadBtn.Click += new EventHandler(DownloadBtn_Click);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            SetUIText();
            RegisterJavascript();
        }

        protected void DownloadBtn_Click(object sender, EventArgs e)
        {
            string fileContent = XMLContentTextBox.Text;
            string xmlName = Request.Params["xmlName"];

            // Buffering and then clearing the content discards any page output produced so far, so
            // the response body holds only the XML text.
            Response.BufferOutput = true;
            Response.ClearContent();
            Response.ContentEncoding = Encoding.UTF8;

            // For an xmlName of Orders, the file name is Orders_ followed by the current date as
            // yyyy-MM-dd and .xml; the name is URL-encoded before it goes into the attachment
            // header.
            string responseFileName = string.Format("{0}_{1}.xml", xmlName, DateTime.Now.ToString("yyyy-MM-dd"));
            string contentDisposition = string.Format(FileNameFormat, HttpUtility.UrlEncode(responseFileName));
            Response.AppendHeader("Content-Disposition", contentDisposition);
            Response.ContentType = "text/xml";
            Response.Output.Write(fileContent);
            // Response.End stops page processing here, so no page markup is rendered after the
            // XML.
            Response.End();
        }

        private void SetUIText()
        {
            this.DownloadBtn.Text = DownloadXMLDialogRes.DownloadBtnText;
            this.CancelBtn.Value = DownloadXMLDialogRes.CancelBtnText;

            string xmlName = Request.Params["xmlName"];

            // xmlName comes from the request and is HTML-encoded before it is placed into the
            // title text.
            pageTitle = string.Format(DownloadXMLDialogRes.SettingsOf, HttpUtility.HtmlEncode(xmlName));
        }

        private void RegisterJavascript()
        {
            Type t = base.GetType();

            string controlScriptBlockKey = PermissionMainControlJS;

            // Both registrations check first, so the script include and the startup call are each
            // emitted only once per page.
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(t, controlScriptBlockKey))
            {
                string controlSciprtUrl = UrlUtility.MakeSuffixedJavascriptUrl(PermissionMainControlJS, Assembly.GetExecutingAssembly());
                this.Page.ClientScript.RegisterClientScriptInclude(t, controlScriptBlockKey, controlSciprtUrl);
            }

            CancelBtn.Attributes["onclick"] = "ElriFen_PU_CancelBottonClick()";

            string convertValueToTextAreaKey = "startScriptGetXMLContents";
            string convertValueToTextArearScript = string.Format("toTextArea('{0}');", this.XMLContentTextBox.ClientID);

            if (!this.Page.ClientScript.IsStartupScriptRegistered(t, convertValueToTextAreaKey))
            {
                this.Page.ClientScript.RegisterStartupScript(t, convertValueToTextAreaKey, convertValueToTextArearScript, true);
            }
        }
    }
}
