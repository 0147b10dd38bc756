/*
 * Builds a SharePoint administration page that lists licensable product features with a summary
 * license status per product, plus a hidden detail table under each product that the browser can
 * expand. OnInit checks for farm administrator rights and then takes one of two paths. If the
 * global configuration is missing, it starts initialization and shows a waiting panel whose
 * progress control polls until done. Otherwise it fills the server code and farm ID and builds the
 * grid. The lazily built, title-sorted ElriFenFeatures list feeds the grid rows, the feature id
 * array given to client script, and RaiseCallbackEvent. RaiseCallbackEvent rebuilds one feature's
 * detail table on demand and returns it through GetCallbackResult.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.License.Resources;
using ElriFen.SharePoint;
using ElriFen.SharePoint.WebControls;
using ElriFen.Web.UI.WebControls;
using System.Text;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Xml.Serialization;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using ElriFen.Web;
using System.ComponentModel;
using System.Web.Hosting;
using System.DirectoryServices;
using System.Web.UI.WebControls;
using ElriFen.Common.Xml;
namespace ElriFen.License.Management
{
    /// <summary>
    /// ASP.NET runs a client callback in two steps: RaiseCallbackEvent runs first and stores its
    /// output in callBackReturnValue, then GetCallbackResult returns that field. Both calls happen
    /// on the same page instance.
    /// </summary>
    public class LicenseCenterMainForm: ElriFen.SharePoint.PageBase, System.Web.UI.ICallbackEventHandler
    {
        #region const
        /// <summary>
        /// Fallback purchase address used by GetBuyNowUrl when a feature definition has no buy-now
        /// property of its own.
        /// </summary>
        public static readonly string BuyNowUrl = "http://www.vendor.example/purchase.html";
        /// <summary>
        /// IsElriFenFeature treats display names starting with either prefix constant as candidate
        /// products.
        /// </summary>
        private const string ElriFenFeaturePrefix = "ElriFen.";
        private const string RentanorFeaturePrefix = "Rentanor.SharePoint.";
        /// <summary>
        /// IsElriFenFeature checks both display names so the license center's own feature never
        /// appears as a product row.
        /// </summary>
        private const string OldLicenseCenterFeatureDisplayName = "Rentanor.SharePoint.LicenceCenter";
        private const string LicenseCenterFeatureDisplayName = "ElriFen.LicenseManagementCenter";
        #endregion

        #region QueryString.
        /// <summary>
        /// Query string parameter names this page reads. FeatureId and SiteId are parsed by the
        /// properties below and passed on to client script.
        /// </summary>
        internal class QueryStringKey
        {
            public static readonly string FEATURE_ID = "FeatureId";
            public static readonly string BUYNOW_URL = "BuyNowUrl";
            public static readonly string PRODUCT_VERSION = "Version";
            public static readonly string RELEASE_DATE = "Release";
            public static readonly string GET_USER_DETAIL = "GetUserDetail";
            public static readonly string SITE_COLLECTION_ID = "SiteId";
        }
        #endregion

        /// <summary>
        /// Written by RaiseCallbackEvent and read by GetCallbackResult. It stays empty when the
        /// callback argument is not a usable feature id or the feature has no detail table.
        /// </summary>
        private string callBackReturnValue = String.Empty;
		/// <summary>
		/// Guid.Empty means "not parsed yet" as well as "absent or invalid". CurrentFeatureId
		/// therefore tries again on each access while the value is still empty.
		/// </summary>
		private Guid currentFeatureId = Guid.Empty;
        private Guid siteId = Guid.Empty;
        public static readonly string NO_USER_LIMIT = "NoUserLimit";
        public static readonly string ALLOW_REMOVE_LICENSE = "AllowRemoveLicense";

        
        /// <summary>
        /// Both titles are filled from resources in SetPageResource.
        /// </summary>
        protected string pageTitle;
        protected string pageTitleInArea;
        protected Literal PageTitleLiteral;
        protected Literal WaitingLiteral;
        protected Label LargestSiteCollectionUserNumberTitleLabel;
        protected Label LargestSiteCollectionUserNumberLabel;
        protected ImageContainer LargetSiteCollectionUserNumberLinkButton;

        protected Label ServerCodeTitleLabel;
        protected Label ServerCodeLabel;
        protected Label FarmIDTitleLabel;
        protected Label FarmIDLabel;
        protected HyperLink UserDetailHyperLink;

        protected Label ServerSelectionDescriptionLabel;
        protected GenerateImageContainer ServerGenerateLicenseButton;
        protected Label DownloadLicenseDesc;
        protected Label LicenseInfomationLabel;
        protected ListSiteMapPathControl SiteMapControl;
        protected GridControl LicenseGridControl;
        protected Panel MainPanel;
        protected Panel WaitingPanel;
        protected ElriFen.Web.UI.WebControls.ProgressControl IntializeProgressControl;

        protected bool noUserLimit;
        /// <summary>
        /// Largest user count found among the site collections. OnInit fills it on both normal and
        /// callback requests, but a callback leaves it at 0 when the configuration does not exist
        /// yet. SetPageResource, BuildSiteTable and BuildFarmTable all read it.
        /// </summary>
        private int farmMaxUsers;
        private List<SPFeatureDefinition> elriFenFeatures;
        /// <summary>
        /// Product feature definitions for this request, computed once per page instance. On the
        /// administration web application the list comes from every farm definition. Elsewhere it
        /// comes from the features activated on the current site collection.
        /// </summary>
        private List<SPFeatureDefinition> ElriFenFeatures
        {
            get
            {
                if (elriFenFeatures == null)  
                {
                    if (Site.WebApplication.IsAdministrationWebApplication)
                    {
                        elriFenFeatures = GetElriFenFeaturesFromFarm();
                    }
                    else
                    {
                        elriFenFeatures = GetElriFenFeaturesFromSite();
                    }
                    // Sorting here fixes one order that the grid rows and the client-side feature
                    // id array both follow.
                    elriFenFeatures.Sort(CompareFeatureDefinition);
                }
                return elriFenFeatures; 
            }
        }

        /// <summary>
        /// Parses FeatureId from the query string. A malformed value such as "?FeatureId=abc" makes
        /// the Guid constructor throw; the exception is swallowed and Guid.Empty is returned.
        /// RegisterCallBackJS then emits no currentFeatureId.
        /// </summary>
        private Guid CurrentFeatureId
        {
            get
            {
                if (currentFeatureId == Guid.Empty)
                {
                    if (!String.IsNullOrEmpty(Request.QueryString[QueryStringKey.FEATURE_ID]))
                    {
                        try
                        {
                            currentFeatureId = new Guid(Request.QueryString[QueryStringKey.FEATURE_ID]);
                        }
                        catch { }
                    }
                }
                return currentFeatureId;
            }
        }
        /// <summary>
        /// Same lazy, exception-swallowing parse as CurrentFeatureId, using the SiteId parameter.
        /// An empty result suppresses siteCollectionId in the client script.
        /// </summary>
        private Guid SiteId
        {
            get
            {
                if (siteId == Guid.Empty)
                {
                    if (!String.IsNullOrEmpty(Request.QueryString[QueryStringKey.SITE_COLLECTION_ID]))
                    {
                        try
                        {
                            siteId = new Guid(Request.QueryString[QueryStringKey.SITE_COLLECTION_ID]);
                        }
                        catch { }
                    }
                }
                return siteId;
            }
        }
        /// <summary>
        /// Each product row's ID is this prefix plus the feature id. RegisterCallBackJS sends the
        /// client the prefix joined to the grid's naming container ClientID, so script can rebuild
        /// a row's client ID from a feature id.
        /// </summary>
        private static readonly string SiteRowIdPrefix = "siteRow_";
        #region SubTable Format
        /// <summary>
        /// FormateSubTable applies these to detail tables: indent for column 0 of every row, plus
        /// fixed widths for the header column and the value columns of row 0.
        /// </summary>
        private static readonly string SubTableHeaderPaddingLeft = "18px";
        private static readonly string SubTableHeaderWidth = "240px";
        private static readonly string SubTableCellWidth = "270px";
        #endregion

        #region GridControlHide reason.
        /// <summary>
        /// Parsed from a feature's "HiddenReason" property by HandleHiddenReason.
        /// ServerLicenseProduct makes a feature flagged hidden visible again; NonProductFeature
        /// keeps it hidden.
        /// </summary>
        public enum HiddenReason
        {
            NonProductFeature,
            ServerLicenseProduct
        }

        #endregion

        /// <summary>
        /// The progress handler is attached before base.OnInit. A callback request only checks
        /// permission and loads farmMaxUsers, because RaiseCallbackEvent builds its own table. A
        /// normal request may redirect (permission or cache clearing), may stop early while
        /// initialization runs, or builds the full grid.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            IntializeProgressControl.OnCallback += new ProgressEventHandler(IntializeProgressControl_OnCallback);
            // After polling reports completion, the page reloads so the next request finds the
            // configuration and takes the grid-building path.
            IntializeProgressControl.AfterCompleteScript = "window.location.reload();";
            base.OnInit(e);
            if (IsCallback)
            {
                ManagePermission();
                if (GlobalEnvironment.Configuration.Exists)
                {
                    farmMaxUsers = GlobalEnvironment.GreatestSiteUserAmount;
                }
            }
            else
            {
                ManagePermission();
                CheckClearCache();
                CentralAdminPageUtil.SelectApplicationManagementTab(this.Master); 
                // Without configuration, only the waiting panel renders. Initialization is
                // started, the request pauses half a second, and OnInit returns before any grid or
                // label data is loaded.
                if (!GlobalEnvironment.Configuration.Exists)
                {
                    MainPanel.Visible = false;
                    GlobalEnvironment.Initialize(true);
                    System.Threading.Thread.Sleep(500);
                    return;
                }
                else
                {
                    WaitingPanel.Visible = false;
                }
                // A failure while reading the server code or building the grid sends the user to
                // the SharePoint error page with the full exception text.
                try
                {
                    // Init data.
                    farmMaxUsers = GlobalEnvironment.GreatestSiteUserAmount;

                    ServerCodeLabel.Text = LicenseUtilityEx.GetServerCode();
                    // The "B" format wraps the GUID in braces, for example
                    // {00000000-0000-0000-0000-000000000000}.
                    FarmIDLabel.Text = SPFarm.Local.Id.ToString("B");

                    BuildLicenseGridControl();
                    BuildSiteMap();
                    
                }
                catch (Exception ex)
                {
                    SPUtility.TransferToErrorPage(ex.ToString()); 
                }
            }
        }

        /// <summary>
        /// Answers each progress poll with the current initialization percentage from
        /// GlobalEnvironment.
        /// </summary>
        ElriFen.Web.UI.WebControls.ProgressInfo IntializeProgressControl_OnCallback(object sender, ProgressEventArgs e)
        {
            ProgressInfo info = new ProgressInfo();
            info.Percent = GlobalEnvironment.GetInitializationProgress();
            return info;
        }

        /// <summary>
        /// When ClearCache=true appears (case-insensitive), this clears the global cache and
        /// redirects to the same path without that parameter, so a refresh does not clear it again.
        /// Response.Redirect ends the response, so the rest of OnInit does not run.
        /// </summary>
        private void CheckClearCache()
        {
            if (Request.QueryString["ClearCache"] != null && Request.QueryString["ClearCache"].Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                GlobalEnvironment.ClearCache();
                // The whole query is lowercased before removal. For example, "?ClearCache=true"
                // becomes "?", which is then emptied; "?FeatureId=X&ClearCache=true" becomes
                // "?featureid=x&".
                string queryString = Request.Url.Query.ToLower().Replace("clearcache=true", "");
                if (queryString == "?")
                {
                    queryString = string.Empty;
                }
                Response.Redirect(string.Format("{0}{1}", Request.Url.AbsolutePath, queryString));
            }
        }

        /// <summary>
        /// Assigns the localized captions. The user-count label is formatted with farmMaxUsers, so
        /// it shows whatever value OnInit has loaded by the time this runs.
        /// </summary>
        protected override void SetPageResource()
        {
            base.SetPageResource();
            // PageTitle literal.
            pageTitle = LicenseCenterMainFormRes.PageTitle;
            pageTitleInArea = LicenseCenterMainFormRes.PageTitleInArea;

            ServerSelectionDescriptionLabel.Text = LicenseCenterMainFormRes.PageDescription;
            ServerCodeTitleLabel.Text = LicenseCenterMainFormRes.ServerCodeTitleLabel_Text;
            FarmIDTitleLabel.Text = LicenseCenterMainFormRes.FarmIDTitleLabel_Text;

            ServerGenerateLicenseButton.Text = LicenseCenterMainFormRes.GenerateLicenseRequirement_Text;
            ServerGenerateLicenseButton.ToolTip = LicenseCenterMainFormRes.GenerateLicenseRequirement_ToolTip;

            LargetSiteCollectionUserNumberLinkButton.Text = LicenseCenterMainFormRes.LargestSiteCollectionUserNumberDetail_Text;
            LargetSiteCollectionUserNumberLinkButton.ToolTip = LicenseCenterMainFormRes.LargestSiteCollectionUserNumberDetail_Tip;

            LargestSiteCollectionUserNumberTitleLabel.Text = LicenseCenterMainFormRes.LargestSiteCollectionUserNumberTitle_Text;
            // LicenseStatus_UserAmount is a format string whose {0} receives farmMaxUsers.
            LargestSiteCollectionUserNumberLabel.Text = String.Format(LicenseCenterMainFormRes.LicenseStatus_UserAmount, farmMaxUsers);

            WaitingLiteral.Text = LicenseCenterMainFormRes.CollectingFromAllSiteCollection;
            DownloadLicenseDesc.Text = LicenseCenterMainFormRes.DownloadLicenseDesc;
            LicenseInfomationLabel.Text = LicenseCenterMainFormRes.LicenseInfomationLabel;

        }

        /// <summary>
        /// Registers the page's script file once, under a fixed key, and then the callback plumbing
        /// and page data the script depends on.
        /// </summary>
        protected override void RegisterScript()
        {
            base.RegisterScript();
            // Register client script include.
            Type type = this.GetType();
            string key = "ElriFen.License.Management.LicenseCenterMainForm";
            if (!Page.ClientScript.IsClientScriptIncludeRegistered(key))
            {
                string fileName = "LicenseCenterMainForm.js";
                Page.ClientScript.RegisterClientScriptInclude(type, key, ElriFen.Web.UrlUtility.MakeSuffixedJavascriptUrl(fileName, Assembly.GetExecutingAssembly()));
            }

            RegisterCallBackJS();
        }

        /// <summary>
        /// Only farm administrators may use the page. Anyone else goes to AccessDenied.aspx with
        /// Source set to the encoded current URL. OnInit calls this on both callback and normal
        /// requests.
        /// </summary>
        private void ManagePermission()
        {
            if (!SPFarm.Local.CurrentUserIsAdministrator(true))
            {
                SPUtility.Redirect("AccessDenied.aspx", SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage,
                    HttpContext.Current, "Source=" + SPEncode.UrlEncode(Page.Request.Url.ToString()));
            }
        }

        /// <summary>
        /// Breadcrumb with two nodes: the management home page, then the current page title with no
        /// link.
        /// </summary>
        private void BuildSiteMapControl()
        {
            SiteMapControl.EntryPointUrl = "/";
            SiteMapControl.AddNode(LicenseCenterMainFormRes.ElriFenManagement,"~/_admin/elrifen.foundation/elrifen.aspx");
            SiteMapControl.AddNode(LicenseCenterMainFormRes.PageTitle, string.Empty);
        }

        /// <summary>
        /// Builds the main grid with eight columns: icon, name, version, status, loading image,
        /// register, buy, filler. Row 0 is collapsed to zero height after the loop. Features after
        /// the first get a one-pixel separator row. For example, two features that both have detail
        /// tables produce rows 1 (product A), 2 (details A), 3 (separator), 4 (product B), 5
        /// (details B).
        /// </summary>
        private void BuildLicenseGridControl()
        {
            LicenseGridControl.UIVersion = GridControlUIVersion.Default;
            LicenseGridControl.Rows.Clear();
            LicenseGridControl.AddTextColumn("", 60);
            LicenseGridControl.AddTextColumn("", 200);
            LicenseGridControl.AddTextColumn("", 120);
            LicenseGridControl.AddTextColumn("", 200);
            LicenseGridControl.AddTextColumn("", 24);
            LicenseGridControl.AddTextColumn("", 120);
            LicenseGridControl.AddTextColumn("", 120);
            LicenseGridControl.AddTextColumn("");
            
            // Find all features.
            List<Guid> featureIDs = ElriFenFeatures.ConvertAll(delegate(SPFeatureDefinition feature)
                        { return feature.Id; });

            // Licenses for every listed feature are read in one pass against the licensed sites.
            // Each row then picks its own entries with FindLicensesByFeature.
            List<FeatureLicenseList> licenseList = LicensesReader.GetAllFeaturesLicense(featureIDs, GlobalEnvironment.LicensedSites);

            // Insert row by feature.
            int rowindex = 1;
            // rowindex starts at 1, leaving row 0 for the header row that the loop after this one
            // flattens.
            foreach (SPFeatureDefinition definition in ElriFenFeatures)
            {
                ElriFenFeature feature = new ElriFenFeature(definition);
                // Features that accept only CAL licenses get no row and no separator.
                if (feature.GetAcceptableLicenseType() == FeatureLicenseType.CAL) continue;
                if (rowindex > 1)
                {
                    System.Web.UI.WebControls.Image sectionImg = new System.Web.UI.WebControls.Image();
                    sectionImg.ImageUrl = "/_layouts/images/blank.gif";
                    sectionImg.Height = 1;
                    sectionImg.Width = 1;
                    LicenseGridControl.AddControl(rowindex, sectionImg);
                    // The separator is a single cell spanning all eight columns and styled as a
                    // section line.
                    LicenseGridControl.Rows[rowindex].Cells[0].ColumnSpan = 8;
                    LicenseGridControl.Rows[rowindex].Cells[0].CssClass = "ms-sectionline";
                    LicenseGridControl.Rows[rowindex].Cells[0].Height = 1;
                    LicenseGridControl.Rows[rowindex].Cells[0].Style.Add(HtmlTextWriterStyle.Padding, "0");
                    rowindex++;
                }
                // ObsoleteLicenseMode is static shared state. It is set per feature, true when the
                // definition lacks a license version property, before that feature's licenses are
                // matched and its row built. It is reset to false after the loop.
                FeatureLicenseManager.ObsoleteLicenseMode = definition.Properties[ProjectGlobal.FeatureKey_LicenseVersion] == null;
                var lis = LicensesReader.FindLicensesByFeature(licenseList, definition);
                
                InsertGridControlRow(ref rowindex, feature, lis);
            }
            foreach (TableCell cell in LicenseGridControl.Rows[0].Cells)
            {
                cell.Height = 0;
            }
            FeatureLicenseManager.ObsoleteLicenseMode = false;
        }

        /// <summary>
        /// Writes the product row at rowindex. If CreateLicenseTable returns a table, it also
        /// writes a hidden detail row right after it. rowindex is passed by ref and advanced past
        /// every row written, so the caller's next separator lands below them.
        /// </summary>
        private void InsertGridControlRow(ref int rowindex, ElriFenFeature destruction, FeatureLicenseList licenses)
        {
            LicenseGridControl.Style.Add("table-layout", "fixed");
            SPFeatureDefinition definition = destruction.Feature;
            string imageSrc = definition.GetImageUrl(System.Globalization.CultureInfo.CurrentUICulture);
            System.Web.UI.WebControls.Image image = new System.Web.UI.WebControls.Image();
            // Features without an icon fall back to GenericFeature.gif in the layouts images
            // folder.
            if (string.IsNullOrEmpty(imageSrc)) imageSrc = "GenericFeature.gif";
            image.ImageUrl = "/_layouts/images/" + imageSrc;
            image.Width = Unit.Pixel(24);
            image.AlternateText = destruction.FeatureTitle;
            image.ToolTip = destruction.FeatureTitle;
            image.Style.Add(HtmlTextWriterStyle.Cursor, "normal");
            // Clicking the icon passes the grandparent element, the product's table row, to the
            // client script that toggles its detail row.
            image.Attributes["onclick"] = "SPB.LC.dynamicSubTable(this.parentNode.parentNode);";
            LicenseGridControl.AddControl(rowindex, image, CellTextAlign.Left);
            HyperLink nameLink = CreateProductNameLink(destruction);
            LicenseGridControl.AddControl(rowindex, nameLink, CellTextAlign.Left);
            LicenseGridControl.AddText(rowindex, destruction.VersionString.ToString(), CellTextAlign.Left);
            LicenseGridControl.AddControl(rowindex, CreateProductLicenseStatus(destruction, licenses), CellTextAlign.Left);
            LicenseGridControl.AddControl(rowindex, CreateLoadingImg(), CellTextAlign.Left);
            LicenseGridControl.AddControl(rowindex, CreateRegisterButton(destruction), CellTextAlign.Left);
            LicenseGridControl.AddControl(rowindex, CreateBuyLink(destruction), CellTextAlign.Left);
            // The row ID combines SiteRowIdPrefix and the feature id, which is how client script
            // finds the row again.
            LicenseGridControl.Rows[rowindex].ID = SiteRowIdPrefix + definition.Id.ToString();
            LicenseGridControl.Rows[rowindex].Attributes["onclick"] = "SPB.LC.selectProductRow(this);";
            LicenseGridControl.AddText(rowindex, "");
            rowindex = rowindex + 1;
            // rowindex has already moved past the product row, so index rowindex - 1 below refers
            // to that product row.
            GridControl subControl = CreateLicenseTable(destruction, licenses);
            if (subControl != null)
            {
                image.Style.Add(HtmlTextWriterStyle.Cursor, "pointer");
                nameLink.Style.Add(HtmlTextWriterStyle.Cursor, "pointer");
                // Puts the detail table's summary status into the product row's status cell (index
                // 3), replacing the label CreateProductLicenseStatus added.
                Label errorLabel = GetLazyErrorStatus(subControl);
                if (errorLabel!=null)
                {
                    LicenseGridControl.Rows[rowindex - 1].Cells[3].Controls.Clear();
                    LicenseGridControl.Rows[rowindex - 1].Cells[3].Controls.Add(errorLabel);
                    // Beta products, and products whose first license is a trial, always show the
                    // summary in red.
                    if (destruction.IsBetaVersion() || (licenses.Count > 0 && licenses[0].LicenseCategory == FeatureLicenseCategory.Trial))
                    {
                        errorLabel.ForeColor = Color.Red;
                    }
                }
                // Gives the detail table's first row the plain list cell class and left alignment.
                ClearRowBackGround(subControl.Rows[0]);
                LicenseGridControl.AddText(rowindex, "");
                LicenseGridControl.AddControl(rowindex, subControl);
                // Cell 0 of the detail row is an empty spacer; cell 1 spans the other seven
                // columns and holds the detail table.
                LicenseGridControl.Rows[rowindex].Cells[1].ColumnSpan = 7;
                LicenseGridControl.Rows[rowindex].Cells[1].Style.Add(HtmlTextWriterStyle.Padding, "0");
                LicenseGridControl.Rows[rowindex].Attributes["onclick"] = "SPB.LC.selectProductRow(this);";
                // Detail rows start collapsed; client script shows them when the product row is
                // clicked.
                LicenseGridControl.Rows[rowindex].Style.Add(HtmlTextWriterStyle.Display, "none");
                rowindex++;
            }
            else
            {
                // With no detail table the name is drawn black and keeps the default cursor, since
                // there is nothing to expand.
                nameLink.Style.Add(HtmlTextWriterStyle.Color, "#000000");
            }
        }

        /// <summary>
        /// Chooses the detail layout. Beta status wins over any license. Otherwise only the first
        /// license decides: trial category first, then Server, Farm, then any other non-CAL type,
        /// which gets the site layout. For example, a first license of type Server in the Trial
        /// category gets the trial table. No licenses or a CAL first license returns null, meaning
        /// no detail row.
        /// </summary>
        private GridControl CreateLicenseTable(ElriFenFeature destruction, FeatureLicenseList licenses)
        {
            SPFeatureDefinition featureDefinition = destruction.Feature;
            GridControl subTable = null;
            if (destruction.IsBetaVersion())
            {
                subTable = BuildBetaTable(featureDefinition);
            }
            else if (licenses != null && licenses.Count > 0)
            {
                if (licenses[0].LicenseCategory == FeatureLicenseCategory.Trial)
                {
                    subTable = BuildTrialTable(licenses[0], featureDefinition);
                }
                else if (licenses[0].LicenseType == FeatureLicenseType.Server)
                {
                    subTable = BuildServerTable(licenses, featureDefinition);
                }
                else if (licenses[0].LicenseType == FeatureLicenseType.Farm)
                {
                    subTable = BuildFarmTable(licenses, featureDefinition);
                }
                else if (licenses[0].LicenseType != FeatureLicenseType.CAL)
                {
                    subTable = BuildSiteTable(licenses, featureDefinition);
                }
            }
            // Alternating row styling is turned off, and a bottom margin separates the table from
            // the next grid row.
            if (subTable != null)
            {
                subTable.EnableAlternatingStyle = false;
                subTable.Style.Add(HtmlTextWriterStyle.MarginBottom, "10px");
            }
            return subTable;
        }
        // If any label shows red color:text,return the label.
        private Label GetLazyErrorStatus(GridControl subControl)
        {
            // Detail tables are laid out vertically: row 0 holds the license types and row 1 the
            // statuses, with column 0 as headers. The scan looks for the first Label in row 1 that
            // is red, either by ForeColor or by an inline "red" color style. It returns a new red
            // label holding the row 0 text from the same column. For example, a red status in
            // column 2 yields the type text of column 2.
            Label labelError = new Label();
            if (subControl == null) return null;
            try
            {
                TableRow tableRow = subControl.Rows[1];
                foreach (TableCell cell in tableRow.Cells)
                {
                    if (cell.Controls != null && cell.Controls.Count > 0 && cell.Controls[0] is Label)
                    {
                        Label labelStatusValue = cell.Controls[0] as Label;
                        if (labelStatusValue.ForeColor == Color.Red || (labelStatusValue.Style[HtmlTextWriterStyle.Color] != null && labelStatusValue.Style[HtmlTextWriterStyle.Color].Equals("red", StringComparison.CurrentCultureIgnoreCase)))
                        {
                            labelError.ForeColor = Color.Red;
                            labelError.Text = subControl.Rows[0].Cells[tableRow.Cells.GetCellIndex(cell)].Text;
                            return labelError;
                        }
                    }
                }
            }
            catch { }
            labelError.Text = subControl.Rows[0].Cells[1].Text;
            return labelError;
        }

        /// <summary>
        /// Single-column server layout built from the first license only. The server count shown is
        /// the number of web front-end servers found. The table ID embeds the feature id.
        /// </summary>
        private GridControl BuildServerTable(FeatureLicenseList licenses, SPFeatureDefinition featureDefinition)
        {
            GridControl subTable = new GridControl(GridControlUIVersion.Default) { ID = string.Format("serverTable_{0}", licenses.FeatureID.ToString()) };
            subTable.Style.Add(HtmlTextWriterStyle.Width, "100%");
            AddSubTableVertical(subTable, LicenseCenterMainFormRes.LicenseGridControlTextColumn_LicenseType,
                LicenseCenterMainFormRes.LicenseGridControlTextColumn_LicenseStatus,
                LicenseCenterMainFormRes.LicenseList_CategoryExpirationTitle,
                LicenseCenterMainFormRes.LicenseList_ServerNumTitle,
                LicenseCenterMainFormRes.LicenseList_PreminumSupportExirDateTitle,
                LicenseCenterMainFormRes.LicenseList_ActivateServersTitle);

            FeatureLicense license = licenses[0];
            LicenseUI ui = new LicenseUI(license, featureDefinition);
            AddSubTableVertical(subTable,
                    ui.GetLicenseTypeDisplayString(),
                    ui.CreateLicenseStatusLabel(),
                    ui.CreateLicenseCategoryLabel(),
                    String.Format(LicenseCenterMainFormRes.LicenseStatus_ServerAmount, LicenseUtilityEx.GetWebFrontEndServers().Count),
                    ui.GetSupportInfor(),
                    ui.CreateActivateServerButton());
            
            FormateSubTable(subTable);
            return subTable;
        }

        /// <summary>
        /// Each license adds one value column, because AddSubTableVertical writes item i into row
        /// i. A site collection with two licenses therefore has columns 1 and 2, each showing type,
        /// status, category, user count, support, site collection id, site link and download
        /// button.
        /// </summary>
        private GridControl BuildSiteTable(FeatureLicenseList licenses, SPFeatureDefinition featureDefinition)
        {
            GridControl subTable = new GridControl(GridControlUIVersion.Default);
            subTable.Style.Add(HtmlTextWriterStyle.Width, "100%");
            AddSubTableVertical(subTable, LicenseCenterMainFormRes.LicenseGridControlTextColumn_LicenseType,
                LicenseCenterMainFormRes.LicenseGridControlTextColumn_LicenseStatus,
                LicenseCenterMainFormRes.LicenseList_CategoryExpirationTitle,
                LicenseCenterMainFormRes.LicenseList_UserNumTitle,
                LicenseCenterMainFormRes.LicenseList_PreminumSupportExirDateTitle,
                LicenseCenterMainFormRes.LicenseList_SiteCollIDTitle,
                LicenseCenterMainFormRes.LicenseList_SiteNameTitle,
                LicenseCenterMainFormRes.LicenseList_DownLoadUserTitle);

            foreach (FeatureLicense license in licenses)
            {
                LicenseUI ui = new LicenseUI(license, featureDefinition);
                // MaxSiteUserCount is set before the label factories run so user counts are judged
                // against the farm's largest site collection.
                ui.MaxSiteUserCount = farmMaxUsers;
                bool isFarmLicense = license.IsFarmLicense;
                AddSubTableVertical(subTable,
                    ui.GetLicenseTypeDisplayString(),
                    ui.CreateLicenseStatusLabel(),
                    ui.CreateLicenseCategoryLabel(),
                    ui.CreateFarmSiteUsersLabel(farmMaxUsers),
                    ui.GetSupportInfor(), 
                    license.SiteId.ToString(),  
                    ui.CreateSiteLink(),
                    ui.CreateDownLoadButton(GlobalEnvironment.GreatestSiteId)
                    );
            }

            FormateSubTable(subTable);
            return subTable;
        }

        /// <summary>
        /// Farm layout shows five fields from the first license only. There are no per-site id,
        /// link or download rows.
        /// </summary>
        private GridControl BuildFarmTable(FeatureLicenseList licenses, SPFeatureDefinition featureDefinition)
        {
            GridControl subTable = new GridControl(GridControlUIVersion.Default);
            subTable.Style.Add(HtmlTextWriterStyle.Width, "100%");
            AddSubTableVertical(subTable, LicenseCenterMainFormRes.LicenseGridControlTextColumn_LicenseType,
                LicenseCenterMainFormRes.LicenseGridControlTextColumn_LicenseStatus,
                LicenseCenterMainFormRes.LicenseList_CategoryExpirationTitle,
                LicenseCenterMainFormRes.LicenseList_UserNumTitle,
                LicenseCenterMainFormRes.LicenseList_PreminumSupportExirDateTitle);

            FeatureLicense license = licenses[0];
            LicenseUI ui = new LicenseUI(license, featureDefinition);
            ui.MaxSiteUserCount = farmMaxUsers;
            bool isFarmLicense = license.IsFarmLicense;
            AddSubTableVertical(subTable,
                ui.GetLicenseTypeDisplayString(),
                ui.CreateLicenseStatusLabel(),
                ui.CreateLicenseCategoryLabel(),
                ui.CreateFarmSiteUsersLabel(farmMaxUsers),
                ui.GetSupportInfor()
            );
            
            FormateSubTable(subTable);
            return subTable;
        }

        /// <summary>
        /// Trial layout with type, status and expiration rows. The status is green "trial" while
        /// LicenseExpiredDateValid holds, otherwise red "expired". Both branches overwrite the date
        /// text set first. The expiration row always shows InvalidDate as a short date.
        /// </summary>
        private GridControl BuildTrialTable(FeatureLicense license, SPFeatureDefinition featureDefinition)
        {
            GridControl subTable = new GridControl(GridControlUIVersion.Default) { ID = string.Format("{0}_{1}", "TrialTable", license.FeatureId.ToString()) };
            subTable.Style.Add("width", "100%");
            AddSubTableVertical(subTable, LicenseCenterMainFormRes.LicenseGridControlTextColumn_LicenseType,
                LicenseCenterMainFormRes.LicenseGridControlTextColumn_LicenseStatus,
                LicenseCenterMainFormRes.LicenseList_ExpirationDateTitle);
            LicenseUI ui = new LicenseUI(license, featureDefinition);
            Label labelStatus = new Label();
            labelStatus.Text = license.InvalidDate.ToShortDateString();
            if (license.LicenseExpiredDateValid)
            {
                labelStatus.ForeColor = Color.Green;
                labelStatus.Text = LicenseCenterMainFormRes.LicenseStatus_Trial;
            }
            else
            {
                labelStatus.ForeColor = Color.Red;
                labelStatus.Text = LicenseCenterMainFormRes.LicenseStatus_Expiration;
            }
            AddSubTableVertical(subTable, 
                ui.GetLicenseTypeDisplayString(),
                labelStatus,
                license.InvalidDate.ToShortDateString());
            FormateSubTable(subTable);
            return subTable;
        }

        /// <summary>
        /// Beta layout. The status compares the expiration from the feature property with
        /// DateTime.Now. A missing or unparsable property yields DateTime.MinValue, which is always
        /// earlier than now, so the table shows red "expired" with the date 1/1/0001 in the current
        /// culture's short format.
        /// </summary>
        private GridControl BuildBetaTable(SPFeatureDefinition featureDefinition)
        {
            GridControl subTable = new GridControl(GridControlUIVersion.Default) { ID = string.Format("{0}_{1}", "BetaTable", featureDefinition.Id.ToString()) };
            subTable.Style.Add("width", "100%");

            AddSubTableVertical(subTable, LicenseCenterMainFormRes.LicenseGridControlTextColumn_LicenseType,
                LicenseCenterMainFormRes.LicenseGridControlTextColumn_LicenseStatus,
                LicenseCenterMainFormRes.LicenseList_ExpirationDateTitle);

            Label labelStatus = new Label();
            DateTime expirationDate = GetBetaExpirationDate(featureDefinition);
            if (expirationDate < DateTime.Now)
            {
                labelStatus.ForeColor = Color.Red;
                labelStatus.Text = LicenseCenterMainFormRes.LicenseStatus_Expiration;
            }
            else
            {
                labelStatus.ForeColor = Color.Green;
                labelStatus.Text = LicenseCenterMainFormRes.LicenseStatus_Beta;
            }
            AddSubTableVertical(subTable, LicenseCenterMainFormRes.LicenseStatus_Beta, labelStatus, expirationDate.ToShortDateString());
            FormateSubTable(subTable);
            return subTable;
        }

        /// <summary>
        /// Writes each argument into its own row, starting at row 0, so one call fills one column.
        /// WebControls are added as controls; anything else is added as its ToString() text. A null
        /// argument would throw here.
        /// </summary>
        private void AddSubTableVertical(GridControl subTable, params object[] titles)
        {
            int rowIndex = 0;
            for (int i = 0; i < titles.Length; i++)
            {
                if (titles[i] is WebControl)
                {
                    subTable.AddControl(rowIndex, titles[i] as WebControl, CellTextAlign.Left);
                }
                else
                {
                    subTable.AddText(rowIndex, titles[i].ToString(), CellTextAlign.Left);
                }
                rowIndex++;
            }
        }
        /// <summary>
        /// For every row, indents column 0 and appends one empty trailing cell. Row 0 then gets
        /// fixed widths: 240px for the header column and 270px for each value column up to, but not
        /// including, the appended last cell. In a server table, for example, row 0 ends up with
        /// 240px, 270px and an unstyled filler.
        /// </summary>
        private void FormateSubTable(GridControl subTable)
        {
            if (subTable == null) return;
            if (subTable.Rows == null || subTable.Rows.Count == 0) return;
            for (int rowIndex = 0; rowIndex < subTable.Rows.Count; rowIndex++)
            {
                subTable.Rows[rowIndex].Cells[0].Style.Add(HtmlTextWriterStyle.PaddingLeft, SubTableHeaderPaddingLeft);
                subTable.AddText(rowIndex, "");
            }
            subTable.Rows[0].Cells[0].Style.Add(HtmlTextWriterStyle.Width, SubTableHeaderWidth);
            for (int cellIndex = 1; cellIndex < subTable.Rows[0].Cells.Count - 1; cellIndex++)
            {
                subTable.Rows[0].Cells[cellIndex].Style.Add(HtmlTextWriterStyle.Width, SubTableCellWidth);
            }
        }
        /// <summary>
        /// Free and beta products get fixed texts. Products with no licenses get red "no
        /// registration". Otherwise the label stays empty, and InsertGridControlRow replaces it
        /// with the detail table summary when one exists.
        /// </summary>
        private Label CreateProductLicenseStatus(ElriFenFeature destruction, FeatureLicenseList licenses)
        {
            Label productLicenseStatusLabel = new Label();
            if (destruction.IsFreeProduct())
            {
                productLicenseStatusLabel.Text = LicenseCenterMainFormRes.LicenseStatus_FREE;
                return productLicenseStatusLabel;
            }
            if (destruction.IsBetaVersion())
            {
                productLicenseStatusLabel.Text = LicenseCenterMainFormRes.LicenseStatus_Beta;
                return productLicenseStatusLabel;
            }
            if (licenses == null || licenses.Count == 0)
            {
                productLicenseStatusLabel.Text = LicenseCenterMainFormRes.LicenseStatus_NoRegistration;
                productLicenseStatusLabel.ForeColor = Color.Red;
            }
            return productLicenseStatusLabel;
        }
        /// <summary>
        /// Beta and free products get an empty HyperLink so the register column still has a
        /// control. Other products get a button that opens the client verify form for this feature
        /// id; "return false" stops the default click action.
        /// </summary>
        private WebControl CreateRegisterButton(ElriFenFeature destructor)
        {
            HyperLink licenselink = new HyperLink();
            if (destructor.IsBetaVersion() || destructor.IsFreeProduct())
            {
                return licenselink;
            }
            ImageContainer linkButton = new ImageContainer();
            linkButton.Text = LicenseCenterMainFormRes.LicenseList_RegisterLicense;
            linkButton.Attributes["onclick"] = string.Format("SPB.LC.showVerifyLicenseForm('{0}');return false;",destructor.Feature.Id.ToString());
            return linkButton;
        }
        /// <summary>
        /// Applied to the detail table's first row to restyle every cell with the plain list class
        /// and left alignment.
        /// </summary>
        private void ClearRowBackGround(TableRow row)
        {
            foreach (TableCell cell in row.Cells)
            {
                cell.CssClass = "ms-vb2";
                cell.Style.Add(HtmlTextWriterStyle.TextAlign, "left");
            }
        }
        /// <summary>
        /// Scans every feature definition installed in the farm and keeps those IsElriFenFeature
        /// accepts.
        /// </summary>
        private List<SPFeatureDefinition> GetElriFenFeaturesFromFarm()
        {
            List<SPFeatureDefinition> definitions = new List<SPFeatureDefinition>();
            foreach (SPFeatureDefinition definition in Microsoft.SharePoint.Administration.SPFarm.Local.FeatureDefinitions)
            {
                if (IsElriFenFeature(definition))
                {
                    definitions.Add(definition);
                }
            }
            return definitions;
        }
        /// <summary>
        /// Free and beta products get an empty label placeholder. Others get a button that opens
        /// the product's buy-now address in a new window.
        /// </summary>
        private WebControl CreateBuyLink(ElriFenFeature destruction)
        {
            if(destruction.IsFreeProduct() || destruction.IsBetaVersion())
            {
                return new Label();
            }
            
             ImageContainer imglink = new ImageContainer();
            imglink.Text = LicenseCenterMainFormRes.ProductBuy_Text;
            imglink.Attributes["onclick"] = string.Format("window.open('{0}');", GetBuyNowUrl(destruction.Feature));
             return imglink;
        }
        /// <summary>
        /// The beta expiration property holds a DateTime tick count. A value of "0" gives
        /// DateTime.MinValue. Non-numeric or out-of-range text throws, is swallowed, and also
        /// leaves MinValue.
        /// </summary>
        private DateTime GetBetaExpirationDate(SPFeatureDefinition featureDefinition)
        {
            DateTime expirationDate = DateTime.MinValue;
            if (featureDefinition != null && featureDefinition.Properties[ProjectGlobal.FeatureKey_BetaVersionExpirationDate] != null)
            {
                string dateString =  featureDefinition.Properties[ProjectGlobal.FeatureKey_BetaVersionExpirationDate].Value;
                try
                {
                    Int64 ticks = Int64.Parse(dateString);
                    expirationDate = new DateTime(ticks);
                }
                catch{}
            }
            return expirationDate;
        }

        /// <summary>
        /// A feature's own buy-now property overrides the page-wide default address.
        /// </summary>
        private string GetBuyNowUrl(SPFeatureDefinition featureDefinition)
        {
            string buyUrl = BuyNowUrl;
            if (featureDefinition != null && featureDefinition.Properties[ProjectGlobal.FeatureKey_BuyNowUrl] != null)
            {
                buyUrl = featureDefinition.Properties[ProjectGlobal.FeatureKey_BuyNowUrl].Value;
            }
            return buyUrl;
        }

        /// <summary>
        /// The name link has no NavigateUrl. Clicking it toggles the row's details and returns
        /// false, and the default cursor with no underline makes it look like plain text until
        /// InsertGridControlRow sets a pointer cursor.
        /// </summary>
        private HyperLink CreateProductNameLink(ElriFenFeature destruction)
        {
            HyperLink productLink = new HyperLink();
            productLink.Text = destruction.ProductName;
            productLink.ToolTip = destruction.ProductDescription; ;
            productLink.Attributes["onclick"] = "SPB.LC.dynamicSubTable(this.parentNode.parentNode); return false;";
            productLink.Attributes.CssStyle.Add(HtmlTextWriterStyle.Cursor, "default");
            productLink.Attributes.CssStyle.Add(HtmlTextWriterStyle.TextDecoration, "none");
            return productLink;
        }
        /// <summary>
        /// The spinner keeps its space in column 4 but stays invisible until client script reveals
        /// it during loading.
        /// </summary>
        private System.Web.UI.WebControls.Image CreateLoadingImg()
        {
            System.Web.UI.WebControls.Image loadingImg = new System.Web.UI.WebControls.Image();
            loadingImg.ImageUrl = "/_layouts/Images/loadingcirclests16.gif";
            loadingImg.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");
            return loadingImg;
        }
        /// <summary>
        /// Orders features by trimmed title in the current UI culture, using String.Compare under
        /// the current culture. If reading either title throws, the pair is treated as equal, so
        /// sorting continues.
        /// </summary>
        private static int CompareFeatureDefinition(SPFeatureDefinition x, SPFeatureDefinition y)
        {
            try
            {
                string xTitle = x.GetTitle(System.Threading.Thread.CurrentThread.CurrentUICulture).Trim();
                string yTitle = y.GetTitle(System.Threading.Thread.CurrentThread.CurrentUICulture).Trim();
                return String.Compare(xTitle, yTitle);
            }
            catch { return 0; }
        }
        /// <summary>
        /// Uses only features activated on the current site collection, passing each one's
        /// definition to the same filter as the farm scan.
        /// </summary>
        private List<SPFeatureDefinition> GetElriFenFeaturesFromSite()
        {
            List<SPFeatureDefinition> definitions = new List<SPFeatureDefinition>();
            foreach (SPFeature feature in Site.Features)
            {
                if (IsElriFenFeature(feature.Definition))
                {
                    definitions.Add(feature.Definition);
                }
            }
            return definitions;
        }
        /// <summary>
        /// A FeatureType ending in "Main" (case-insensitive) accepts the feature at once, before
        /// the hidden, name and scope checks below. Otherwise the feature must pass the
        /// prefix/manufacturer, exclusion and scope rules and must not be hidden. An SPException
        /// while reading properties, or a null definition, means not a product.
        /// </summary>
        private bool IsElriFenFeature(SPFeatureDefinition featureDefinition)
        {
            if (featureDefinition != null)
            {
                try
                {
                    string manufacturer = string.Empty;
                    bool isHidden = false;
                    string featureType = string.Empty;
                    if (featureDefinition.Properties["FeatureType"] != null)
                    {
                        featureType = featureDefinition.Properties["FeatureType"].Value;
                        if (featureType.EndsWith("Main", StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }

                    if (featureDefinition.Properties["Manufacturer"] != null)
                    {
                        manufacturer = featureDefinition.Properties["Manufacturer"].Value;
                    }
                    if (featureDefinition.Properties["Hidden"] != null)
                    {
                        isHidden = String.Equals(featureDefinition.Properties["Hidden"].Value, "true", StringComparison.OrdinalIgnoreCase);
                    }
                    // Hidden=true can be overridden: a HiddenReason of ServerLicenseProduct makes
                    // HandleHiddenReason return false, so the feature is listed.
                    if (isHidden)
                    {
                        if (featureDefinition.Properties["HiddenReason"] != null)
                        {
                            isHidden = HandleHiddenReason(featureDefinition.Properties["HiddenReason"].Value);
                        }
                    }
                    // Only site-scoped features are listed. The prefix or the "ElriFen"
                    // manufacturer qualifies them, and the license center feature itself, under
                    // either display name, is excluded.
                    if (featureDefinition.DisplayName.StartsWith(ElriFenFeaturePrefix) || featureDefinition.DisplayName.StartsWith(RentanorFeaturePrefix) || manufacturer == "ElriFen")
                    {
                        if (featureDefinition.DisplayName != LicenseCenterFeatureDisplayName && featureDefinition.DisplayName != OldLicenseCenterFeatureDisplayName
                            && !isHidden && featureDefinition.Scope == SPFeatureScope.Site)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                catch (Microsoft.SharePoint.SPException)
                {
                    return false;
                }
            }
            else
                return false;
        }

        private bool HandleHiddenReason(string hiddenReason)
        {

            //default
            LicenseCenterMainForm.HiddenReason reason = LicenseCenterMainForm.HiddenReason.NonProductFeature;

            // Returns whether the feature stays hidden. Enum.Parse here is case-sensitive, and
            // failures keep the NonProductFeature default. For example, "ServerLicenseProduct"
            // returns false (shown), while "serverlicenseproduct" fails to parse and returns true
            // (hidden).
            try
            {
                reason = (LicenseCenterMainForm.HiddenReason)Enum.Parse(typeof(LicenseCenterMainForm.HiddenReason), hiddenReason);
            }
            catch { }

            switch (reason)
            {
                case LicenseCenterMainForm.HiddenReason.NonProductFeature:
                    return true;//it show no response when rendering grid in 'LicenseGridControl'
                case LicenseCenterMainForm.HiddenReason.ServerLicenseProduct:
                    return false;
                default:
                    return true;//hidden
            }
        }

        #region Callback
        /// <summary>
        /// Defines getLargeSiteData(arg, context), which starts the page's client callback. A
        /// result goes to SPB.LC.createSiteLicenseRows and an error to SPB.LC.showError; the final
        /// false argument makes the callback asynchronous.
        /// </summary>
        private void RegisterCallBackJS()
        {
            string callback = Page.ClientScript.GetCallbackEventReference(this, "arg", "SPB.LC.createSiteLicenseRows", "context", "SPB.LC.showError", false);
            StringBuilder sb = new StringBuilder();
            sb.Append("function getLargeSiteData(arg, context){");
            sb.Append(callback);
            sb.Append("}");
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "callbackFunc", sb.ToString(), true);
            // Emits the feature ids as a JavaScript array in ElriFenFeatures order. The trailing
            // comma is removed only when at least one id was written, so two ids give "['a','b']"
            // and none gives "[]".
            StringBuilder sbFeatureIds = new StringBuilder("[");
            foreach (SPFeatureDefinition definition in ElriFenFeatures)
            { sbFeatureIds.AppendFormat("'{0}',", definition.Id.ToString()); }
            if (sbFeatureIds.Length > 1) sbFeatureIds.Remove(sbFeatureIds.Length - 1, 1);
            sbFeatureIds.Append("]");
            string js = string.Format("SPB.LC.featureIds = {0};", sbFeatureIds.ToString());
            // The client uses this prefix to rebuild each product row's client ID from a feature
            // id.
            js += string.Format("SPB.LC.siteRowIdPrefix = '{0}_{1}';", LicenseGridControl.NamingContainer.ClientID, SiteRowIdPrefix);
            js += string.Format("SPB.LC.siteRowClass = '{0}';", "ms-vb2");
            js += string.Format("SPB.LC.siteRowAlternatingClass = '{0}';", "ms-vb2 ms-alternating");
            if (CurrentFeatureId != Guid.Empty) js += string.Format("SPB.LC.currentFeatureId = '{0}';", CurrentFeatureId.ToString());
            if (SiteId != Guid.Empty) js += string.Format("SPB.LC.siteCollectionId = '{0}';", SiteId.ToString());
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "featureIds", js, true);
        }
        #endregion

        /// <summary>
        /// Returns whatever RaiseCallbackEvent stored during the same callback request.
        /// </summary>
        public string GetCallbackResult()
        {
            return callBackReturnValue;
        }
        //param:eventArgument = featureId
        public void RaiseCallbackEvent(string eventArgument)
        {
            // The callback argument is a feature id. An unparsable value leaves Guid.Empty and
            // returns an empty string. Otherwise only that feature's licenses are read, and a list
            // with just the feature id stands in when none are found, so CreateLicenseTable still
            // gets a list.
            Guid featureId = Guid.Empty;
            try { featureId = new Guid(eventArgument); }
            catch { }
            if (featureId != Guid.Empty)
            {
                Guid[] featureIds = new Guid[] { featureId };
                var licenseList = LicensesReader.GetAllFeaturesLicense(featureIds, GlobalEnvironment.LicensedSites);
                var definition = ElriFenFeatures.Find(definition1 => definition1.Id == featureId);
                ElriFenFeature feature = new ElriFenFeature(definition);
                FeatureLicenseList featureLicenses = licenseList.Count > 0 ? licenseList[0] : new FeatureLicenseList { FeatureID = featureId };
                GridControl licenseTable = CreateLicenseTable(feature, featureLicenses);
                // A product with no licence on the farm or in any site collection (and no beta) has no details.
                if (licenseTable == null)
                {
                    callBackReturnValue = "";
                    return;
                }
                // The detail table is added to the page's control tree before its summary label is
                // extracted and the table is serialized for the client.
                Page.Controls.Add(licenseTable);
                Label errorStatus = GetLazyErrorStatus(licenseTable);
                // Mirrors InsertGridControlRow: beta products and products whose first license is
                // a trial get a red summary.
                if (feature.IsBetaVersion() || (featureLicenses.Count > 0 && featureLicenses[0] != null
                && featureLicenses[0].LicenseCategory == FeatureLicenseCategory.Trial))
                {
                    errorStatus.ForeColor = Color.Red;
                }
                JsonLicenseData licenseTableData = new JsonLicenseData(licenseTable);
                // Doubled braces in the format string produce literal braces, so the result looks
                // like {'featureStatus': '...', 'featureLicenses':'...'}, with each value produced
                // by JsonLicenseData.GetClientString.
                callBackReturnValue = String.Format("{{\'featureStatus': '{0}', 'featureLicenses':'{1}'}}",
                    errorStatus != null ? new JsonLicenseData(errorStatus).GetClientString() : "",
                    licenseTableData.GetClientString());
                // The temporary summary label is disposed once its text has been copied into the
                // result string.
                errorStatus.Dispose();
            }
            else
            {
                callBackReturnValue = "";
            }
        }
    }
}
