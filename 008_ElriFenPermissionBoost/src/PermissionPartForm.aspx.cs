/*
 * A page that creates or edits one permission setting part in the base form's association data,
 * with PermissionPartControl doing the field editing. OnInit chooses the mode from the query
 * string: a PartId GUID loads an existing part for editing, otherwise a part type value sets the
 * type of a new part, and then the control is initialized and filled. OK collects data through the
 * control and, for a new part, gives it a fresh id and adds it before redirecting to the main
 * form. Delete removes the part, and Cancel and the breadcrumb link only redirect. Pre-render sets
 * button visibility and text, the stylesheet and the scripts.
 */
namespace ElriFen.PermissionBoost
{
    #region Import

    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Microsoft.SharePoint.WebControls;

    using ElriFen.Common;
    using ElriFen.Common.UI;
    using ElriFen.Web;

    #endregion

    public class PermissionPartForm : PermissionWorkflowAssociationForm
    {
        #region Fields

        public static readonly string PageName = "PermissionPartForm.aspx";
        /// <summary>
        /// Query string key for the id of the part to edit.
        /// </summary>
        public static readonly string PartId = "PartId";
        public static readonly string PermissionPartFormJS = "PermissionPartForm.js";

        protected PermissionPartControl PermissionPartControl;
        protected System.Web.UI.WebControls.Button OKButtonTop;
        protected System.Web.UI.WebControls.Button DeleteButtonTop;
        protected System.Web.UI.WebControls.Button CancelButtonTop;
        protected System.Web.UI.WebControls.Button OKButton;
        protected System.Web.UI.WebControls.Button DeleteButton;
        protected System.Web.UI.WebControls.Button CancelButton;
        protected SiteNavigatorControl NavigatorControl;

        protected string pageTitle = string.Empty;
        protected string pageTitleInArea = string.Empty;
        protected string pageDescription = string.Empty;

        /// <summary>
        /// Starts as a new part so that create mode has an object to fill; in edit mode OnInit
        /// replaces it with what GetPermissionPart returns.
        /// </summary>
        private PermissionSettingPart permissionPart = new PermissionSettingPart();
        /// <summary>
        /// Only ever set to Editing, in OnInit. In every other case it keeps the enum's default
        /// value, which the checks against Creating rely on.
        /// </summary>
        private PermissionPartState permissionPartState;

        private DebugInfoUtility debugInfo = new DebugInfoUtility();

        #endregion

        #region Event Handler

        /// <summary>
        /// CollectData writes into permissionPart and also checks the name against the other parts
        /// in AssociationData.
        /// </summary>
        protected void OKButton_Click(object sender, EventArgs e)
        {
            if (this.PermissionPartControl.CollectData(this.AssociationData, this.permissionPart))
            {
                if (this.permissionPartState == PermissionPartState.Creating)
                {
                    // The id is assigned only here, after validation passes, and only new parts
                    // are added. Edited parts are already in the collection.
                    this.permissionPart.Id = Guid.NewGuid();

                    this.AssociationData.PermissionParts.Add(this.permissionPart);
                }

                this.Redirect(PermissionMainForm.PageName);
            }
            else
            {
                // has some input error.
                this.LoadAssociationData();
            }
        }

        protected void DeleteButton_Click(object sender, EventArgs e)
        {
            // The Contains guard makes Delete do nothing for a part that is not in the collection.
            // In create mode the Delete buttons are hidden anyway.
            if (this.AssociationData.PermissionParts.Contains(this.permissionPart))
            {
                this.AssociationData.PermissionParts.Remove(this.permissionPart);
            }

            this.Redirect(PermissionMainForm.PageName);
        }

        protected void CancelButton_Click(object sender, EventArgs e)
        {
            this.Redirect(PermissionMainForm.PageName);
        }

        /// <summary>
        /// Click handler for the link button that FillPageNavigator builds on each load.
        /// </summary>
        private void MainPageButton_Click(object sender, System.EventArgs e)
        {
            this.Redirect(PermissionMainForm.PageName);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The license is checked before any query string is read.
            this.licenseUtil.VerifyLicense();

            // Get the permission part.
            if (this.Request.QueryString[PartId] != null)
            {
                var partID = Guid.Empty;
                try
                {
                    // A malformed GUID, such as "abc", raises a FormatException, which is turned
                    // into an ArgumentException.
                    partID = new Guid(this.Request.QueryString[PartId]);
                }
                catch (FormatException)
                {
                    throw new ArgumentException();
                }

                // A well-formed id that matches no stored part also throws.
                if (this.AssociationData.ContainPermissionPart(partID))
                {
                    this.permissionPart = this.AssociationData.GetPermissionPart(partID);
                    this.permissionPartState = PermissionPartState.Editing;
                }
                else
                {
                    throw new ArgumentException();
                }
            }
            else if (this.Request.QueryString[ProjectGlobal.PermissionPartTypeKey] != null)
            {
                // Enum.Parse accepts a member name or a numeric string; an unknown name throws. If
                // neither query key is present, the new part keeps its default type.
                this.permissionPart.PartType =
                    (PermissionSettingType)
                    Enum.Parse(typeof(PermissionSettingType), this.Request.QueryString[ProjectGlobal.PermissionPartTypeKey]);
            }

            // Runs on every request, including postbacks. Because OnInit comes before ASP.NET
            // loads posted values, controls that read post data end up with the user's input
            // instead of these stored values.
            this.PermissionPartControl.InitializeControl(this.list, this.contentType, this.permissionPart.PartType, this.workflowAssociationName);
            this.PermissionPartControl.SetData(this.list, this.permissionPart);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The breadcrumb, with its dynamically created link button, is rebuilt on every load
            // so the link's Click handler stays attached.
            this.FillPageNavigator();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (this.permissionPartState == PermissionPartState.Creating)
            {
                this.DeleteButton.Visible = false;
            }
            else
            {
                this.DeleteButton.Visible = true;
            }

            // The top Delete button always mirrors the visibility of the bottom one.
            this.DeleteButtonTop.Visible = this.DeleteButton.Visible;

            this.SetUIText();

            ProjectGlobal.RegisterCssFile(this.Page, string.Format("/_layouts/{0}/PermissionPart.css", ProjectGlobal.ProjectName));

            this.RegisterJavaScript();
        }

        #endregion

        private void SetUIText()
        {
            this.pageTitle = PermissionPartFormRes.PageTitle;
            // Uses the same title as the last breadcrumb item.
            this.pageTitleInArea = this.GetPageTitleInArea();

            this.OKButton.Text = PermissionPartFormRes.OKButtonText;
            this.DeleteButton.Text = PermissionPartFormRes.DeleteButtonText;
            this.CancelButton.Text = PermissionPartFormRes.CancelButtonText;

            this.OKButtonTop.Text = this.OKButton.Text;
            this.DeleteButtonTop.Text = this.DeleteButton.Text;
            this.CancelButtonTop.Text = this.CancelButton.Text;
        }

        private void FillPageNavigator()
        {
            this.NavigatorControl.AppendListNavigatorItem(this.list);
            this.NavigatorControl.AppendNavigatorItem(PermissionMainFormRes.ListSettingsPageNavigatorText, ProjectGlobal.GetListSettingPageUrl(this.list));
            var permissionPartMainFormLinkButton = new System.Web.UI.WebControls.LinkButton();
            permissionPartMainFormLinkButton.Text = PermissionMainFormRes.PageNavigatorText;
            permissionPartMainFormLinkButton.Click += new EventHandler(this.MainPageButton_Click);
            this.NavigatorControl.AppendNavigatorItem(permissionPartMainFormLinkButton);
            // The current page is added as the last breadcrumb item with an empty URL.
            var currentPage = this.GetPageTitleInArea();
            this.NavigatorControl.AppendNavigatorItem(currentPage, string.Empty);
        }

        /// <summary>
        /// The result is chosen by part type and then by mode. For example, ViewPermission in
        /// Editing gives ModifyViewPermission. Any other part type returns an empty string.
        /// </summary>
        private string GetPageTitleInArea()
        {
            var result = string.Empty;
            switch (this.permissionPart.PartType)
            {
                case PermissionSettingType.ItemPermission:
                    if (this.permissionPartState == PermissionPartState.Editing)
                    {
                        result = PermissionPartFormRes.ModifyItemPermission;
                    }
                    else
                    {
                        result = PermissionPartFormRes.AddItemPermission;
                    }
                    break;
                case PermissionSettingType.FormPermission:
                    if (this.permissionPartState == PermissionPartState.Editing)
                    {
                        result = PermissionPartFormRes.ModifyFormPermission;
                    }
                    else
                    {
                        result = PermissionPartFormRes.AddFormPermission;
                    }
                    break;

                case PermissionSettingType.ViewPermission:
                    if (this.permissionPartState == PermissionPartState.Editing)
                    {
                        result = PermissionPartFormRes.ModifyViewPermission;
                    }
                    else
                    {
                        result = PermissionPartFormRes.AddViewPermission;
                    }
                    break;

            default:
                    break;
            }

            return result;
        }

        private void RegisterJavaScript()
        {
            // Register the JS file.
            var pageType = this.GetType();
            // Registers scripts for this page and for the child controls it hosts.
            ProjectGlobal.RegisterJavascriptFile(this, pageType, PermissionPartFormJS);
            ProjectGlobal.RegisterJavascriptFile(this, pageType, ConditionControl.InsertTextJS);
            ProjectGlobal.RegisterJavascriptFile(this, pageType, DoubleGroupedItemPicker.DoubleGroupedItemPickerJS);
            ProjectGlobal.RegisterJavascriptFile(this, pageType, HideActionMenuControl.HideActionMenuJS);
            ProjectGlobal.RegisterJavascriptFile(this, pageType, ListFieldRecipientControl.ListFieldRecipientControlJS);
            ProjectGlobal.RegisterJavascriptFile(this, pageType, ListFieldRecipientRepeaterControl.ListFieldRecipientRepeaterControlJS);
            ProjectGlobal.RegisterJavascriptFile(this, pageType, PermissionGrantControl.PermissionGrantControlJS);
            ProjectGlobal.RegisterJavascriptFile(this, pageType, UserFieldRecipientControl.UserFieldRecipientControlJS);

            var jsKey = PermissionPartFormJS;
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(pageType, jsKey))
            {
                // The include URL is built by UrlUtility from the file name and the executing
                // assembly. It is registered only if no include with the same type and key exists
                // yet.
                var jsPath = UrlUtility.MakeSuffixedJavascriptUrl(PermissionPartFormJS, System.Reflection.Assembly.GetExecutingAssembly());
                this.Page.ClientScript.RegisterClientScriptInclude(pageType, jsKey, jsPath);
            }

            // Add the js code to delete button.
            this.DeleteButton.OnClientClick = string.Format("javascript:return confirm('{0}');", PermissionPartFormRes.DeleteButtonWarning);
            // Both Delete buttons use the same confirm dialog; choosing Cancel returns false and
            // stops the postback.
            this.DeleteButtonTop.OnClientClick = this.DeleteButton.OnClientClick;
        }
    }
}
