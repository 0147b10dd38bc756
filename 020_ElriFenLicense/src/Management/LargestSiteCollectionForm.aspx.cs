/*
 * Shows the site collection identified by GlobalEnvironment.GreatestSiteId. The page lists its
 * URL, ID, root web title and description, primary owner and owner email, content database, and
 * the user count from GlobalEnvironment.GreatestSiteUserAmount, plus a link to a user detail
 * download. Data is read in OnLoad under elevated privileges through SecurityUtility, and the
 * header captions and button text are set later in OnPreRender from SiteCollectionsFormRes.
 */
using ElriFen.SharePoint.Security;
using System;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using ElriFen.Common;
using ElriFen.Common.Extensions;
using static ElriFen.Common.TryCatch;
using ElriFen.License.Resources;
using ElriFen.SharePoint;
using ElriFen.Web;
using SpSite = Microsoft.SharePoint.SPSite;

namespace ElriFen.License.Management
{
    public class LargestSiteCollectionForm : PageBase
    {
        #region 页面控件

        protected Literal PageTitleLiteral;
        protected Literal TitleAreaLiteral;
        protected Label PageDescriptionLabel;
        protected Button OKButton;
        protected Label UrlHeaderLabel;
        protected Label UrlLabel;
        protected Label TitleHeaderLabel;
        protected Label TitleLabel;
        protected Label DescriptionHeaderLabel;
        protected Label DescriptionLabel;
        protected Label AdministratorHeaderLabel;
        protected Label AdministratorLabel;
        protected Label EmailAddressHeaderLabel;
        protected Label EmailAddressLabel;
        protected Label DatabaseNameHeaderLabel;
        protected Label DatabaseNameLabel;
        protected Label SiteCollectionIDHeaderLabel;
        protected Label SiteCollectionIDLabel;
        protected Label NumberofUsersHeaderLabel;
        protected Label NumberofUsersLabel;
        protected Label UserDetailsHeaderLabel;
        protected HyperLink UserDetailsHyperLink;

        #endregion

        #region Overrides of Control

        /// <summary>
        /// 此方法触发Load事件。
        /// </summary>
        /// <param name="e">为事件提供数据的<see cref="T:System.EventArgs"/>对象。</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Only the data load runs inside TracingTryCatch; base.OnLoad runs first and outside it, so
            // its failures are not handled here.
            TracingTryCatch.Run(() => Internal_OnLoad(e));
        }

        private void Internal_OnLoad(EventArgs e)
        {
            BuildSiteInfoGrid(GlobalEnvironment.GreatestSiteId);
        }

        /// <summary>
        /// All reads happen inside the elevated callback, which receives the opened SPSite; values
        /// are copied into labels there, and the site object is not kept.
        /// </summary>
        private void BuildSiteInfoGrid(Guid siteId)
        {
            SecurityUtility.RunWithElevatedPrivileges(
                siteId, delegate(SpSite privilegedSite)
            {
                // The count is formatted from a global value; it is not counted from
                // privilegedSite.
                this.NumberofUsersLabel.Text = string.Format(SiteCollectionsFormRes.UsersValueFormat, GlobalEnvironment.GreatestSiteUserAmount);
                this.UrlLabel.Text = privilegedSite.Url;
                this.SiteCollectionIDLabel.Text = privilegedSite.ID.ToString();

                // The link is relative, so it resolves against this page's folder, and it carries
                // the site ID as the SiteId query value.
                this.UserDetailsHyperLink.NavigateUrl = "DownLoadUserDetail.aspx?GetUserDetail=true&SiteId=" + privilegedSite.ID;
                // Title and description are HTML-encoded before going into the labels, while the
                // URL, owner email and database name are assigned as they are.
                this.TitleLabel.Text = SPHttpUtility.HtmlEncode(privilegedSite.RootWeb.Title);
                this.DescriptionLabel.Text = SPHttpUtility.HtmlEncode(privilegedSite.RootWeb.Description);

                this.AdministratorLabel.Text = privilegedSite.Owner.LoginName.IndexOf('|') > -1 ?
                privilegedSite.Owner.LoginName.Split('|')[1] : privilegedSite.Owner.LoginName;

                this.EmailAddressLabel.Text = privilegedSite.Owner.Email;
                this.DatabaseNameLabel.Text = privilegedSite.ContentDatabase.Name;
            });

        }

        #endregion

        #region Overrides of PageBase
        /// <summary>
        /// 设置页面资源。
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Captions are set in OnPreRender, after OnLoad has filled the data labels.
            this.PageTitleLiteral.Text = SiteCollectionsFormRes.LargestSiteCollection_PageTitle;
            this.TitleAreaLiteral.Text = String.Empty;
            this.PageDescriptionLabel.Text = SiteCollectionsFormRes.LargestSiteCollection_PageDescription;
            this.OKButton.Text = SiteCollectionsFormRes.LargestSiteCollection_OKButtonText;

            this.SiteCollectionIDHeaderLabel.Text = SiteCollectionsFormRes.SiteCollectionListPage_SiteIDHeader;
            this.NumberofUsersHeaderLabel.Text = SiteCollectionsFormRes.SiteCollectionListPage_UserAmountHeader;

            this.UserDetailsHeaderLabel.Text = SiteCollectionsFormRes.SiteCollectionListPage_UserDetailsHeader;
            this.UserDetailsHyperLink.Text = SiteCollectionsFormRes.SiteCollectionListPage_UserDetailsText;
            this.UrlHeaderLabel.Text = SiteCollectionsFormRes.LargestSiteCollection_UserDetailUrl;
            this.TitleHeaderLabel.Text = SiteCollectionsFormRes.LargestSiteCollection_UserDetailTitle;
            this.DescriptionHeaderLabel.Text = SiteCollectionsFormRes.LargestSiteCollection_UserDetailDescription;
            // Only this header caption is HTML-encoded; the other resource captions are assigned
            // unencoded.
            this.AdministratorHeaderLabel.Text = SPHttpUtility.HtmlEncode(SiteCollectionsFormRes.LargestSiteCollection_UserDetailPrimaryAdmin);
            this.EmailAddressHeaderLabel.Text = SiteCollectionsFormRes.LargestSiteCollection_UserDetailEmail;
            this.DatabaseNameHeaderLabel.Text = SiteCollectionsFormRes.LagestSiteCollection_UserDetailDbName;

        }

        #endregion


    }
}
