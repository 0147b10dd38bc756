/*
 * Shows details of the site collection that LicenseUtilityEx reports as largest: URL, ID, title,
 * description, owner login and email, content database and user count. OnLoad sends the work
 * through TracingTryCatch to Internal_OnLoad, which looks up the site ID and opens the SPSite
 * under elevated privileges. BuildSiteInfoGrid then fills the data labels, retrying with system
 * account privileges on security or SharePoint errors. OnPreRender sets the fixed captions from
 * resources, apart from the data.
 */
using ElriFen.SharePoint.Security;
using System;
using System.Security;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using static ElriFen.Common.TryCatch;
using ElriFen.License;
using ElriFen.SharePoint;

namespace ElriFen.License
{
    public class LargestSiteCollection : PageBase
    {
        protected Label PageTitleLabel;
        protected Label PageDescriptionLabel;
        protected Table SiteCollectionInfoTable;
        protected Button OKButton;
        protected Label UrlLabel;
        protected Label TitleLabel;
        protected Label DescriptionLabel;
        protected Label AdministratorLabel;
        protected Label EmailAddressLabel;
        protected Label DatabaseNameLabel;
        protected Label SiteCollectionIDHeaderLabel;
        protected Label SiteCollectionIDLabel;
        protected Label NumberofUsersHeaderLabel;
        protected Label NumberofUsersLabel;
        protected Label UserDetailsHeaderLabel;
        protected HyperLink UserDetailsHyperLink;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Load errors go through TracingTryCatch so that a failed lookup does not escape the page
            // lifecycle unhandled.
            TracingTryCatch.Run(delegate
            {
                Internal_OnLoad(e);
            });
        }

        private void Internal_OnLoad(EventArgs e)
        {
            // Both the ID lookup and the SPSite construction run inside the elevated delegate, and
            // the using block disposes the site only after BuildSiteInfoGrid has returned.
            SecurityUtility.RunWithElevatedPrivileges(
            delegate
            {
                Guid siteId = LicenseUtilityEx.GetLargestSiteCollectionId();
                using (SPSite site = new SPSite(siteId))
                {
                    BuildSiteInfoGrid(site);
                }
            });

        }

        /// <summary>
        /// The label-filling code is held in a delegate so it can run twice: first in the current
        /// context, then with the same site through RunWithSystemAccountPrivileges if it throws. A
        /// retry reruns the whole delegate, so labels set before the failure are overwritten.
        /// </summary>
        private void BuildSiteInfoGrid(SPSite site)
        { 
            SecurityUtility.CodeToRunElevatedWithSite codeToRun=delegate(SPSite delegateSite)
            {
                // Title and description come from delegateSite's root web, while URL, ID, owner
                // and database come from the captured outer site; the web is disposed here, and
                // the site stays owned by the caller.
                using (SPWeb web = delegateSite.OpenWeb(delegateSite.RootWeb.ID))
                {
                    NumberofUsersLabel.Text = LicenseUtilityEx.CalculateUserCount(web ).ToString();

                    // Where the browser exposes window.ActiveXObject, a click opens the user
                    // detail form in a 446x300 popup and returns false to cancel navigation;
                    // elsewhere it returns true and the NavigateUrl set below is followed.
                    UserDetailsHyperLink.Attributes["onclick"] = string.Format("if(!window.ActiveXObject){{ return true; }} window.open('ProductLicenseForm.aspx?GetUserDetail=true&SitedId={0}', '', 'width=446,height=300'); return false;", site.ID.ToString());

                    UrlLabel.Text = site.Url;
                    SiteCollectionIDLabel.Text = site.ID.ToString();
                    UserDetailsHyperLink.NavigateUrl = "ProductLicenseForm.aspx?GetUserDetail=true&SitedId=" + site.ID.ToString();
                    TitleLabel.Text = SPHttpUtility.HtmlEncode(web.Title);
                    DescriptionLabel.Text = SPHttpUtility.HtmlEncode(web.Description);
                    AdministratorLabel.Text = site.Owner.LoginName;
                    EmailAddressLabel.Text = site.Owner.Email;
                    DatabaseNameLabel.Text = site.ContentDatabase.Name;
                }
            
            };

            try
            {
                codeToRun(site);
            }
            catch (Exception ex)
            {
                // Only these three exception types lead to the system-account retry.
                if (ex is SecurityException || ex is UnauthorizedAccessException || ex is SPException)
                {

                    SecurityUtility.RunWithSystemAccountPrivileges(site, codeToRun);
                }
                else
                {
                    // Any other exception is rethrown with its stack intact, up to TracingTryCatch
                    // in OnLoad.
                    throw;
                }
            }
        }

        /// <summary>
        /// Captions are set here rather than in OnLoad, so they are still applied when the data
        /// lookup fails during load.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            PageTitleLabel.Text = ProductLicenseFormRes.LargestSiteCollection_PageTitle;
            PageDescriptionLabel.Text = ProductLicenseFormRes.LargestSiteCollection_PageDescription;
            OKButton.Text = ProductLicenseFormRes.LargestSiteCollection_OKButtonText;
            SiteCollectionIDHeaderLabel.Text = ProductLicenseFormRes.SiteCollectionListPage_SiteIDHeader;
            NumberofUsersHeaderLabel.Text = ProductLicenseFormRes.SiteCollectionListPage_UserAmountHeader;
            UserDetailsHeaderLabel.Text = ProductLicenseFormRes.SiteCollectionListPage_UserDetailsHeader;
            UserDetailsHyperLink.Text = ProductLicenseFormRes.SiteCollectionListPage_UserDetailsText;
        }
    }
}
