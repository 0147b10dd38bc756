/*
 * Hosts the form for adding, editing or deleting one permission part in the current list's
 * association data. OnInit resolves the part. A PartId query value selects an existing part in
 * AssociationData and sets the editing state; otherwise a new part is built, with its type taken
 * from the query string. Either way the part is handed to PermissionPartControl. The OK, Delete
 * and Cancel handlers write changes back into AssociationData and redirect to the main form that
 * matches the part type. OnLoad builds the breadcrumb, and OnPreRender sets button visibility,
 * texts, CSS and scripts.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ElriFen.Common;
using ElriFen.Common.UI;
using ElriFen.Web;

namespace ElriFen.PermissionBoost
{
    public class ColumnViewPermissionPartForm : PermissionSettingPage
    {
        protected PermissionPartControl PermissionPartControl;
        /// <summary>
        /// OnPreRender copies visibility, text and the client click script from each bottom button
        /// to its Top counterpart, so only the bottom buttons are set directly.
        /// </summary>
        protected Button OKButtonTop;
        protected Button DeleteButtonTop;
        protected Button CancelButtonTop;
        protected Button OKButton;
        protected Button DeleteButton;
        protected Button CancelButton;
        protected SiteNavigatorControl NavigatorControl;

        public static readonly string PageName = "ColumnViewPermissionPartForm.aspx";
        /// <summary>
        /// Query string key that carries the GUID of an existing part; when it is present, the page
        /// switches to editing that part.
        /// </summary>
        public static readonly string PartId = "PartId";

        public static readonly string PermissionPartFormJS = @"PermissionPartForm.js";

        protected string pageTitle = String.Empty;
        protected string pageTitleInArea = String.Empty;
        protected string pageDescription = String.Empty;

        private ElriFen.Common.DebugInfoUtility debugInfo = new DebugInfoUtility();

        public override string FormName
        {
            get { return ColumnViewPermissionPartForm.PageName; }
        }

        /// <summary>
        /// Starts as a fresh part for the add case; OnInit replaces it with the stored part when
        /// PartId is given.
        /// </summary>
        private PermissionSettingPart permissionPart = new PermissionSettingPart();
        /// <summary>
        /// Set to Editing only when an existing part was found; in the add case it is never
        /// assigned and keeps the enum's default value, which OnPreRender and GetPageTitleInArea
        /// compare against.
        /// </summary>
        private PermissionPartState permissionPartState;

        public override PermissionSettingType PermissionSettingType
        {
            get { return permissionPart.PartType; }
        }

        /// <summary>
        /// Picks the redirect target: view permission parts return to the view main form, and every
        /// other part type returns to the column main form.
        /// </summary>
        private string MainFormName
        {
            get
            {
                if (this.permissionPart.PartType == PermissionSettingType.ViewPermission)
                    return ViewPermissionMainForm.PageName;
                else
                    return ColumnPermissionMainForm.PageName;
            }
        }
        /// <summary>
        /// CollectData fills permissionPart from the control and returns false when the input is
        /// rejected; in that case the page stays and LoadAssociationData runs instead of the
        /// redirect.
        /// </summary>
        protected void OKButton_Click(object sender, EventArgs e)
        {
            if (PermissionPartControl.CollectData(this.AssociationData, this.permissionPart))
            {
                // Only a new part gets a fresh Id and is added to the collection; an edited part
                // came from AssociationData and is not added again, so it is not duplicated.
                if (permissionPartState == PermissionPartState.New)
                {
                    permissionPart.Id = Guid.NewGuid();
                    AssociationData.PermissionParts.Add(this.permissionPart);
                }

                this.Redirect(this.MainFormName);
            }
            else
                this.LoadAssociationData();
        }

        protected void DeleteButton_Click(object sender, EventArgs e)
        {
            // The Contains guard turns Delete on a part that was never added into a plain
            // redirect.
            if (this.AssociationData.PermissionParts.Contains(this.permissionPart))
            {
                AssociationData.PermissionParts.Remove(this.permissionPart);
            }
            this.Redirect(this.MainFormName);
        }
        protected void CancelButton_Click(object sender, EventArgs e)
        {
            this.Redirect(this.MainFormName);
        }

        /// <summary>
        /// Attached in FillPageNavigator to the breadcrumb's main page link.
        /// </summary>
        void MainPageButton_Click(object sender, EventArgs e)
        {
            this.Redirect(this.MainFormName);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The license check runs right after base initialization, before any query string or
            // association data is read.
            licenseUtil.VerifyLicense();
            //Get initialize datas
            if (Request.QueryString[ColumnViewPermissionPartForm.PartId] != null)
            {
                Guid partID = Guid.Empty;

                // A malformed GUID is turned into ArgumentException, the same exception thrown
                // below for a well-formed Id that matches no stored part.
                try
                {
                    partID = new Guid(Request.QueryString[ColumnViewPermissionPartForm.PartId]);
                }
                catch (System.FormatException)
                {
                    throw new ArgumentException();
                }

                if (this.AssociationData.ContainPermissionPart(partID))
                {
                    this.permissionPart = this.AssociationData.GetPermissionPart(partID);

                    permissionPartState = PermissionPartState.Editing;
                }
                else
                    throw new ArgumentException();
            }
            else
            {
                // Enum.Parse throws on a name that is not a PermissionSettingType member; when the
                // key is absent, the part keeps its default type.
                if (Request.QueryString[ProjectGlobal.PermissionPartTypeKey] != null)
                    permissionPart.PartType = (PermissionSettingType)Enum.Parse(typeof(PermissionSettingType), Request.QueryString[ProjectGlobal.PermissionPartTypeKey]);

                // A new view permission part starts from the list-wide default view permission
                // type held in AssociationData.
                if (permissionPart.PartType == PermissionSettingType.ViewPermission)
                    permissionPart.PermissionGrantSetting.ViewPermissionSetting.DefaultViewPermissionType = this.AssociationData.DefaultViewPermissionType;
            }
            
            
            // This runs in OnInit on every request, before ASP.NET restores view state and posted
            // values, so the control is set up again before the postback data is applied.
            this.PermissionPartControl.InitializeControl(list, null, permissionPart.PartType, String.Empty);


            this.PermissionPartControl.SetData(list, permissionPart);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The breadcrumb is rebuilt on every request, postbacks included, so the dynamically
            // created main page link exists when its Click event is raised after Load.
            this.FillPageNavigator();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            //Init Delete Button
            if (permissionPartState == PermissionPartState.New)
                this.DeleteButton.Visible = false;
            else
                this.DeleteButton.Visible = true;
            this.DeleteButtonTop.Visible = DeleteButton.Visible;
            this.SetUIText();
            // The stylesheet path is built from the project name under the _layouts folder.
            ProjectGlobal.RegisterCssFile(this.Page, String.Format(@"/_layouts/{0}/PermissionPart.css", ProjectGlobal.ProjectName));
            RegisterJavaScript();
        }

        private void SetUIText()
        {
            // pageTitle and pageTitleInArea receive the same Add or Modify title; the button texts
            // come from resources, and the top buttons mirror them.
            this.pageTitleInArea = GetPageTitleInArea();
            this.pageTitle = this.pageTitleInArea;


            this.OKButton.Text = PermissionPartFormRes.OKButtonText;
            this.DeleteButton.Text = PermissionPartFormRes.DeleteButtonText;
            this.CancelButton.Text = PermissionPartFormRes.CancelButtonText;

            OKButtonTop.Text = OKButton.Text;
            DeleteButtonTop.Text = DeleteButton.Text;
            CancelButtonTop.Text = CancelButton.Text;
        }

        /// <summary>
        /// Breadcrumb order is list title, list settings page, a postback link back to the main
        /// form, then the current page title as plain text with an empty URL.
        /// </summary>
        private void FillPageNavigator()
        {
            //Add ListTitle link into naviagtor
            NavigatorControl.AppendListNavigatorItem(this.list);
            //Add List Settings link into naviagtor
            NavigatorControl.AppendNavigatorItem(PermissionMainFormRes.ListSettingsPageNavigatorText
            , ProjectGlobal.GetListSettingPageUrl(this.list));
            //MainPage link naviagtor
            LinkButton mainPageNavigator = new LinkButton();
            mainPageNavigator.Text = PermissionMainFormRes.PageNavigatorText;
            mainPageNavigator.Click += new EventHandler(MainPageButton_Click);

            NavigatorControl.AppendNavigatorItem(mainPageNavigator);
            //Add Current Page into navigator
            string pageTitleInNavigator = GetPageTitleInArea();
            NavigatorControl.AppendNavigatorItem(pageTitleInNavigator, String.Empty);
        }



        /// <summary>
        /// Picks a resource title by part type and state: Editing yields the Modify text, any other
        /// state the Add text. For example, an editing view part gets ModifyViewPermission, while a
        /// type outside item, form and view returns an empty string.
        /// </summary>
        private string GetPageTitleInArea()
        {
            string pageTitle = string.Empty;

            switch (this.permissionPart.PartType)
            {
                case PermissionSettingType.ItemPermission:
                    if (this.permissionPartState == PermissionPartState.Editing)
                        pageTitle = PermissionPartFormRes.ModifyItemPermission;
                    else
                        pageTitle = PermissionPartFormRes.AddItemPermission;
                    break;
                case PermissionSettingType.FormPermission:
                    if (this.permissionPartState == PermissionPartState.Editing)
                        pageTitle = PermissionPartFormRes.ModifyFormPermission;
                    else
                        pageTitle = PermissionPartFormRes.AddFormPermission;
                    break;
                case PermissionSettingType.ViewPermission:
                    if (this.permissionPartState == PermissionPartState.Editing)
                        pageTitle = PermissionPartFormRes.ModifyViewPermission;
                    else
                        pageTitle = PermissionPartFormRes.AddViewPermission;
                    break;
            }

            return pageTitle;
        }

        /// <summary>
        /// Registers the page script and each listed control script, keyed by this page's runtime
        /// type.
        /// </summary>
        private void RegisterJavaScript()
        {
            Type t = this.GetType();
            ProjectGlobal.RegisterJavascriptFile(this, t, PermissionPartFormJS);
            ProjectGlobal.RegisterJavascriptFile(this, t, ConditionControl.InsertTextJS);

            ProjectGlobal.RegisterJavascriptFile(this, t, DoubleGroupedItemPicker.DoubleGroupedItemPickerJS);
            ProjectGlobal.RegisterJavascriptFile(this, t, HideActionMenuControl.HideActionMenuJS);
            ProjectGlobal.RegisterJavascriptFile(this, t, ListFieldRecipientControl.ListFieldRecipientControlJS);
            ProjectGlobal.RegisterJavascriptFile(this, t, ListFieldRecipientRepeaterControl.ListFieldRecipientRepeaterControlJS);
            ProjectGlobal.RegisterJavascriptFile(this, t, PermissionGrantControl.PermissionGrantControlJS);
            ProjectGlobal.RegisterJavascriptFile(this, t, UserFieldRecipientControl.UserFieldRecipientControlJS);
            ProjectGlobal.RegisterJavascriptFile(this, t, ViewPermissionControl.ViewPermissionControlJS);

            //Delete Button
            this.DeleteButton.OnClientClick = String.Format("javascript:return confirm('{0}');"
                ,PermissionPartFormRes.DeleteButtonWarning);
            this.DeleteButtonTop.OnClientClick = this.DeleteButton.OnClientClick;
        }
    }
}
