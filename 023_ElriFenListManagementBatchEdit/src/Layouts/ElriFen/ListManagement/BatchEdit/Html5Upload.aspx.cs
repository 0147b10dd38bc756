/*
 * Serves the HTML5 batch-upload page for the current list: it gives the browser-side uploader
 * everything it needs as JavaScript settings, and after the upload it sends the user on to the
 * action-selection page. On the first request, OnLoad stamps the user's local time into a hidden
 * field. OnPreRender then writes one script block per setting onto the prototype of
 * SPB.ListManagement.Html5Upload and fills the localized labels. The settings are localized
 * strings, control client IDs, the checkout requirement, the library URL, an anchor and the
 * starting folder. OnSubmit reads the hidden time back on postback and redirects with it as
 * uploadTime, so the timestamp records when the page was first opened, not when it was submitted.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Runtime.CompilerServices;

namespace ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit
{
    using System.Collections.Specialized;
    using System.Web;

    using Microsoft.SharePoint;
    using Microsoft.SharePoint.WebControls;

    using global::ElriFen.ListManagement.BatchEdit.Resource;
    using global::ElriFen.Web.Json;

    public class Html5Upload : LayoutsPageBase
    {
        protected ScriptLink ScriptLink2;
        protected ScriptLink ScriptLink11;
        protected System.Web.UI.WebControls.CheckBox Overwrite;
        protected System.Web.UI.UserControl LocationPickerSectionMultiple;
        protected System.Web.UI.WebControls.Literal TargetLocationDesc;
        protected InputFormTextBox Folderpath;
        protected System.Web.UI.WebControls.Button Locationpicker;
        protected System.Web.UI.WebControls.HiddenField UpdateTime;
        protected System.Web.UI.HtmlControls.HtmlInputButton btnOK;
        protected System.Web.UI.HtmlControls.HtmlInputButton btnCancel;
        protected EncodedLiteral EncodedLiteral2;
        protected EncodedLiteral EncodedLiteral1;

        /// <summary>
        /// True only when the list's root folder has more than one subfolder; OnPreRender uses it
        /// to decide whether to load the folder picker dialog script.
        /// </summary>
        protected bool ListHasFolders
        {
            get
            {
                var currentFolder = SPContext.Current.List.RootFolder;
                return currentFolder.SubFolders != null && currentFolder.SubFolders.Count > 1;
            }
        }

        /// <summary>
        /// True only when the query string holds isFoundation=1; in that case OnPreRender leaves
        /// the location picker section's texts unset.
        /// </summary>
        protected bool IsFoundation
        {
            get
            {
                return Request.QueryString["isFoundation"] == "1";
            }
        }

        private string RedirectUrl;

        protected override void OnLoad(EventArgs e)
        {
            // Only the first request stamps the time; on postback the hidden field keeps the value
            // stamped then.
            if (!IsPostBack)
            {

                DateTime updateTime;
                // Any exception while reading the user's regional settings lands in the catch
                // below, not only a missing setting.
                try
                {
                    updateTime = SPContext.Current.Web.CurrentUser.RegionalSettings.TimeZone.UTCToLocalTime(
                        DateTime.UtcNow);
                }
                catch
                {
                    // Fall back to the web's time zone when there is no user setting.
                    updateTime = SPContext.Current.Web.RegionalSettings.TimeZone.UTCToLocalTime(DateTime.UtcNow);
                }

                // Stored in the server's default DateTime.ToString format, and passed unchanged as
                // the uploadTime query value by OnSubmit.
                UpdateTime.Value = updateTime.ToString();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            object[] noParams = new object[] { };
            // Localized strings for the client script, keyed by the names the script reads; the
            // first three come from the platform's resource files, the rest from this project's
            // resources.
            Dictionary<string, string> resources = new Dictionary<string, string>();
            
            resources.Add("Remove", GetResourceString("managecontenttypefield_delete", noParams));
            resources.Add("Done", GetResourceString("multipages_done", noParams));
            resources.Add("FilenameInvalid", GetResourceString("upload_document_file_invalid", noParams));
            resources.Add("Failed", SPB_ElriFen_ListManagement_BatchEdit_Core.Failed);
            resources.Add("UploadError", SPB_ElriFen_ListManagement_BatchEdit_Core.UploadError);
            resources.Add("FileReadError", SPB_ElriFen_ListManagement_BatchEdit_Core.FileReadError);
            resources.Add("FileCheckoutError", SPB_ElriFen_ListManagement_BatchEdit_Core.FileCheckoutError);
            resources.Add("UploadProgress", SPB_ElriFen_ListManagement_BatchEdit_Core.UploadProgress);

            // Must be registered first: it creates the SPB.ListManagement.Html5Upload constructor
            // only if it is absent, and every later block assigns to that constructor's prototype.
            // Script blocks are emitted in registration order, and each key is emitted once per
            // page type.
            this.ClientScript.RegisterClientScriptBlock(
                this.GetType(), 
                "init", 
                "var SPB = window.SPB || {}; SPB.ListManagement = SPB.ListManagement || {}; SPB.ListManagement.Html5Upload = SPB.ListManagement.Html5Upload || (function () {});", 
                true);
            this.ClientScript.RegisterClientScriptBlock(
                this.GetType(), 
                "resources", 
                string.Format("SPB.ListManagement.Html5Upload.prototype.resources= {0};", resources.ToJson()), 
                true);
            // ClientID is the rendered HTML id, which is what the client script receives to find
            // these controls in the page.
            this.ClientScript.RegisterClientScriptBlock(
                this.GetType(), 
                "btnOK", 
                string.Format("SPB.ListManagement.Html5Upload.prototype.UploadBtnId= \"{0}\";", this.btnOK.ClientID), 
                true);
            this.ClientScript.RegisterClientScriptBlock(
                this.GetType(), 
                "btnCancel", 
                string.Format("SPB.ListManagement.Html5Upload.prototype.CancelBtnId= \"{0}\";", this.btnCancel.ClientID), 
                true);
            this.ClientScript.RegisterClientScriptBlock(
                this.GetType(), 
                "overwrite", 
                string.Format("SPB.ListManagement.Html5Upload.prototype.OverwriteCheckboxId= \"{0}\";", this.Overwrite.ClientID), 
                true);
            this.ClientScript.RegisterClientScriptBlock(
                this.GetType(), 
                "folderpath", 
                string.Format("SPB.ListManagement.Html5Upload.prototype.FolderInputId= \"{0}\";", this.Folderpath.ClientID), 
                true);
            this.ClientScript.RegisterClientScriptBlock(
                this.GetType(), 
                "locationpicker", 
                string.Format("SPB.ListManagement.Html5Upload.prototype.LocationpickerBtnId= \"{0}\";", this.Locationpicker.ClientID), 
                true);

            // True when the list's properties XML contains RequireCheckout="True" at any position
            // past the first character; it is emitted as the literal true or false.
            bool requireCheckout = SPContext.Current.List.PropertiesXml.IndexOf(@"RequireCheckout=""True""") > 0;
            this.ClientScript.RegisterClientScriptBlock(
                this.GetType(), 
                "requireCheckout", 
                string.Format("SPB.ListManagement.Html5Upload.prototype.RequireCheckout= {0};", requireCheckout ? "true" : "false"), 
                true);

            
            // Joins the web's server-relative URL, with its trailing slash trimmed, to the root
            // folder URL. For web "/sites/a/" and root folder "Docs" this gives "/sites/a/Docs";
            // for the root web "/" it gives "/Docs".
            this.ClientScript.RegisterClientScriptBlock(
                this.GetType(), 
                "libraryurl", 
                string.Format(
                    "SPB.ListManagement.Html5Upload.prototype.libraryUrl= \"{0}/{1}\";", 
                    SPContext.Current.Web.ServerRelativeUrl.TrimEnd('/'), 
                    SPContext.Current.List.RootFolder.Url), 
                true);

            // Builds an anchor of the form SPList:{list GUID}?SPWeb:{web GUID}: from the current
            // list and web IDs.
            this.ClientScript.RegisterClientScriptBlock(
                this.GetType(), 
                "curranchor", 
                string.Format(
                    "SPB.ListManagement.Html5Upload.prototype.currAnchor= \"SPList:{0}?SPWeb:{1}:\";", 
                    SPContext.Current.List.ID, 
                    SPContext.Current.Web.ID), 
                true);

            // Stays empty, meaning the library root, unless RootFolder names an existing folder.
            string folder = "";
            if (!string.IsNullOrEmpty(this.Request.QueryString["RootFolder"]))
            {
                var queryFolder = this.Web.GetFolder(this.Request.QueryString["RootFolder"]);
                if (queryFolder.Exists)
                {
                    folder = queryFolder.Url;
                    // Strip list from url
                    string rootUrl = SPContext.Current.List.RootFolder.Url;
                    // Removes the root folder prefix so only the path inside the library remains:
                    // "Docs/Sub/A" becomes "/Sub/A". A folder whose URL does not start with the
                    // list's root keeps its full web-relative URL.
                    if (folder.StartsWith(rootUrl))
                    {
                        folder = folder.Substring(rootUrl.Length);
                    }
                }
            }

            this.ClientScript.RegisterClientScriptBlock(
                this.GetType(), 
                "folder", 
                string.Format("SPB.ListManagement.Html5Upload.prototype.folder= \"{0}\";", folder), 
                true);

            // Picks the versioning-specific overwrite label when the list has versioning enabled,
            // and the plain file-overwrite label otherwise.
            this.Overwrite.Text =
                this.GetResourceString(
                    SPContext.Current.List.EnableVersioning
                        ? "upload_document_overwrite_version"
                        : "upload_document_overwrite_file");

            if (!IsFoundation)
            {

                // The section's Title is set only when the user control is an InputFormSection;
                // any other control type gets no title.
                if (LocationPickerSectionMultiple is InputFormSection)
                {

                    ((InputFormSection)LocationPickerSectionMultiple).Title =
                        (string)GetGlobalResourceObject("dlcpolicy", "uploadex_target_location_title");
                }

                TargetLocationDesc.Text =
                    (string)GetGlobalResourceObject("dlcpolicy", "uploadex_target_location_description");

                Locationpicker.Text = (string)GetGlobalResourceObject("dlcpolicy", "uploadex_choose_folder");
                if (ListHasFolders)
                {
                    // Loads the picker tree dialog script only when ListHasFolders reports folders
                    // to pick from.
                    ScriptLink.RegisterScriptAfterUI(this.Page, "PickerTreeDialog.js", false, true);
                }
            }
        }

        /// <summary>
        /// Copies the current query string, adds or replaces uploadTime with the time stamped on
        /// first load, and redirects to SelectActionPage under the web URL. Passing true ends the
        /// response, so nothing after the redirect runs.
        /// </summary>
        protected void OnSubmit(object o, EventArgs e)
        {
            NameValueCollection queryString = HttpUtility.ParseQueryString(Request.QueryString.ToString());
            queryString["uploadTime"] = UpdateTime.Value;
            string url = SPContext.Current.Web.Url;
            url += "/_layouts/15/ElriFen.ListManagement.BatchEdit/SelectActionPage.aspx";
            string query = "?" + queryString.ToString();
            url += query;
            RedirectUrl = url;
            Response.Redirect(RedirectUrl,true);

        }
    }
}
