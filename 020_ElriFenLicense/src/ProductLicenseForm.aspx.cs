/*
 * Shows the licensing state of one installed feature across the farm and accepts new license text
 * for it. OnInit reads the query string (feature id, product version, release ticks, buy-now link)
 * and resolves the feature definition. SetLicenseModeInformation then fixes displayMode,
 * hasTrialLicense and the radio buttons, and SetLicenseData fills labels and the server and
 * site-collection grids from those fields; ValidateButton_Click runs the same pair again after
 * adding a license. OnPreRender and the PageBase overrides fill product data, the breadcrumb and
 * control visibility, and wire client-side toggles. A separate query-string path streams a site
 * collection's user list as a download instead of showing the page.
 */
using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Principal;
using System.Web;
using System.Security;
using ElriFen.SharePoint;
using ElriFen.SharePoint.WebControls;
using System.Web.UI.HtmlControls;
using System.Linq;
using System.Drawing;

namespace ElriFen.License
{
    /// <summary>
    /// Central administration page for one feature's license. Nearly every member reads
    /// featureDefinition, so none of them may run before OnInit has resolved it.
    /// </summary>
    public class ProductLicenseForm : PageBase 
    {
        public static readonly string PageName = "ProductLicenseForm.aspx";

        /// <summary>
        /// Query-string keys read in OnInit. FeatureId, Version and Release are required on the
        /// normal path, and BuyNowUrl is optional. GetUserDetail together with SitedId switches the
        /// request to the user-export path.
        /// </summary>
        public static readonly string FEATURE_ID = "FeatureId";
        public static readonly string BUYNOW_URL = "BuyNowUrl";
        public static readonly string PRODUCT_VERSION = "Version";
        public static readonly string RELEASE_DATE = "Release";
        public static readonly string GET_USER_DETAIL = "GetUserDetail";
        public static readonly string SITE_COLLECTION_ID = "SitedId";
        /// <summary>
        /// Command names set on the server buttons in GenerateActiveButton and compared in
        /// activeButton_Command. Both sides must use the same values or a click does nothing.
        /// </summary>
        private static readonly string CommandName_Activate = "Activate";
        private static readonly string CommandName_Deactivate = "Deactivate";
        /// <summary>
        /// Breadcrumb targets, added only when the request path contains the license management
        /// center segment.
        /// </summary>
        private const string ELRIFEN_MANAGEMENT_PAGE = "~/_admin/elrifen.aspx";
        private const string LICENSECENTER_PAGE = "~/_layouts/ElriFen.LicenseManagementCenter/LicenseCenterMainForm.aspx";

        protected string licenseTitle;
        protected string licenseDescription;
        /// <summary>
        /// Set by SetLicenseModeInformation. It is true when the feature has no license-version
        /// property or that property is exactly "2.0" or "1.0". SetLicenseData uses it to choose
        /// between the all-sites summary and the current-site summary.
        /// </summary>
        protected bool lowVersionLicense;
        /// <summary>
        /// Mirrors FeatureLicenseManager.ObsoleteLicenseMode. That mode is a static on the manager,
        /// so OnInit assigns it on every request in both branches.
        /// </summary>
        protected bool useObsoletedLicense;
        protected SPFeatureDefinition featureDefinition;
        protected Version productVersion;
        protected bool checkFarmAdmin;
        /// <summary>
        /// The license type the page is laid out for. It is either the type the feature declares,
        /// the type of the active non-trial license, or SiteCollection as the fallback for
        /// low-version features. Invalid means no single type applies and every option is offered.
        /// </summary>
        private FeatureLicenseType displayMode;
        /// <summary>
        /// True when the summary over all sites is a Trial license that is not obsoleted. It widens
        /// which rows are visible and lets the user pick a license type.
        /// </summary>
        private bool hasTrialLicense;
        /// <summary>
        /// True when the layout is fixed to one license type, either declared by the feature or
        /// forced for low-version features. In that case the type radio buttons are hidden.
        /// </summary>
        private bool useUniqueLicenseType;

        protected Literal PageTitleLiteral;
        protected HyperLink LicenseCenterHyperLink;
        protected Label LicenseCenterLabel;
        protected Label GeneralInformationTitleLabel;
        protected Label ProductNameTitleLabel;
        protected Label ProductNameLabel;
        protected Label ProductDescriptionTitleLabel;
        protected Label ProductDescriptionLabel;
        protected Label ProductVersionTitleLabel;
        protected Label ProductVersionLabel;
        protected Label LicenseTypeTitleLabel;
        protected Label LicenseTypeLabel;
        protected RadioButton ServerLicenseRadioButton;
        protected RadioButton SiteCollectionLicenseRadioButton;
        protected RadioButton FarmLicenseRadioButton;
        protected HtmlControl LicenseCategoryTr;
        protected Label LicenseCategoryTitleLabel;
        protected Label LicenseCategoryLabel;
        protected HtmlControl NonProductionTr;
        protected Label NonProductionTitleLabel;
        protected Label NonProductionLabel;
        protected HtmlControl LicenseExpirationDateTr;
        protected Label LicenseExpirationDateTitleLabel;
        protected Label LicenseExpirationDateLabel;
        protected HtmlControl PremiumSupportTr;
        protected Label PremiumSupportTitleLabel;
        protected Label PremiumSupportLabel;
        protected HtmlControl LicensedServerNumberTr;
        protected Label LicensedServerNumberTitleLabel;
        protected Label LicensedServerNumberLabel;
        protected HtmlControl ServerCodeTr;
        protected Label ServerCodeTitleLabel;
        protected Label ServerCodeLabel;
        protected HtmlControl FarmIDTr;
        protected Label FarmIDTitleLabel;
        protected Label FarmIDLabel;
        protected HtmlControl LargestSiteCollectionTr;
        protected Label LargestSiteCollectionTitleLabel;
        protected HyperLink LargestSiteCollectionHyperLink;
        protected Label PurchaseProductTitleLabel;
        protected HyperLink PurchaseProductHyperLink;
        protected Panel ServerSelectionPanel;
        protected Label ServerSelectionTitleLabel;
        protected Label ServerSelectionDescriptionLabel;
        protected GridControl ServerGridControl;
        protected Panel SiteCollectionListPanel;
        protected HyperLink ViewSiteCollectionInfoLink;
        protected Label LicensedSiteCollectionsTitleLabel;
        protected Label LicensedSiteCollectionsDescriptionLabel;
        protected GridControl SiteCollectionaGridControl;
        protected Label LicenseActivationTitleLabel;
        protected Label LicenseActivationDescriptionLabel;
        protected TextBox LicenseTextBox;
        protected RequiredFieldValidator LicenseRequiredValidator;
        protected CustomValidator LicenseCustomValidator;
        protected Label LicenseMessageLabel;
        protected Button BrowseButton;
        protected Button ValidateButton;
        protected ListSiteMapPathControl SiteMapControl;

        protected string PageTitle
        {
            get
            {
                return ProductLicenseFormRes.PageTitle;
            }
        }

        /// <summary>
        /// Formats the localized product title into the page heading. It dereferences
        /// featureDefinition, so it is valid only after OnInit.
        /// </summary>
        protected string PageTitleInArea
        {
            get
            {
                string productName = featureDefinition.GetTitle(System.Threading.Thread.CurrentThread.CurrentUICulture);
                return string.Format(ProductLicenseFormRes.PageTitleInArea, productName);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Export path: when GetUserDetail is present, the request tries to return a user file
            // instead of the license page.
            if (Request.QueryString[GET_USER_DETAIL] != null)
            {
                string siteId = Request.QueryString[SITE_COLLECTION_ID];
                try
                {
                    // Only a missing or malformed site id reaches the empty catch, and then the
                    // request goes on as an ordinary license page. Once ExportUser has been
                    // called, OnInit returns, because ExportUser absorbs its own failures.
                    Guid siteIdValue = new Guid(siteId);
                    ExportUser(Request.QueryString[GET_USER_DETAIL], siteIdValue);
                    return;
                }
                catch
                {
                }
            }

            // FeatureId is required. A missing or malformed value makes the Guid constructor throw
            // here, outside any handler.
            Guid featureId = new Guid(Request.QueryString[FEATURE_ID]);
            string checkText = ProductLicenseFormRes.FeatureNotActivated;
            try
            {
                // Any lookup failure leaves featureDefinition null, which is handled just below by
                // the error-page transfer.
                this.featureDefinition = SPFarm.Local.FeatureDefinitions[featureId];
            }
            catch
            {
            }

            if (featureDefinition == null)
            {
                // The null guard in the next condition keeps this method from dereferencing a
                // missing feature definition.
                SPUtility.TransferToErrorPage(string.Format("Feature {0} Not Found.", featureId.ToString()));
            }

            // A feature without a license-version property is treated in the obsolete license
            // mode. All later summaries and checks on this request run under that static mode.
            if (featureDefinition != null
            && featureDefinition.Properties[ProjectGlobal.FeatureKey_LicenseVersion] == null)
            {
                this.useObsoletedLicense = true;
                FeatureLicenseManager.ObsoleteLicenseMode = true;
            }
            else
            {
                this.useObsoletedLicense = false;
                FeatureLicenseManager.ObsoleteLicenseMode = false;
            }

            if (Request.QueryString[PRODUCT_VERSION] != null)
            {
                try
                {
                    this.productVersion = new Version(Request.QueryString[PRODUCT_VERSION]);
                }
                catch
                {
                    throw new ArgumentException("Product Version");
                }
            }
            else
            {
                throw new ArgumentNullException("Product Version");
            }

            if (Request.QueryString[RELEASE_DATE] != null)
            {
                
                try
                {
                    // Release carries DateTime ticks, and .Date drops the time part. A tick value
                    // for 15:30 on some day becomes midnight of that day, and this is the date
                    // passed to every product-version check.
                    long ticks = long.Parse(Request.QueryString[RELEASE_DATE]);
                    majorReleaseDate = new DateTime(ticks).Date;
                }
                catch
                {
                    throw new ArgumentException("Release");
                }
            }
            else
            {
                throw new ArgumentNullException("Release");
            }

            // BuyNow Url
            string buynowUrl = Request.QueryString[BUYNOW_URL];
            // Without a buy-now value the purchase link falls back to a fixed vendor address.
            if (!string.IsNullOrEmpty(buynowUrl))
            {
                PurchaseProductHyperLink.NavigateUrl = buynowUrl;
            }
            else
            {
                PurchaseProductHyperLink.NavigateUrl = "http://www.product-vendor.example";
            }

            // Order matters. SetLicenseModeInformation sets lowVersionLicense, displayMode and
            // hasTrialLicense, and SetLicenseData reads all three. Running both in OnInit also
            // creates the dynamic server buttons early enough for their Command events to fire on
            // postback.
            SetLicenseModeInformation();
            SetLicenseData();

            Color color = LicenseExpirationDateLabel.ForeColor;
            // Remembered colour used when a valid expiration date is shown, so a label turned red
            // earlier can be returned to its normal colour.
            defaultLabelColor = LicenseExpirationDateLabel.ForeColor;

            CentralAdminPageUtil.SelectApplicationManagementTab(this.Page.Master);
        }

        protected void ValidateButton_Click(object sender, EventArgs e)
        {
            // Surrounding whitespace is trimmed, so text pasted with line breaks at either end is
            // still accepted.
            string featureLicense = LicenseTextBox.Text.Trim();
            
            try
            {
                // When the feature declares a license type, the license text must be of that type.
                // A mismatch is raised as InvalidLicenseException and shown with the same message
                // as an unparseable license.
                FeatureLicenseType acceptableType = GetAcceptableLicenseType(featureDefinition);
                if (acceptableType != FeatureLicenseType.Invalid)
                {
                    if (!FeatureLicenseManager.CheckIfLicenseTypeAcceptable(featureLicense, acceptableType))
                    {
                        throw new InvalidLicenseException();
                    }
                }

                // The license is stored against the current site. Duplicate, invalid and badly
                // formatted licenses surface as the three exceptions below and set the custom
                // validator's message; any other exception propagates.
                FeatureLicenseManager.AddLicense(this.Site, featureDefinition.Id, featureLicense);

                LicenseMessageLabel.Visible = true;
                LicenseMessageLabel.ForeColor = Color.Green;
                LicenseMessageLabel.Text = ProductLicenseFormRes.RefreshMsgLabel_Text;
            }
            catch (DuplicatedLicenseException)
            {
                LicenseCustomValidator.IsValid = false;
                LicenseCustomValidator.ErrorMessage = ProductLicenseFormRes.LicenseCustomValidator_ErrorMessage_DuplicatedLicense;
            }
            catch (InvalidLicenseException)
            {
                LicenseCustomValidator.IsValid = false;
                LicenseCustomValidator.ErrorMessage = ProductLicenseFormRes.LicenseCustomValidator_ErrorMessage;
            }
            catch (FormatException)
            {
                LicenseCustomValidator.IsValid = false;
                LicenseCustomValidator.ErrorMessage = ProductLicenseFormRes.LicenseCustomValidator_ErrorMessage_Format;
            }
            finally
            {
                // Runs on success and on failure alike, so the labels and grids are rebuilt from
                // the stored licenses after this postback.
                SetLicenseModeInformation();
                SetLicenseData();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Product labels and the breadcrumb need only featureDefinition, so they are filled
            // late, after any click handler has run.
            SetProductData();

            BuildSiteMapControl();

            // Set Site Collection View Info Link target.
            LicenseExpirationDateLabel.EnableViewState = false;
            // The current absolute URL is URL-encoded as the return target, so the site collection
            // page can navigate back here.
            ViewSiteCollectionInfoLink.NavigateUrl = string.Concat("SiteCollections.aspx?ReturnSelectionPage=", HttpUtility.UrlEncode(Request.Url.AbsoluteUri));

            // Server code and farm id are shown so they can be quoted when requesting a license.
            // The farm id is formatted with braces ("B" format).
            this.ServerCodeLabel.Text = LicenseUtilityEx.GetServerCode();
            this.FarmIDLabel.Text = this.Site.WebApplication.Farm.Id.ToString("B");

            PurchaseProductHyperLink.Target = "_blank";

            // Clear TextBox
            LicenseTextBox.Text = string.Empty;

            LicensedServerNumberLabel.EnableViewState = false;
        }

        /// <summary>
        /// Leaves the site-collection grid with its four column headers and no rows. Farm mode uses
        /// it for trial licenses, where the site list does not apply.
        /// </summary>
        private void InitEmptySiteCollectionGrid()
        {
            SiteCollectionaGridControl.UIVersion = GridControlUIVersion.V3;

            SiteCollectionaGridControl.Rows.Clear();

            SiteCollectionaGridControl.AddTextColumn(ProductLicenseFormRes.SiteCollectionGridColumn_Title);
            SiteCollectionaGridControl.AddTextColumn(ProductLicenseFormRes.SiteCollectionGridColumn_ID);
            SiteCollectionaGridControl.AddTextColumn(ProductLicenseFormRes.SiteCollectionPanel_EndUserNumberTitle);
            SiteCollectionaGridControl.AddTextColumn(ProductLicenseFormRes.SiteCollectionGridColumn_LicenseStatus);
        }

        /// <summary>
        /// Fills the premium support and trial labels, then adds one grid row per licensed site
        /// collection with title, id, user count and a status label. The premium label ends up with
        /// the latest support expiry found: sites with expiry dates A and B, where B is later,
        /// leave B shown whatever the enumeration order.
        /// </summary>
        private void InitSiteCollectionGrid(FeatureLicense licenseSummary)
        {
            PremiumSupportLabel.Text = ProductLicenseFormRes.PremiumSupportLabel_NoPremiumSupport;

            // Update License Information control
            if (licenseSummary.LicenseCategory == FeatureLicenseCategory.Trial)
            {
                LicenseCategoryLabel.Text = GetLicenseCategoryText(licenseSummary);
                if (licenseSummary.LicenseCategory == FeatureLicenseCategory.Invalid)
                {
                    LicenseCategoryLabel.ForeColor = Color.Red;
                }
                // MinValue and MaxValue are treated as no real expiry date, and in that case the
                // label text is left unchanged.
                if (licenseSummary.InvalidDate > DateTime.MinValue
                && licenseSummary.InvalidDate < DateTime.MaxValue)
                {
                    LicenseExpirationDateLabel.Text = licenseSummary.InvalidDate.ToLongDateString();
                    if (!licenseSummary.LicenseExpiredDateValid)
                    {
                        LicenseExpirationDateLabel.ForeColor = Color.Red;
                    }
                    else
                    {
                        LicenseExpirationDateLabel.ForeColor = this.defaultLabelColor;
                    }
                }
            }

            DateTime premiumSupportExpireDate = DateTime.MinValue;
            SiteCollectionaGridControl.UIVersion = GridControlUIVersion.V3;

            SiteCollectionaGridControl.Rows.Clear();

            SiteCollectionaGridControl.AddTextColumn(ProductLicenseFormRes.SiteCollectionGridColumn_Title);
            SiteCollectionaGridControl.AddTextColumn(ProductLicenseFormRes.SiteCollectionGridColumn_ID);
            SiteCollectionaGridControl.AddTextColumn(ProductLicenseFormRes.SiteCollectionPanel_EndUserNumberTitle);
            SiteCollectionaGridControl.AddTextColumn(ProductLicenseFormRes.SiteCollectionGridColumn_LicenseStatus);

            // Grid rows are numbered from 1. The counter advances only inside the elevated
            // delegate, so a site whose code fails adds no row and leaves no gap.
            int rowCount = 1;
            Dictionary<SPSite, FeatureLicense> sites = GetLicensedSiteCollections();
            foreach (SPSite site in sites.Keys)
            {
                // Each SPSite handed back by GetLicensedSiteCollections is still open and is
                // disposed here, after its row has been written.
                using (site)
                {
                    FeatureLicense siteLicenseSummary = sites[site];
                    if (siteLicenseSummary.HasPremiumSupport
                    && siteLicenseSummary.PremuimSupportExpireDate > premiumSupportExpireDate)
                    {
                        PremiumSupportLabel.Text = siteLicenseSummary.PremuimSupportExpireDate.ToLongDateString();
                        premiumSupportExpireDate = siteLicenseSummary.PremuimSupportExpireDate;
                    }

                    // Runs with raised rights because the current user may have no access to the
                    // site collection. It opens the root web by id, counts users with
                    // LicenseUtilityEx.CalculateUserCount and appends the row cells.
                    SecurityUtility.CodeToRunElevatedWithSite codeToRunElevated = delegateSite =>
                        {
                            using (SPWeb web = delegateSite.OpenWeb(delegateSite.RootWeb.ID))
                            {
                                int siteUserCount = LicenseUtilityEx.CalculateUserCount(web);

                                SiteCollectionaGridControl.AddText(rowCount, SPHttpUtility.HtmlEncode(web.Title));
                                SiteCollectionaGridControl.AddText(rowCount, delegateSite.ID.ToString());
                                SiteCollectionaGridControl.AddText(rowCount, siteUserCount.ToString());
                                // The status is judged against this site's user count, so the same
                                // license can read valid on one site and short of users on
                                // another.
                                SiteCollectionaGridControl.AddControl(rowCount, CreateLicenseStatusLabel(siteLicenseSummary, siteUserCount));

                                rowCount++;
                            }
                        };

                    try
                    {
                        SecurityUtility.RunWithElevatedPrivileges(site, codeToRunElevated);
                    }
                    catch (Exception ex)
                    {
                        // Only security, access and SharePoint exceptions are retried, through the
                        // system-account variant. Other exceptions and a failed retry are
                        // absorbed, and that site simply has no row.
                        if (ex is SecurityException || ex is UnauthorizedAccessException || ex is SPException)
                        {
                            try
                            {
                                // Call another API to retry
                                SecurityUtility.RunWithSystemAccountPrivileges(site, codeToRunElevated);
                            }
                            catch (Exception)
                            {
                                // Ignore this exception.
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when the feature's license-version property is exactly "FREE", compared
        /// case-sensitively. A missing feature or a missing property yields false.
        /// </summary>
        private bool IsFreeProduct(SPFeatureDefinition featureDefinition)
        {
            if ((featureDefinition != null)
            && (featureDefinition.Properties[ProjectGlobal.FeatureKey_LicenseVersion] != null))
            {
                string licenseVersion = featureDefinition.Properties[ProjectGlobal.FeatureKey_LicenseVersion].Value;
                return (licenseVersion == "FREE");
            }
            return false;
        }

        /// <summary>
        /// Builds the coloured status cell for one site collection. A free product shows the free
        /// text in green before the license itself is examined. Otherwise obsoleted licenses come
        /// first, then each category is judged on its own rules, and an unknown category throws.
        /// </summary>
        private Label CreateLicenseStatusLabel(FeatureLicense license, int siteUserCount)
        {
            Label label = new Label();
            label.ForeColor = System.Drawing.Color.Black;

            // View FREE
            if ( IsFreeProduct(featureDefinition) )
            {
                label.Text = ProductLicenseFormRes.LicenseStatus_FREE;
                label.ForeColor = Color.Green;
                return label;
            }

            if (license.IsObsoleted)
            {
                label.ForeColor = System.Drawing.Color.Red;
                label.Text = ProductLicenseFormRes.LicenseStatus_Obsolete;
            }
            else if (license.LicenseCategory == FeatureLicenseCategory.Trial)
            {
                label.ForeColor = System.Drawing.Color.Red;
                if (license.LicenseExpiredDateValid)
                {
                    label.Text = string.Format(ProductLicenseFormRes.LicenseStatus_Trial, license.InvalidDate.ToLongDateString());
                }
                else
                {
                    label.Text = ProductLicenseFormRes.LicenseStatus_Expired;
                }
            }
            else if (license.LicenseCategory == FeatureLicenseCategory.PO)
            {
                label.ForeColor = System.Drawing.Color.Red;
                // PO: both the date and the user count must hold for the normal text. When both
                // fail, the user-count message wins over the expired message.
                if (license.LicenseExpiredDateValid
                && license.IsUserLicenseAmountValid(siteUserCount))
                {
                    label.Text = string.Format(ProductLicenseFormRes.LicenseStatus_PO4User, license.Amount, license.InvalidDate.ToLongDateString());
                }
                else if (!license.IsUserLicenseAmountValid(siteUserCount))
                {
                    label.Text = ProductLicenseFormRes.LicenseStatus_LackofPO;
                }
                else
                {
                    label.Text = ProductLicenseFormRes.LicenseStatus_POExpired;
                }
            }
            else if (license.LicenseCategory == FeatureLicenseCategory.NFR)
            {
                // NFR: the three checks are reported in a fixed priority, with product version
                // before user count and user count before expiry date. Only a license passing all
                // three turns green.
                if (license.LicenseExpiredDateValid
                && license.IsProductVersionValid(productVersion, majorReleaseDate)
                && license.IsUserLicenseAmountValid(siteUserCount))
                {
                    label.Text = string.Format(ProductLicenseFormRes.LicenseStatus_NFR, license.InvalidDate.ToLongDateString());
                    label.ForeColor = Color.Green;
                }
                else if (!license.IsProductVersionValid(productVersion, majorReleaseDate))
                {
                    label.Text = ProductLicenseFormRes.LicenseStatus_VersionExpired;
                    label.ForeColor = Color.Red;
                }
                else if (!license.IsUserLicenseAmountValid(siteUserCount))
                {
                    label.Text = string.Format(ProductLicenseFormRes.LicenseStatus_LackofNFR);
                    label.ForeColor = Color.Red;
                }
                else
                {
                    label.Text = string.Format(ProductLicenseFormRes.LicenseStatus_NFRExpired);
                    label.ForeColor = Color.Red;
                }
            }
            else if ((license.LicenseCategory == FeatureLicenseCategory.Regular) 
            || (license.LicenseCategory == FeatureLicenseCategory.Invalid))
            {
                // Regular and Invalid always start from the amount text. A failed version check
                // replaces it in red, and too many users keeps the text but turns it red. For
                // example, with Amount 50 and a site that fails IsUserLicenseAmountValid for 60
                // users, the text shows 50 in red.
                label.Text = string.Format(ProductLicenseFormRes.LicenseStatus_UserAmount, license.Amount);
                if (!license.IsProductVersionValid(productVersion, majorReleaseDate))
                {
                    label.Text = ProductLicenseFormRes.LicenseStatus_VersionExpired;
                    label.ForeColor = Color.Red;
                }
                else if (!license.IsUserLicenseAmountValid(siteUserCount))
                {
                    label.ForeColor = Color.Red;
                }
                else
                {
                    label.ForeColor = Color.Green;
                }
            }
            else
            {
                throw new Exception("Invalid License Category");
            }

            return label;
        }

        /// <summary>
        /// Collects every site collection in the content and administration web applications whose
        /// summary is a site-collection or invalid type, has a non-empty SiteId and a LicenseCount
        /// above zero. Kept SPSite objects stay open and the caller must dispose them; rejected
        /// ones are disposed here.
        /// </summary>
        private Dictionary<SPSite, FeatureLicense> GetLicensedSiteCollections()
        {
            Dictionary<SPSite, FeatureLicense> sites = new Dictionary<SPSite, FeatureLicense>();

            List<SPWebApplication> webApplications = new List<SPWebApplication>();
            if ((SPWebService.ContentService != null)
            && (SPWebService.ContentService.WebApplications != null))
            {
                webApplications.AddRange(SPWebService.ContentService.WebApplications);
            }

            if ((SPWebService.AdministrationService != null)
            && (SPWebService.AdministrationService.WebApplications != null))
            {
                webApplications.AddRange(SPWebService.AdministrationService.WebApplications);
            }

            foreach (SPWebApplication webApplication in webApplications)
            {
                // Null web applications and null site collections are skipped instead of failing
                // the whole scan.
                if ((webApplication == null) || (webApplication.Sites == null))
                {
                    continue;
                }

                foreach (SPSite site in webApplication.Sites)
                {
                    try
                    {
                        FeatureLicense licenseSummary = FeatureLicenseManager.GetLicenseSummary(site, featureDefinition.Id);
                        if ((licenseSummary.LicenseType == FeatureLicenseType.SiteCollection)
                        || (licenseSummary.LicenseType == FeatureLicenseType.Invalid))
                        {
                            Guid siteId = licenseSummary.SiteId;
                            if (siteId != Guid.Empty
                            && licenseSummary.LicenseCount > 0)
                            {
                                sites.Add(site, licenseSummary);
                                continue;
                            }
                        }
                        site.Dispose();
                    }
                    catch
                    {
                        // Skip this site.
                    }
                }
            }

            return sites;
        }

        /// <summary>
        /// Rebuilds the server grid with one row per web front-end server from
        /// LicenseUtilityEx.GetWebFrontEndServers. Each row has name, id, a status label and, when
        /// allowed, an activate or deactivate button.
        /// </summary>
        private void InitServerGrid(FeatureLicense licenseSummary)
        {
            ServerGridControl.UIVersion = GridControlUIVersion.V3;
            ServerGridControl.Rows.Clear();

            ServerGridControl.AddTextColumn(ProductLicenseFormRes.ServerGridColumn_ServerName);
            ServerGridControl.AddTextColumn(ProductLicenseFormRes.ServerGridColumn_ServerId);
            ServerGridControl.AddTextColumn(ProductLicenseFormRes.ServerGridColumn_LicenseStatus);
            ServerGridControl.AddTextColumn(ProductLicenseFormRes.ServerGridColumn_ActivateDeactivate);

            int rowCount = 1;
            List<SPServer> webFrontEndServers = LicenseUtilityEx.GetWebFrontEndServers();
            foreach (SPServer server in webFrontEndServers)
            {
                ServerGridControl.AddText(rowCount, server.Name);
                ServerGridControl.AddText(rowCount, server.Id.ToString());

                // Create Status Control
                ServerGridControl.AddControl(rowCount, GetServerLicenseStatusLabel(server.Id, licenseSummary));

                // A button appears only for a valid, non-trial Server license with a real
                // category, and only on servers listed in that license. Every other row gets an
                // empty text cell so the columns stay aligned.
                if ((licenseSummary.LicenseType == FeatureLicenseType.Server)
                && (licenseSummary.IsLicenseValid(productVersion, majorReleaseDate))
                && (licenseSummary.LicenseCategory != FeatureLicenseCategory.Invalid)
                && !licenseSummary.IsTrailLicense
                && licenseSummary.ServerIds.Contains(server.Id))
                {
                    Button activeButton = GenerateActiveButton(server.Id, licenseSummary);
                    ServerGridControl.AddControl(rowCount, activeButton);
                }
                else
                {
                    ServerGridControl.AddText(rowCount, string.Empty);
                }

                rowCount++;
            }
        }

        /// <summary>
        /// The button id is the server id, so the same control id is recreated on postback and
        /// ASP.NET can route its Command event to activeButton_Command.
        /// </summary>
        private Button GenerateActiveButton(Guid serverId, FeatureLicense licenseSummary)
        {
            Button activeButton = new Button();
            activeButton.ID = serverId.ToString();
            activeButton.CssClass = "ms-ButtonHeightWidth";

            if (licenseSummary.ActivedServerIds.Contains(serverId))
            {
                activeButton.Text = ProductLicenseFormRes.ServerButtonText_Deactivate;
                activeButton.CommandName = CommandName_Deactivate;
            }
            else
            {
                activeButton.Text = ProductLicenseFormRes.ServerButtonText_Activate;
                activeButton.CommandName = CommandName_Activate;
                // Activation is offered only while unused slots remain. With Amount 2 and two
                // servers already active, the Activate buttons are disabled; with one active
                // server they stay enabled.
                activeButton.Enabled = (licenseSummary.Amount > licenseSummary.ActivedServerIds.Count);
            }

            activeButton.CommandArgument = serverId.ToString();
            activeButton.Command += new CommandEventHandler(this.activeButton_Command);

            return activeButton;
        }

        /// <summary>
        /// Status text for one server. Non-trial licenses report valid, version-expired or expired
        /// states; trial licenses report an initial trial when the category is Invalid or no
        /// license is stored, otherwise trial or expired.
        /// </summary>
        private Label GetServerLicenseStatusLabel(Guid serverId, FeatureLicense licenseSummary)
        {
            Label statusLabel = new Label();

            if (!licenseSummary.IsTrailLicense)
            {
                if (licenseSummary.IsLicenseValid(productVersion, majorReleaseDate))
                {
                    if (licenseSummary.ServerIds.Contains(serverId))
                    {
                        if (licenseSummary.ActivedServerIds.Contains(serverId))
                        {
                            statusLabel.Text = ProductLicenseFormRes.LicenseStatus_ServerActivated;
                        }
                        else
                        {
                            statusLabel.Text = ProductLicenseFormRes.LicenseStatus_ServerNotActivated;
                        }
                    }
                    else
                    {
                        statusLabel.Text = ProductLicenseFormRes.LicenseStatus_ServerNotALicensedServer;
                    }
                }
                else if (!licenseSummary.IsProductVersionValid(productVersion, majorReleaseDate))
                {
                    statusLabel.Text = ProductLicenseFormRes.LicenseStatus_VersionExpired;
                    statusLabel.ForeColor = Color.Red;
                }
                else if (!licenseSummary.LicenseExpiredDateValid)
                {
                    statusLabel.Text = ProductLicenseFormRes.LicenseStatus_ServerExpired;
                    statusLabel.ForeColor = Color.Red;
                }
                else
                {
                    statusLabel.Text = ProductLicenseFormRes.LicenseStatus_ServerExpired;
                    statusLabel.ForeColor = Color.Red;
                }
            }
            else if ((licenseSummary.LicenseCategory == FeatureLicenseCategory.Invalid)
                 ||  (licenseSummary.LicenseCount == 0) )

            {
                statusLabel.Text = ProductLicenseFormRes.LicenseStatus_ServerInitialTrial;
                statusLabel.ForeColor = Color.Red;
            }
            else
            {
                if (licenseSummary.IsLicenseValid(productVersion, majorReleaseDate))
                {
                    statusLabel.Text = ProductLicenseFormRes.LicenseStatus_ServerTrial;
                }
                else
                {
                    statusLabel.Text = ProductLicenseFormRes.LicenseStatus_ServerExpired;
                    statusLabel.ForeColor = Color.Red;
                }
            }
            return statusLabel;
        }

        /// <summary>
        /// Activates or deactivates a server from its button command.
        /// </summary>
        private void activeButton_Command(object sender, CommandEventArgs e)
        {
            try
            {
                // The command argument holds the server id written by GenerateActiveButton. After
                // the change, the redirect to the same URL ends this request, so the next load
                // reads fresh license state and a refresh does not repeat the postback.
                Guid serverId = new Guid(e.CommandArgument.ToString());
                if (e.CommandName == CommandName_Activate)
                {
                    FeatureLicenseManager.ActivateServer(serverId, this.Site, this.featureDefinition.Id);
                }
                else if (e.CommandName == CommandName_Deactivate)
                {
                    FeatureLicenseManager.DeactivateServer(serverId, this.Site, this.featureDefinition.Id);
                }
                Response.Redirect(Request.Url.AbsoluteUri, true);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Maps the category to its display text. Invalid and any other value fall to the
        /// no-registration text.
        /// </summary>
        private static string GetLicenseCategoryText(FeatureLicense featureLicense)
        {
            string licenseCategoryText = string.Empty;
            switch (featureLicense.LicenseCategory)
            {
                case FeatureLicenseCategory.Regular:
                    licenseCategoryText = ProductLicenseFormRes.LicenseCategory_Regular;
                    break;
                case FeatureLicenseCategory.Trial:
                    licenseCategoryText = ProductLicenseFormRes.LicenseCategory_Trial;
                    break;
                case FeatureLicenseCategory.PO:
                    licenseCategoryText = ProductLicenseFormRes.LicenseCategory_PO;
                    break;
                case FeatureLicenseCategory.NFR:
                    licenseCategoryText = ProductLicenseFormRes.LicenseCategory_NFR;
                    break;
                default:
                    licenseCategoryText = ProductLicenseFormRes.LicenseCategory_NoRegistration;
                    break;

            }
            return licenseCategoryText;
        }

        /// <summary>
        /// The shown name and version come from splitting the localized feature title with
        /// FeatureUtility.GetProductNameAndVersion. The local productVersion string hides the
        /// field, so the version label does not come from the query string.
        /// </summary>
        private void SetProductData()
        {
            string productName = featureDefinition.GetTitle(System.Threading.Thread.CurrentThread.CurrentUICulture);
            string productDescription = featureDefinition.GetDescription(System.Threading.Thread.CurrentThread.CurrentUICulture);

            string lightProductName = productName;
            string productVersion = string.Empty;
            string shortProductDescription = FeatureUtility.GetProductDescription(productDescription);
            FeatureUtility.GetProductNameAndVersion(productName, out lightProductName, out productVersion);
            this.ProductNameLabel.Text = lightProductName;
            this.ProductDescriptionLabel.Text = shortProductDescription;
            this.ProductVersionLabel.Text = productVersion;
            this.PurchaseProductHyperLink.Text = string.Format(ProductLicenseFormRes.PurchaseProductHyperLink, lightProductName);
        }

        /// <summary>
        /// Works out the layout. For example, with no declared license type, license version "3.0"
        /// and an active non-trial Farm license, displayMode becomes Farm and useUniqueLicenseType
        /// stays false. With no license-version property at all and no declared type, the feature
        /// counts as low-version and is forced to SiteCollection with the type fixed.
        /// </summary>
        private void SetLicenseModeInformation()
        {
            displayMode = FeatureLicenseType.Invalid;

            if (featureDefinition.Properties[ProjectGlobal.FeatureKey_LicenseVersion] != null)
            {
                string licenseVersion = featureDefinition.Properties[ProjectGlobal.FeatureKey_LicenseVersion].Value;
                this.lowVersionLicense = ((licenseVersion == "2.0") ||
                        (licenseVersion == "1.0"));
            }
            else
            {
                this.lowVersionLicense = true;
            }

            displayMode = GetAcceptableLicenseType(featureDefinition);
            this.useUniqueLicenseType = (displayMode != FeatureLicenseType.Invalid);

            // Reads the summary over all sites, passing the inverse of lowVersionLicense as the
            // last argument. Trial state is judged from this combined summary, not from the
            // current site alone.
            FeatureLicense licenseSummary = FeatureLicenseManager.GetLicenseSummaryFromAllSites(this.Site, featureDefinition.Id, !lowVersionLicense);
            hasTrialLicense = ((licenseSummary.LicenseCategory == FeatureLicenseCategory.Trial) && (!licenseSummary.IsObsoleted));
            
            // Set display license type according to active license if valid and no acceptable license type in features license template
            if ((displayMode == FeatureLicenseType.Invalid) && licenseSummary.LicenseCategory != FeatureLicenseCategory.Trial)
            {
                displayMode = licenseSummary.LicenseType;
            }

            // Low version Product Proerties does not have FeatureKey_LicenseType; hard code it as site collection
            if ((displayMode == FeatureLicenseType.Invalid) 
            && lowVersionLicense)
            {
                displayMode = FeatureLicenseType.SiteCollection;
                this.useUniqueLicenseType = true;
            }

            // A radio button is checked only for its own mode, and only when there is no trial or
            // the type is fixed. In every other case, including Server, Invalid and CAL, the
            // server radio button ends up checked.
            this.SiteCollectionLicenseRadioButton.Checked = ((displayMode == FeatureLicenseType.SiteCollection) && (!hasTrialLicense || this.useUniqueLicenseType));
            this.FarmLicenseRadioButton.Checked = ((displayMode == FeatureLicenseType.Farm) && (!hasTrialLicense || this.useUniqueLicenseType));
            this.ServerLicenseRadioButton.Checked = ((!this.SiteCollectionLicenseRadioButton.Checked) && (!this.FarmLicenseRadioButton.Checked));
        }

        /// <summary>
        /// Matches the feature's license-type property against the enum names Server,
        /// SiteCollection, Farm and CAL using exact, case-sensitive text. A missing or unmatched
        /// property yields Invalid, meaning no single license type is required.
        /// </summary>
        private FeatureLicenseType GetAcceptableLicenseType(SPFeatureDefinition sPFeatureDefinition)
        {
            if (featureDefinition.Properties[ProjectGlobal.FeatureKey_LicenseType] != null)
            {
                string licenseType = featureDefinition.Properties[ProjectGlobal.FeatureKey_LicenseType].Value;
                if (licenseType == FeatureLicenseType.Server.ToString())
                {
                    return FeatureLicenseType.Server;
                }
                else if (licenseType == FeatureLicenseType.SiteCollection.ToString())
                {
                    return FeatureLicenseType.SiteCollection;
                }
                else if (licenseType == FeatureLicenseType.Farm.ToString())
                {
                    return FeatureLicenseType.Farm;
                }
                else if (licenseType == FeatureLicenseType.CAL.ToString())
                {
                    return FeatureLicenseType.CAL;
                }
                else
                {
                    return FeatureLicenseType.Invalid;
                }
            }
            else
            {
                return FeatureLicenseType.Invalid;
            }
        }

        private void SetLicenseData()
        {
            FeatureLicense licenseSummary = new FeatureLicense();
            // Low-version features are summarised over all sites; others use the current site's
            // summary only.
            if (lowVersionLicense)
            {
                licenseSummary = FeatureLicenseManager.GetLicenseSummaryFromAllSites(this.Site, featureDefinition.Id, false);
            }
            else
            {
                licenseSummary = FeatureLicenseManager.GetLicenseSummary(this.Site, featureDefinition.Id);
            }

            // The non-production row is shown only when the flag is set on a Regular, PO or NFR
            // license. Trial and Invalid summaries never show it.
            bool IsNonProduction = (licenseSummary.IsNonProduction)
            && ((licenseSummary.LicenseCategory == FeatureLicenseCategory.Regular) 
             || (licenseSummary.LicenseCategory == FeatureLicenseCategory.PO) 
             || (licenseSummary.LicenseCategory == FeatureLicenseCategory.NFR));
            
              
            NonProductionTr.Visible = IsNonProduction;


            // Each mode fills its own labels and grids. The final branch covers Invalid and CAL
            // and fills both grids so either choice can be shown on the client.
            if (displayMode == FeatureLicenseType.Server)
            {
                SetServerLicenseInfo(licenseSummary);
            }
            else if (displayMode == FeatureLicenseType.SiteCollection)
            {
                this.LicenseTypeLabel.Text = ProductLicenseFormRes.LicenseType_SiteCollection;
                InitSiteCollectionGrid(licenseSummary);
            }
            else if (displayMode == FeatureLicenseType.Farm)
            {
                this.LicenseTypeLabel.Text = ProductLicenseFormRes.LicenseType_Farm;
                SetFarmLicenseInfo(licenseSummary);
                if (hasTrialLicense)
                {
                    InitEmptySiteCollectionGrid();
                    InitServerGrid(licenseSummary);
                }
            }
            else 
            {
                this.InitServerGrid(licenseSummary);
                this.InitSiteCollectionGrid(licenseSummary);
            }

            // Trial details are written last, so they override whatever expiry text the
            // mode-specific step put in the shared labels.
            if (licenseSummary.LicenseCategory == FeatureLicenseCategory.Trial)
            {
                SetTrialLicenseInfo(licenseSummary);
            }
        }

        private void SetTrialLicenseInfo(FeatureLicense licenseSummary)
        {
            // Expiry shows a real date when one exists, an empty text when no license is stored,
            // and the never-expire text otherwise.
            if (licenseSummary.LicenseCategory == FeatureLicenseCategory.Trial)
            {
                LicenseCategoryLabel.Text = GetLicenseCategoryText(licenseSummary);
                if (licenseSummary.InvalidDate > DateTime.MinValue 
                && licenseSummary.InvalidDate < DateTime.MaxValue
                && licenseSummary.LicenseCategory != FeatureLicenseCategory.Regular)
                {
                    LicenseExpirationDateLabel.Text = licenseSummary.InvalidDate.ToLongDateString();
                    if (!licenseSummary.LicenseExpiredDateValid)
                    {
                        LicenseExpirationDateLabel.ForeColor = Color.Red;
                    }
                    else
                    {
                        LicenseExpirationDateLabel.ForeColor = this.defaultLabelColor;
                    }
                }
                else if (licenseSummary.LicenseCount == 0)
                {
                    LicenseExpirationDateLabel.Text = string.Empty;
                }
                else
                {
                    LicenseExpirationDateLabel.Text = ProductLicenseFormRes.LicenseExpirationDateLabel_NeverExpire;
                }
            }
        }

        private void SetServerLicenseInfo(FeatureLicense licenseSummary)
        {
            // A summary of any other license type is dropped, and the empty FeatureLicense that
            // replaces it is what the labels and grid are filled from.
            if (licenseSummary.LicenseType != FeatureLicenseType.Server)
            {
                licenseSummary = new FeatureLicense();
            }

            // Labels are filled for a Server license, an empty summary or a trial. Anything else
            // only gets a server grid built from an empty license.
            if ((licenseSummary.LicenseType == FeatureLicenseType.Server)
            ||  (licenseSummary.LicenseCount == 0)
            ||  (licenseSummary.LicenseCategory == FeatureLicenseCategory.Trial))
            {
                LicenseTypeLabel.Text = ProductLicenseFormRes.LicenseType_Server;
                LicenseCategoryLabel.Text = GetLicenseCategoryText(licenseSummary);
                if (licenseSummary.LicenseCategory == FeatureLicenseCategory.Invalid)
                {
                    LicenseCategoryLabel.ForeColor = Color.Red;
                }
                // Regular licenses never show a date here and fall through to the never-expire
                // text unless no license is stored.
                if (licenseSummary.InvalidDate > DateTime.MinValue
                && licenseSummary.InvalidDate < DateTime.MaxValue
                && licenseSummary.LicenseCategory != FeatureLicenseCategory.Regular)
                {
                    LicenseExpirationDateLabel.Text = licenseSummary.InvalidDate.ToLongDateString();
                    if (!licenseSummary.LicenseExpiredDateValid)
                    {
                        LicenseExpirationDateLabel.ForeColor = Color.Red;
                    }
                    else
                    {
                        LicenseExpirationDateLabel.ForeColor = this.defaultLabelColor;
                    }
                }
                else if (licenseSummary.LicenseCount == 0)
                {
                    LicenseExpirationDateLabel.Text = string.Empty;
                }
                else
                {
                    LicenseExpirationDateLabel.Text = ProductLicenseFormRes.LicenseExpirationDateLabel_NeverExpire;
                }

                if (licenseSummary.HasPremiumSupport)
                {
                    PremiumSupportLabel.Text = licenseSummary.PremuimSupportExpireDate.ToLongDateString();
                }
                else
                {
                    PremiumSupportLabel.Text = ProductLicenseFormRes.PremiumSupportLabel_NoPremiumSupport;
                }

                // The licensed server count is replaced by the not-applicable text for Trial and
                // Invalid categories.
                LicensedServerNumberLabel.Text = licenseSummary.Amount.ToString();
                if ((licenseSummary.LicenseCategory == FeatureLicenseCategory.Trial)
                 || (licenseSummary.LicenseCategory == FeatureLicenseCategory.Invalid))
                {
                    LicensedServerNumberLabel.Text = ProductLicenseFormRes.LicenseStatus_ServerAmount_NA;
                }
                InitServerGrid(licenseSummary);
            }
            else
            {
                InitServerGrid(new FeatureLicense());
            }
        }

        private void SetFarmLicenseInfo(FeatureLicense licenseSummary)
        {
            // Only a Farm summary changes the labels. A trial farm license blanks the type label,
            // which matches the layout hiding the single-type rows for trials.
            if (licenseSummary.LicenseType == FeatureLicenseType.Farm)
            {
                LicenseTypeLabel.Text = ProductLicenseFormRes.LicenseType_Farm;
                if (licenseSummary.LicenseCategory == FeatureLicenseCategory.Trial)
                {
                    LicenseTypeLabel.Text = string.Empty;
                }
                LicenseCategoryLabel.Text = GetLicenseCategoryText(licenseSummary);
                if (licenseSummary.LicenseCategory == FeatureLicenseCategory.Invalid)
                {
                    LicenseCategoryLabel.ForeColor = Color.Red;
                }
                if (licenseSummary.InvalidDate > DateTime.MinValue
                && licenseSummary.InvalidDate < DateTime.MaxValue
                && licenseSummary.LicenseCategory != FeatureLicenseCategory.Regular)
                {
                    LicenseExpirationDateLabel.Text = licenseSummary.InvalidDate.ToLongDateString();
                    if (!licenseSummary.LicenseExpiredDateValid)
                    {
                        LicenseExpirationDateLabel.ForeColor = Color.Red;
                    }
                    else
                    {
                        LicenseExpirationDateLabel.ForeColor = this.defaultLabelColor;
                    }
                }
                else if (licenseSummary.LicenseCount == 0)
                {
                    LicenseExpirationDateLabel.Text = string.Empty;
                }
                else
                {
                    LicenseExpirationDateLabel.Text = ProductLicenseFormRes.LicenseExpirationDateLabel_NeverExpire;
                }

                if (licenseSummary.HasPremiumSupport)
                {
                    PremiumSupportLabel.Text = licenseSummary.PremuimSupportExpireDate.ToLongDateString();
                }
                else
                {
                    PremiumSupportLabel.Text = ProductLicenseFormRes.PremiumSupportLabel_NoPremiumSupport;
                }

                // In farm mode the count row is retitled for farm users, and the count cell shows
                // obsolete, version-expired or the amount, in that priority.
                LicensedServerNumberTitleLabel.Text = ProductLicenseFormRes.LicensedServerNumberTitleLabel_FarmUser;

                if (licenseSummary.IsObsoleted)
                {
                    LicensedServerNumberLabel.Text = ProductLicenseFormRes.LicenseStatus_Obsolete;
                    LicensedServerNumberLabel.ForeColor = Color.Red;
                }
                else if (!licenseSummary.IsProductVersionValid(productVersion, majorReleaseDate))
                {
                    LicensedServerNumberLabel.Text = ProductLicenseFormRes.LicenseStatus_VersionExpired;
                    LicensedServerNumberLabel.ForeColor = Color.Red;
                }
                else
                {
                    LicensedServerNumberLabel.Text = licenseSummary.Amount.ToString();
                }
            }
        }

        /// <summary>
        /// Black is only the starting value; OnInit replaces it with the expiration label's own
        /// colour.
        /// </summary>
        protected Color defaultLabelColor = System.Drawing.Color.Black;
        /// <summary>
        /// Stays MinValue until OnInit parses the Release ticks. Every product-version check takes
        /// this date.
        /// </summary>
        protected DateTime majorReleaseDate = DateTime.MinValue;

        /// <summary>
        /// Wires the three type radio buttons to show and hide panels and rows in the browser
        /// without a postback, using each control's ClientID. Server shows the server panel and
        /// server code; site collection shows the site panel only; farm shows the farm id and
        /// largest-site rows, with the hyperlink using inline display.
        /// </summary>
        protected override void RegisterScript()
        {
            base.RegisterScript();

            ServerLicenseRadioButton.Attributes["onclick"] = string.Format
                    ("var serverPanel=document.getElementById('{0}');var sitePanel=document.getElementById('{1}');serverPanel.style.display = this.checked ? 'block' : 'none'; sitePanel.style.display = !this.checked ? 'block' : 'none';document.getElementById('{2}').style.display = this.checked ? 'block' : 'none'; document.getElementById('{3}').style.display = this.checked ? 'block' : 'none'; document.getElementById('{4}').style.display = !this.checked ? 'block' : 'none'; document.getElementById('{5}').style.display = !this.checked ? 'block' : 'none'; document.getElementById('{6}').style.display = !this.checked ? 'block' : 'none'; document.getElementById('{7}').style.display = !this.checked ? 'inline' : 'none'; "
                    , this.ServerSelectionPanel.ClientID, this.SiteCollectionListPanel.ClientID
                    , this.ServerCodeTitleLabel.ClientID, this.ServerCodeLabel.ClientID, this.FarmIDTitleLabel.ClientID, this.FarmIDLabel.ClientID
                    , this.LargestSiteCollectionTitleLabel.ClientID, this.LargestSiteCollectionHyperLink.ClientID
                    );

            SiteCollectionLicenseRadioButton.Attributes["onclick"] = string.Format
                    ("var serverPanel=document.getElementById('{0}');var sitePanel=document.getElementById('{1}');serverPanel.style.display = !this.checked ? 'block' : 'none'; sitePanel.style.display = this.checked ? 'block' : 'none';document.getElementById('{2}').style.display = !this.checked ? 'block' : 'none'; document.getElementById('{3}').style.display = !this.checked ? 'block' : 'none'; document.getElementById('{4}').style.display = !this.checked ? 'block' : 'none'; document.getElementById('{5}').style.display = !this.checked ? 'block' : 'none'; document.getElementById('{6}').style.display = !this.checked ? 'block' : 'none'; document.getElementById('{7}').style.display = !this.checked ? 'inline' : 'none'; "
                    , this.ServerSelectionPanel.ClientID, this.SiteCollectionListPanel.ClientID
                    , this.ServerCodeTitleLabel.ClientID, this.ServerCodeLabel.ClientID, this.FarmIDTitleLabel.ClientID, this.FarmIDLabel.ClientID
                    , this.LargestSiteCollectionTitleLabel.ClientID, this.LargestSiteCollectionHyperLink.ClientID
                    );


             FarmLicenseRadioButton.Attributes["onclick"] = string.Format
                     ("var serverPanel=document.getElementById('{0}');var sitePanel=document.getElementById('{1}');serverPanel.style.display = !this.checked ? 'block' : 'none'; sitePanel.style.display = !this.checked ? 'block' : 'none';document.getElementById('{2}').style.display = !this.checked ? 'block' : 'none'; document.getElementById('{3}').style.display = !this.checked ? 'block' : 'none'; document.getElementById('{4}').style.display = this.checked ? 'block' : 'none'; document.getElementById('{5}').style.display = this.checked ? 'block' : 'none'; document.getElementById('{6}').style.display = this.checked ? 'block' : 'none'; document.getElementById('{7}').style.display = this.checked ? 'inline' : 'none'; "
                     , this.ServerSelectionPanel.ClientID, this.SiteCollectionListPanel.ClientID
                     , this.ServerCodeTitleLabel.ClientID, this.ServerCodeLabel.ClientID, this.FarmIDTitleLabel.ClientID, this.FarmIDLabel.ClientID
                     , this.LargestSiteCollectionTitleLabel.ClientID, this.LargestSiteCollectionHyperLink.ClientID
                     );

            // Hides any earlier success message as soon as validation starts, so it does not
            // linger beside new validator errors.
            ValidateButton.OnClientClick = string.Format("var label=document.getElementById('{0}');if(label!=undefined){{label.style.display='none';}}", this.LicenseMessageLabel.ClientID);
            
            // Browse forwards the click to the file input inside the hidden frame, and returning
            // false keeps the button from posting back.
            this.BrowseButton.OnClientClick = @"document.getElementById('hiddenframe').contentWindow.document.getElementById('LicenseFileUpload').click(); return false;";

            // The frameload function copies the license text read by the hidden frame into
            // LicenseTextBox. In Firefox it also shows the frame and hides the Browse button. The
            // script text doubles as its registration key, so it is added to the page only once.
            string firefoxLicenseUploadScript = string.Format(@"function frameload(){{ if(isFirefox=navigator.userAgent.indexOf('Firefox')>0){{ document.getElementById('hiddenframe').style.display = 'block'; document.getElementById('{0}').style.display='none'; }}document.getElementById('{1}').value = document.getElementById('hiddenframe').contentWindow.document.getElementById('LicenseCodeTextBox').value; }}", 
                this.BrowseButton.ClientID, this.LicenseTextBox.ClientID);
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), firefoxLicenseUploadScript, firefoxLicenseUploadScript, true);

            // On first load the checked radio button's handler is run in the browser, so the
            // initial client-side display matches the server-side choice.
            if (!Page.IsPostBack)
            {
                RadioButton defaultTypeButton = ServerLicenseRadioButton.Checked ? ServerLicenseRadioButton : FarmLicenseRadioButton.Checked ? FarmLicenseRadioButton : SiteCollectionLicenseRadioButton;
                string initScript = string.Format("var typeButton =document.getElementById('{0}'); typeButton.checked = true;typeButton.onclick();", defaultTypeButton.ClientID);
                Page.ClientScript.RegisterStartupScript(this.GetType(), "initForFireFoxBug", initScript, true);
            }
        }

        protected override void SetPageResource()
        {
            base.SetPageResource();
            GeneralInformationTitleLabel.Text = ProductLicenseFormRes.GeneralInformationTitleLabel;
            ProductNameTitleLabel.Text = ProductLicenseFormRes.ProductNameTitleLabel;
            ProductDescriptionTitleLabel.Text = ProductLicenseFormRes.ProductDescriptionTitleLabel;
            ProductVersionTitleLabel.Text = ProductLicenseFormRes.ProductVersionTitleLabel;
            LicenseTypeTitleLabel.Text = ProductLicenseFormRes.LicenseTypeTitleLabel;
            ServerLicenseRadioButton.Text = ProductLicenseFormRes.ServerLicenseTab;
            SiteCollectionLicenseRadioButton.Text = ProductLicenseFormRes.SiteCollectionLicenseTab;
            FarmLicenseRadioButton.Text = ProductLicenseFormRes.FarmLicenseTab;
            LicenseCategoryTitleLabel.Text = ProductLicenseFormRes.LicenseCategoryTitleLabel;
            NonProductionTitleLabel.Text = ProductLicenseFormRes.NonProductionTitleLabel;
            NonProductionLabel.Text = ProductLicenseFormRes.NonProductionLabel;
            LicenseExpirationDateTitleLabel.Text = ProductLicenseFormRes.LicenseExpirationDateTitleLabel;
            PremiumSupportTitleLabel.Text = ProductLicenseFormRes.PremiumSupportTitleLabel;
            LicensedServerNumberTitleLabel.Text = ProductLicenseFormRes.LicensedServerNumberTitleLabel;
            ServerCodeTitleLabel.Text = ProductLicenseFormRes.ServerCodeTitleLabel;
            // Non-trial farm mode retitles the count row as farm users, the same text
            // SetFarmLicenseInfo uses.
            if (displayMode == FeatureLicenseType.Farm && !hasTrialLicense)
            {
                LicensedServerNumberTitleLabel.Text = ProductLicenseFormRes.LicensedServerNumberTitleLabel_FarmUser;
            }
            FarmIDTitleLabel.Text = ProductLicenseFormRes.ServerCodeTitleLabel_FarmId;
            LargestSiteCollectionTitleLabel.Text = ProductLicenseFormRes.LargestSiteCollectionTitleLabel;
            LargestSiteCollectionHyperLink.Text = ProductLicenseFormRes.LargestSiteCollectionHyperLink;
            PurchaseProductTitleLabel.Text = ProductLicenseFormRes.PurchaseProductTitleLabel;
            this.ViewSiteCollectionInfoLink.Text = ProductLicenseFormRes.ViewSiteCollectionInfoLink;
            ServerSelectionTitleLabel.Text = ProductLicenseFormRes.ServerSelectionTitleLabel;
            ServerSelectionDescriptionLabel.Text = ProductLicenseFormRes.ServerSelectionDescriptionLabel;
            LicensedSiteCollectionsTitleLabel.Text = ProductLicenseFormRes.LicensedSiteCollectionsTitleLabel;
            LicensedSiteCollectionsDescriptionLabel.Text = ProductLicenseFormRes.LicensedSiteCollectionsDescriptionLabel;
            LicenseActivationTitleLabel.Text = ProductLicenseFormRes.LicenseActivationTitleLabel;
            LicenseActivationDescriptionLabel.Text = ProductLicenseFormRes.LicenseActivationDescriptionLabel;
            LicenseRequiredValidator.ErrorMessage = ProductLicenseFormRes.LicenseRequiredValidator_ErrorMessage;
            BrowseButton.Text = ProductLicenseFormRes.BrowseButton;
            ValidateButton.Text = ProductLicenseFormRes.ValidateButton;
        }

        /// <summary>
        /// Rows are shown per mode. For example, with displayMode Invalid and no trial,
        /// noTrialLicenseInfo is true: the type radio buttons appear unless the type is fixed, and
        /// the server code, farm id and largest-site rows are shown, while category and expiry stay
        /// hidden.
        /// </summary>
        protected override void SetControlVisibility()
        {
            base.SetControlVisibility();

            bool noTrialLicenseInfo = ((displayMode == FeatureLicenseType.Invalid) && !hasTrialLicense);
            bool hasTrialLicenseInfo = (hasTrialLicense);
            bool serverLabelDisplay = (displayMode == FeatureLicenseType.Server);
            bool farmLabelDisplay = ((displayMode == FeatureLicenseType.Farm) && !hasTrialLicense);

            LicenseCategoryTr.Visible = ((serverLabelDisplay || farmLabelDisplay) || hasTrialLicenseInfo);
            LicenseExpirationDateTr.Visible = ((serverLabelDisplay || farmLabelDisplay) || hasTrialLicenseInfo);
            PremiumSupportTr.Visible = (!noTrialLicenseInfo && !hasTrialLicenseInfo);
            LicensedServerNumberTr.Visible = (serverLabelDisplay || farmLabelDisplay);
            ServerCodeTr.Visible = ((serverLabelDisplay || noTrialLicenseInfo) || hasTrialLicenseInfo);
            FarmIDTr.Visible = (noTrialLicenseInfo || hasTrialLicenseInfo || farmLabelDisplay);
            LargestSiteCollectionTr.Visible = (noTrialLicenseInfo || hasTrialLicenseInfo || farmLabelDisplay);
            
            ViewSiteCollectionInfoLink.Visible = !(serverLabelDisplay);

            ServerLicenseRadioButton.Visible = ((noTrialLicenseInfo || hasTrialLicenseInfo) && !this.useUniqueLicenseType);
            SiteCollectionLicenseRadioButton.Visible = ((noTrialLicenseInfo || hasTrialLicenseInfo) && !this.useUniqueLicenseType);
            FarmLicenseRadioButton.Visible = ((noTrialLicenseInfo || hasTrialLicenseInfo) && !this.useUniqueLicenseType);

            ServerSelectionPanel.Visible = (serverLabelDisplay || noTrialLicenseInfo || hasTrialLicenseInfo);
            SiteCollectionListPanel.Visible = (noTrialLicenseInfo || hasTrialLicenseInfo || displayMode == FeatureLicenseType.SiteCollection);

            // Server-side visibility decides what is rendered at all; these display styles decide
            // which rendered parts start visible, following the checked radio button exactly as
            // the onclick scripts do.
            SiteCollectionListPanel.Style[HtmlTextWriterStyle.Display] = SiteCollectionLicenseRadioButton.Checked ? "block" : "none";
            ServerSelectionPanel.Style[HtmlTextWriterStyle.Display] = ServerLicenseRadioButton.Checked ? "block" : "none";

            ServerCodeLabel.Style[HtmlTextWriterStyle.Display] = ServerLicenseRadioButton.Checked ? "block" : "none";
            ServerCodeTitleLabel.Style[HtmlTextWriterStyle.Display] = ServerLicenseRadioButton.Checked ? "block" : "none";
            FarmIDTitleLabel.Style[HtmlTextWriterStyle.Display] = FarmLicenseRadioButton.Checked ? "block" : "none";
            FarmIDLabel.Style[HtmlTextWriterStyle.Display] = FarmLicenseRadioButton.Checked ? "block" : "none";
            LargestSiteCollectionTitleLabel.Style[HtmlTextWriterStyle.Display] = FarmLicenseRadioButton.Checked ? "block" : "none";
            LargestSiteCollectionHyperLink.Style[HtmlTextWriterStyle.Display] = FarmLicenseRadioButton.Checked ? "inline" : "none";
        }

        /// <summary>
        /// Access is granted only to farm administrators, and only when the page is served from the
        /// administration web application.
        /// </summary>
        protected override bool CheckUserPermissions()
        {
            bool isFarmAdmin = SPFarm.Local.CurrentUserIsAdministrator();
            bool isAdminWebApp = Site.WebApplication.IsAdministrationWebApplication;

            if (isFarmAdmin)
            {
                return isAdminWebApp;
            }

            return false;            
        }

        #region Export User to XML
        /// <summary>
        /// Streams the users of the given site collection as a download, running with raised rights
        /// on that site. "siteusersxml", "usersxml" and "allusersxml" send the matching SharePoint
        /// user collection as XML; any other value sends a CSV of LicenseUtilityEx.GetLicenseUsers
        /// with a header line. Any failure is absorbed.
        /// </summary>
        private void ExportUser(string type, Guid siteId)
        {
            SecurityUtility.CodeToRunElevatedWithSite codeToRunElevated = null;

            try
            {
                Guid siteIdValue = siteId;
                if (codeToRunElevated == null)
                {
                    codeToRunElevated = delegateSite =>
                    {
                        using (SPWeb web = delegateSite.RootWeb)
                        {
                            string fileNamePrefix = "SiteUsers_";
                            string fileNameSuffix = ".csv";
                            string fileContentType = "application/vnd.ms-excel";

                            StringBuilder userCsvStringBuilder = new StringBuilder();
                            if (type == "siteusersxml")
                            {
                                userCsvStringBuilder.Append(web.SiteUsers.Xml);
                                fileNameSuffix = ".xml";
                                fileContentType = "text/xml";
                            }
                            else if (type == "usersxml")
                            {
                                userCsvStringBuilder.Append(web.Users.Xml);
                                fileNameSuffix = ".xml";
                                fileContentType = "text/xml";
                                fileNamePrefix = "WebUsers_";
                            }
                            else if (type == "allusersxml")
                            {
                                userCsvStringBuilder.Append(web.AllUsers.Xml);
                                fileNameSuffix = ".xml";
                                fileContentType = "text/xml";
                                fileNamePrefix = "AllUsers_";
                            }
                            else
                            {
                                string csvLine = string.Format("\"{0}\",\"{1}\",\"{2}\"", ProductLicenseFormRes.FileHeader_ID, ProductLicenseFormRes.FileHeader_Name, ProductLicenseFormRes.FileHeader_LoginName);
                                userCsvStringBuilder.AppendLine(csvLine);

                                IList<SPUser> sPermUsers = LicenseUtilityEx.GetLicenseUsers(web);
                                foreach (SPUser user in sPermUsers)
                                {
                                    // Each field is wrapped in double quotes, and quotes inside
                                    // names are prefixed with a backslash, so a name A"B is
                                    // written as "A\"B".
                                    csvLine = string.Format("\"{0}\",\"{1}\",\"{2}\"",
                                        user.ID,
                                        user.Name.Replace("\"", "\\\""),
                                        user.LoginName.Replace("\"", "\\\""));
                                    userCsvStringBuilder.AppendLine(csvLine);
                                }
                            }

                            // The buffered page output is discarded so the file body is the only
                            // content sent.
                            Response.Clear();
                            Response.ClearHeaders();
                            Response.Buffer = true;
                            Response.ContentType = fileContentType;
                            Response.Charset = "utf-8";
                            this.EnableViewState = false;

                            // The file name is the prefix, a 14-digit timestamp from the current
                            // local time, and the suffix, for example SiteUsers_ plus the digits
                            // plus .csv.
                            string fileName = fileNamePrefix + DateTime.Now.ToString("yyyyMMddhhmmss") + fileNameSuffix;
                            Response.AppendHeader("Content-disposition", string.Format("attachment;filename={0}", fileName));
                            Response.BinaryWrite(new byte[] { 0xEF, 0xBB, 0xBF });
                            Response.Write(userCsvStringBuilder.ToString());

                            // Ends the request here, so no page markup is appended to the file.
                            Response.End();
                        }

                    };
                }

                SecurityUtility.RunWithElevatedPrivileges(siteIdValue, codeToRunElevated);
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Builds the breadcrumb. The two management links are added only when the page is reached
        /// through the license management center path, and the last node is the product heading
        /// without a link.
        /// </summary>
        private void BuildSiteMapControl()
        {
            this.SiteMapControl.EntryPointUrl = "/";

            if (Request.Url.AbsolutePath.Contains("ElriFen.LicenseManagementCenter"))
            {
                this.SiteMapControl.AddNode(ProductLicenseFormRes.ElriFenManagement, ELRIFEN_MANAGEMENT_PAGE);
                this.SiteMapControl.AddNode(ProductLicenseFormRes.LicenseCenterPageTitle, LICENSECENTER_PAGE);
            }

            string productName = featureDefinition.GetTitle(System.Threading.Thread.CurrentThread.CurrentUICulture);

            string title = string.Format(ProductLicenseFormRes.PageTitleInArea, productName);

            this.SiteMapControl.AddNode(title, string.Empty);
        }
    }
}
