// Stand-in for Microsoft.SharePoint.ApplicationPages.UploadPage, which no registry serves:
// _layouts/Upload.aspx. It uploads the posted file (InputFile) into the list folder given by the
// query string (List, RootFolder), overwriting when OverwriteSingle is checked, then goes to the
// confirmation URL or Source.
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.ApplicationPages
{
    public partial class UploadPage : LayoutsPageBase
    {
        protected HtmlInputFile InputFile;
        protected CheckBox OverwriteSingle;
        protected CheckBox OverwriteMultiple;
        protected HyperLink ListTitle;
        protected HyperLink UploadMultipleLink;
        protected HyperLink OpenWithExplorerLink;
        protected Literal ConfirmationURL;
        protected HtmlInputHidden uploadLocation;
        protected HtmlInputHidden uploadLocationMultiple;
        protected Literal PostURL;
        protected Literal Destination;
        protected Control SingleItemSection;
        protected Control MultipleItemSection;
        protected Control MultipleUploadWarning;
        protected Control VersionCommentSection;

        protected string strListTitle;
        protected bool customPage;
        protected object PageTarget;

        private const int SolutionCatalogTemplate = 121;
        private SPList currentList;

        protected SPList CurrentList
        {
            get
            {
                if (currentList == null && Web != null)
                {
                    string listId = Request.QueryString["List"];
                    Guid id;
                    if (!string.IsNullOrEmpty(listId) && Guid.TryParse(listId, out id))
                        currentList = Web.Lists[id];
                }
                return currentList;
            }
        }

        protected bool IsDocumentLibrary
        {
            get { return CurrentList != null && CurrentList.BaseType == SPBaseType.DocumentLibrary; }
        }

        protected bool IsGeneralUpload
        {
            get { return CurrentList == null || CurrentList.BaseType != SPBaseType.DocumentLibrary; }
        }

        protected bool IsSolutionCatalog
        {
            get { return CurrentList != null && (int)CurrentList.BaseTemplate == SolutionCatalogTemplate; }
        }

        protected bool IsAJAX
        {
            get { return Request.QueryString["IsAjax"] == "1"; }
        }

        protected bool AllowMultipleUploads
        {
            get { return Request.QueryString["MultipleUpload"] == "1"; }
        }

        protected bool MultipleUploadMode
        {
            get { return AllowMultipleUploads; }
        }

        protected bool InsideDocSet
        {
            get { return false; }
        }

        protected bool ShowFolderPicker
        {
            get { return IsDocumentLibrary && string.IsNullOrEmpty(Request.QueryString["RootFolder"]); }
        }

        protected string SourceUrl
        {
            get { return Request.QueryString["Source"]; }
        }

        protected string RedirectUrl
        {
            get { return CurrentList == null ? Web.Url : CurrentList.DefaultViewUrl; }
        }

        protected string CurrentFolderServerRelativeUrl
        {
            get
            {
                string rootFolder = Request.QueryString["RootFolder"];
                if (!string.IsNullOrEmpty(rootFolder))
                    return rootFolder;
                return CurrentList == null ? null : CurrentList.RootFolder.ServerRelativeUrl;
            }
        }

        /// <summary>
        /// This stub never reads VersionCommentSection or OverwriteMultiple: the file is added with
        /// only its name, its bytes and the overwrite flag. SharePoint's upload page also offers a
        /// version comment for libraries that keep versions.
        /// </summary>
        protected virtual void OnSubmit(object o, EventArgs e)
        {
            // An AJAX upload (IsAjax=1) is no postback, and Mono's HtmlInputFile gives its file only on a postback.
            HttpPostedFile posted = InputFile == null ? null : InputFile.PostedFile ?? Request.Files[InputFile.UniqueID];
            if (CurrentList == null || posted == null || posted.ContentLength == 0)
                return;
            byte[] content = new byte[posted.ContentLength];
            posted.InputStream.Read(content, 0, content.Length);
            bool overwrite = OverwriteSingle == null || OverwriteSingle.Checked;
            string folderUrl = CurrentFolderServerRelativeUrl;
            if (uploadLocation != null && !string.IsNullOrEmpty(uploadLocation.Value))
                folderUrl = CurrentList.RootFolder.ServerRelativeUrl.TrimEnd('/') + "/" + uploadLocation.Value.Trim('/');
            SPFolder folder = Web.GetFolder(folderUrl);
            folder.Files.Add(Path.GetFileName(posted.FileName), content, overwrite);
            string next = ConfirmationURL != null && !string.IsNullOrEmpty(ConfirmationURL.Text) ? HttpUtility.HtmlDecode(ConfirmationURL.Text) : SourceUrl ?? RedirectUrl;
            Response.Redirect(next, false);
        }
    }
}
