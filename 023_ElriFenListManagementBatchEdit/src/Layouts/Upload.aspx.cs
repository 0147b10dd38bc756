/*
 * Replaces the standard SharePoint upload page for the batch-edit feature. In PreInit, every
 * request is redirected under elevated privileges to either an HTML5 upload page or an extended
 * upload page, with the incoming query string passed on. OnLoad runs a version of the base page's
 * load logic rather than calling base.OnLoad. That logic sets up the list title, overwrite help,
 * single or multiple upload sections and the open-with-explorer link, or submits straight away for
 * AJAX requests. On the first request, the confirmation URL then points to the batch-edit
 * SelectActionPage with the same query string plus an uploadTime value.
 */
using System;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.ApplicationPages;
using System.Text;


namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    public class Upload : UploadPage
    {
        protected override void OnLoad(EventArgs e)
        {
            // This runs in place of base.OnLoad, so only the setup in ExecuteBaseOnLoad happens.
            OnLoad_Internal();

            if (!IsPostBack)
            {
                // Request.QueryString is read-only, so it is re-parsed into a writable collection
                // before uploadTime is added.
                System.Collections.Specialized.NameValueCollection queryString = System.Web.HttpUtility.ParseQueryString(Request.QueryString.ToString());
                DateTime currentTime;
                try
                {
                    // Uses the current user's regional time zone; if that throws, the catch falls
                    // back to the site's regional time zone.
                    currentTime = SPContext.Current.Web.CurrentUser.RegionalSettings.TimeZone.UTCToLocalTime(DateTime.UtcNow);
                }
                catch
                {
                    currentTime = SPContext.Current.Web.RegionalSettings.TimeZone.UTCToLocalTime(DateTime.UtcNow);
                }
                // The local time is formatted with the current culture's default DateTime format.
                queryString["uploadTime"] = currentTime.ToString();
                string referUrl = SPContext.Current.Web.Url + "/_layouts/ElriFen.ListManagement.BatchEdit/SelectActionPage.aspx";
                string qs = "?" + queryString.ToString();
                referUrl += qs;
                // Assigned after ExecuteBaseOnLoad, so on a first request it replaces any
                // confirmation URL set there.
                ConfirmationURL.Text = referUrl;
            }
        }

        private void OnLoad_Internal()
        {
            ExecuteBaseOnLoad();
        }

        private void ExecuteBaseOnLoad()
        {
            // The current list becomes the page target before any other setup.
            PageTarget = CurrentList;
            if (IsGeneralUpload)
            {
                object obj = IsPostBack;
            }


            // All setup below runs only on the first request and only when a list is resolved;
            // postbacks skip it.
            if (CurrentList != null && !IsPostBack)
            {
                if (!IsAJAX)
                {
                    ListTitle.Text = SPHttpUtility.HtmlEncode(CurrentList.Title);
                    ListTitle.NavigateUrl = CurrentList.DefaultViewUrl;
                    if (!string.IsNullOrEmpty(CurrentList.Title))
                    {
                        strListTitle = SPHttpUtility.HtmlEncode(CurrentList.Title + " - ");
                    }
                    string UploadHelpTitle;
                    // The overwrite help text depends on versioning: with versioning on, it refers
                    // to overwriting a version, otherwise to overwriting the file.
                    if (CurrentList.EnableVersioning)
                    {
                        UploadHelpTitle = GetResourceString("upload_document_overwrite_version");
                    }
                    else
                    {
                        UploadHelpTitle = GetResourceString("upload_document_overwrite_file");
                    }
                    string strUrl = null;
                    // In dialog mode, the return URL closes the popup through inplview.aspx; this
                    // URL also takes priority as the confirmation and Source URL below.
                    if (IsDialogMode)
                    {
                        strUrl = base.Web.Url + "/_layouts/inplview.aspx?Cmd=ClosePopUI";
                    }
                    if (AllowMultipleUploads)
                    {
                        OverwriteMultiple.Text = SPHttpUtility.HtmlEncode(UploadHelpTitle);
                        MultipleItemSection.Visible = true;
                        SingleItemSection.Visible = false;
                        foreach (SPField field in CurrentList.Fields)
                        {
                            // One required field that can appear on the edit form is enough to
                            // show the warning, since multiple upload cannot fill it in per file.
                            if (field.Required && field.CanBeDisplayedInEditForm)
                            {
                                MultipleUploadWarning.Visible = true;
                            }
                        }

                        // The multiple-upload control posts to the list's new form through
                        // shtml.dll. The URL is path-encoded, key-value encoded and then
                        // HTML-encoded for output.
                        string submitToForm = base.Web.Url + "/_vti_bin/shtml.dll/" + CurrentList.Forms[PAGETYPE.PAGE_NEWFORM].Url;
                        PostURL.Text = SPHttpUtility.HtmlEncode(SPHttpUtility.UrlKeyValueEncode(SPHttpUtility.UrlPathEncode(submitToForm, true)));
                        // Priority for the return address: the dialog-close URL, then SourceUrl,
                        // then the base RedirectUrl.
                        ConfirmationURL.Text = SPHttpUtility.HtmlEncode(strUrl != null ? strUrl : SourceUrl != null ? SourceUrl : base.RedirectUrl);
                    }
                    else
                    {
                        if (!CurrentList.EnableVersioning)
                        {
                            VersionCommentSection.Visible = false;
                        }

                        OverwriteSingle.Text = SPHttpUtility.HtmlEncode(UploadHelpTitle);

                        if (!SPUtility.IsCompatibilityLevel15Up && AllowMultipleUploads)
                        {
                            StringBuilder url = new StringBuilder();
                            url.Append("Upload.aspx?MultipleUpload=1&List=");
                            url.Append(CurrentList.ID.ToString());
                            if (IsDialogMode)
                            {
                                url.Append("&IsDlg=1");
                            }
                            url.Append("&RootFolder=");
                            url.Append(SPHttpUtility.UrlKeyValueEncode(CurrentFolderServerRelativeUrl));
                            if (IsDialogMode)
                            {
                                url.Append("&Source=");
                                url.Append(SPHttpUtility.UrlKeyValueEncode(strUrl));
                            }
                            else if (SourceUrl != null)
                            {
                                url.Append("&Source=");
                                url.Append(SPHttpUtility.UrlKeyValueEncode(SourceUrl));
                            }

                            UploadMultipleLink.Visible = CurrentList.DoesUserHavePermissions(SPBasePermissions.UseClientIntegration);
                            UploadMultipleLink.NavigateUrl = url.ToString();
                        }
                        else if (UploadMultipleLink != null)
                        {
                            UploadMultipleLink.Visible = false;
                        }
                    }
                    // Shows the folder the files will be uploaded to.
                    Destination.Text = SPHttpUtility.HtmlEncode(CurrentFolderServerRelativeUrl);

                    if (SPUtility.IsCompatibilityLevel15Up && OpenWithExplorerLink != null)
                    {
                        // The explorer link is shown only for document libraries that are not wiki
                        // page libraries, not the solution gallery and not general uploads.
                        // Multiple uploads must also be allowed, and the user must have client
                        // integration permission.
                        OpenWithExplorerLink.Visible = CurrentList.BaseType == SPBaseType.DocumentLibrary /* Document Libraries */
                            && CurrentList.BaseTemplate != SPListTemplateType.WebPageLibrary /* Not a wiki page library */
                            && !IsSolutionCatalog /* Not the Solution Gallery */
                            && !IsGeneralUpload /* Must not be browser-enabled */
                            && AllowMultipleUploads /* Multiple upload must be allowed */
                            && CurrentList.DoesUserHavePermissions(SPBasePermissions.UseClientIntegration);
                    }
                }
                else
                {
                    // AJAX requests skip the form setup and submit at once with null sender and
                    // arguments.
                    OnSubmit(null, null);
                }
            }
        }

        protected override void OnPreInit(EventArgs e)
        {
            // The target page is chosen by SupportHtml5: "1" goes to Html5Upload.aspx and any
            // other value goes to UploadEx.aspx. In both cases the original query string is copied
            // unchanged.
            SPSecurity.RunWithElevatedPrivileges(() =>
            {
                if (Request.QueryString["SupportHtml5"] == "1")
                {
                    System.Collections.Specialized.NameValueCollection queryString = System.Web.HttpUtility.ParseQueryString(Request.QueryString.ToString());
                    string uploadUrl = SPContext.Current.Web.Url + "/_layouts/ElriFen.ListManagement.BatchEdit/Html5Upload.aspx";
                    string qs = "?" + queryString.ToString();
                    uploadUrl += qs;
                    Response.Redirect(uploadUrl);
                }
                else
                {
                    System.Collections.Specialized.NameValueCollection queryString = System.Web.HttpUtility.ParseQueryString(Request.QueryString.ToString());
                    string uploadUrl = SPContext.Current.Web.Url + "/_layouts/ElriFen.ListManagement.BatchEdit/UploadEx.aspx";
                    string qs = "?" + queryString.ToString();
                    uploadUrl += qs;
                    Response.Redirect(uploadUrl);
                }

            });

            // Marks the page as a custom page for the base UploadPage before its own PreInit runs.
            customPage = true;
            base.OnPreInit(e);
        }
    }
}
